/*
 * Tests companions, TextController dialogue and five Cutscene types, each built in code. The
 * helpers make dialogue windows and cutscenes whose parts hold one line each. Tests either walk
 * the player into a cutscene's box or start its Play coroutine directly. Choice() plays the fourth
 * cutscene until the choice shows, and the kill and spare tests then branch on SetChoice.
 * Assertions follow camera state, input and companion state, the shown text, positions and audio
 * over time.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Companions, dialogue, cutscenes, the choice and the endings.</summary>
public class StoryTests : World
{
    /// <summary>One part a line, each shown for half a second.</summary>
    private static List<Cutscene.Parts> Parts(TextController text, params string[] lines)
    {
        // Each line becomes its own Parts entry holding one 0.5s DialoguePart, so n lines give n
        // parts.
        return lines.Select(line => new Cutscene.Parts { Dialogues = new List<Cutscene.DialoguePart> { new Cutscene.DialoguePart { TextController = text, Dialogue = line, Duration = 0.5f } } }).ToList();
    }

    private static T Cutscene<T>(TextController text, params string[] lines) where T : Cutscene
    {
        // This builds a bare object named after the cutscene type, with an AudioSource and a
        // camera point at (4,4); the second-cutscene test expects the stationary camera to move to
        // that point.
        var cutscene = Make(typeof(T).Name).AddComponent<T>();
        cutscene.gameObject.AddComponent<AudioSource>();
        cutscene.CameraPoint = Make("Point", 4, 4);
        cutscene.DialogueParts = Parts(text, lines);
        return cutscene;
    }

    [Fact]
    public void CompanionsFollowInAChainAndShootTheNearestEnemyWhileOn()
    {
        StartGame();
        // The first companion follows the player and the second follows the first, forming a
        // chain. The second starts at x=30 yet is expected within 1 unit of the first after two
        // frames.
        Manager.SpawnNPC(new Vector3(3, 0));
        Manager.SpawnNPC(new Vector3(30, 0));
        var (first, second) = (Manager.activeNPCs[0], Manager.activeNPCs[1]);
        Assert.Equal((Player.gameObject, first.gameObject, "Jack(Clone)"), (first.FollowTarget, second.FollowTarget, first.name));
        var near = Object.Instantiate(Scene.EnemyPrefab, new Vector3(2, 3), Quaternion.identity, null);
        // One enemy is near the companions and one is farther away. After 1.6s only the near one
        // has lost health, so they target the closest enemy.
        var far = Object.Instantiate(Scene.EnemyPrefab, new Vector3(-4, -4), Quaternion.identity, null);
        Run(0.04f);
        Assert.True(first.transform.position.x < 3);
        Assert.True((second.transform.position - first.transform.position).magnitude < 1);

        Run(1.6f);
        Assert.True(near.Health < 8);
        Assert.Equal(8, far.Health);
        Manager.ToggleNPCAttack(false);
        // With attacks off, one second passes before health is read, leaving room for shots
        // already fired; health must then stay unchanged for 2s.
        Run(1);
        int health = near.Health;
        Run(2);
        Assert.Equal(health, near.Health);

        Manager.ToggleNPCAttack(true);
        // Both enemies are moved far away to x=40. After 1.1s to settle, the first companion's
        // one-shot count must not grow over 3s.
        near.transform.position = far.transform.position = new Vector3(40, 0);
        Run(1.1f);
        int shots = first.GetComponent<AudioSource>().OneShots.Count;
        Run(3);
        Assert.Equal(shots, first.GetComponent<AudioSource>().OneShots.Count);
    }

    [Fact]
    public void ADialogueLineShowsForItsDurationWithItsSound()
    {
        var text = Dialogue(2);
        Run(0.02f);
        // A duration of -1 is expected to fall back to DefaultDuration, 2 here, so the line is
        // still shown after 1.9s and blank after 2.1s.
        text.SetDialogue("Hi", -1);
        Assert.Equal("Hi", Text(text));
        // Each line plays the controller's clip once as a one-shot.
        Assert.Equal("voice", text.GetComponent<AudioSource>().OneShots.Single().name);
        Run(1.9f);
        Assert.Equal("Hi", Text(text));
        Run(0.2f);
        Assert.Equal("", Text(text));
        // An explicit 0.5s duration is expected to clear the line by 0.6s.
        text.SetDialogue("Yo", 0.5f);
        Run(0.6f);
        Assert.Equal("", Text(text));
    }

    [Fact]
    public void ACutsceneTakesTheCameraAndControlUntilItsDialogueEnds()
    {
        StartGame();
        Manager.SpawnNPC(Vector3.zero);
        var text = Dialogue();
        var cutscene = Cutscene<Cutscene1>(text, "Hello");
        cutscene.DialogueParts[0].Dialogues.Add(new Cutscene.DialoguePart { TextController = text, Dialogue = "Bye" });
        cutscene.CameraZoom = 3;
        cutscene.transform.position = new Vector3(3, 0);
        // The cutscene sits at (3,0) with a 1×4 box; moving the player to (3,1) puts the player
        // inside it.
        GameScene.Box(cutscene.gameObject, 1, 4);
        Run(0.04f);
        Player.transform.position = new Vector3(3, 1);
        Run(0.02f);

        var camera = Manager.StationaryCamera;
        // On entry, the stationary camera is expected at priority 20 with size 3 from CameraZoom,
        // placed at the player. Player input and the companion are expected to be off.
        Assert.Equal((20, 3f, new Vector3(3, 1)), (camera.Priority, camera.m_Lens.OrthographicSize, camera.transform.position));
        Assert.False(Scene.PlayerInput.inputIsActive || Manager.activeNPCs[0].on);
        Run(1.1f);
        Assert.Equal("Hello", Text(text));
        Run(0.5f);
        Assert.Equal("Bye", Text(text));
        // One second after "Bye" the cutscene is expected to end: camera priority back to 0, input
        // and companion on again, and its object hidden.
        Run(1);
        Assert.Equal(0, camera.Priority);
        Assert.True(Scene.PlayerInput.inputIsActive && Manager.activeNPCs[0].on);
        Assert.False(cutscene.gameObject.activeSelf);
    }

    [Fact]
    public void TheSecondCutsceneFadesTheWizardAndTheThirdTurnsGreg()
    {
        StartGame();
        var text = Dialogue();
        var wizard = Cutscene<Cutscene2>(text, "Look", "Gone");
        wizard.Wizard = Add<SpriteRenderer>();
        var turn = Cutscene<Cutscene3>(Dialogue(), "Greg");
        turn.Greg = Add<Animator>().gameObject;
        Run(0.04f);
        // StartCoroutine runs each Play up to its first yield before returning, so the camera
        // point and Greg's Left and Stop flags are checked without running a frame.
        wizard.StartCoroutine(wizard.Play());
        turn.StartCoroutine(turn.Play());

        Assert.Equal(new Vector3(4, 4), Manager.StationaryCamera.transform.position);
        Assert.True(turn.Greg.GetComponent<Animator>().GetBool("Left") && turn.Greg.GetComponent<Animator>().GetBool("Stop"));
        // By 4.2s the wizard sprite should be fully faded to alpha 0 and the second line, "Gone",
        // shown.
        Run(4.2f);
        Assert.Equal(0, wizard.Wizard.color.a);
        Assert.Equal("Gone", Text(text));
    }

    /// <summary>
    /// Shared set-up for both choice outcomes. Greg gets a body and a box at (6,0), with spots for
    /// Greg at (3,-2) and the player at (1,-2). Two seconds after Play starts, the choice object
    /// must be active and both characters standing on their spots.
    /// </summary>
    private Cutscene4 Choice()
    {
        StartGame();
        var choice = Cutscene<Cutscene4>(Dialogue(), "Why", "Thanks");
        choice.Greg = Make("Greg", 6, 0);
        choice.Greg.AddComponent<Animator>();
        choice.Greg.AddComponent<Rigidbody2D>().freezeRotation = true;
        choice.Greg.AddComponent<SpriteRenderer>();
        GameScene.Box(choice.Greg, 1, 1);
        (choice.GregSpot, choice.PlayerSpot, choice.Choice) = (Make("GregSpot", 3, -2), Make("PlayerSpot", 1, -2), Make("Choice"));
        choice.KillAudio = GameScene.Clip("kill");
        Run(0.04f);
        choice.StartCoroutine(choice.Play());
        Run(2);
        Assert.True(choice.Choice.activeSelf);
        Assert.Equal((new Vector3(3, -2), new Vector3(1, -2)), (choice.Greg.transform.position, Player.transform.position));
        return choice;
    }

    [Fact]
    public void KillingGregBoostsSwingsStopsTimeAndFlingsHimAway()
    {
        var choice = Choice();
        // Killing Greg drops time to 0.05 speed, raises max health to 12 and swings the sword
        // within a frame. By 1.12s time is back to 1, the kill clip has played and Greg's collider
        // is off. 1.5s later he lies at (6,-2) with ChoiceMade cleared.
        Manager.SetChoice(true);
        Run(0.02f);
        Assert.Equal((0.05f, 12, true), (Time.timeScale, Player.GetComponent<Health>().MaxValue, Player.Sword.gameObject.activeSelf));
        Run(1.1f);
        Assert.Equal(1, Time.timeScale);
        Assert.Contains(choice.KillAudio, Manager.GameAudio.OneShots);
        Assert.False(choice.Greg.GetComponent<Collider2D>().enabled);
        Run(1.5f);
        Assert.Equal((new Vector3(6, -2), -90f), (choice.Greg.transform.position, choice.Greg.transform.eulerAngles.z));
        Assert.False(Manager.ChoiceMade);
    }

    [Fact]
    public void SparingGregLeavesACompanionInHisPlace()
    {
        var choice = Choice();
        // Sparing Greg shows the second part's "Thanks" within 0.1s. By 0.6s one companion stands
        // near x=3, Greg's spot, and Greg's object is destroyed; the == null check covers a
        // destroyed Unity object.
        Manager.SetChoice(false);
        Run(0.1f);
        Assert.Equal("Thanks", Text(choice.DialogueParts[1].Dialogues[0].TextController));
        Run(0.5f);
        Near(3, Assert.Single(Manager.activeNPCs).transform.position.x, 0.1f);
        Assert.True(choice.Greg == null);
    }

    /// <summary>
    /// With 0 companions the ending is bad music and "Alone", with 1 it is bad music and "Some",
    /// and with 3 it is good music and "All". Each companion is expected to move onto its spot.
    /// </summary>
    [Theory]
    [InlineData(0, "bad", "Alone")]
    [InlineData(1, "bad", "Some")]
    [InlineData(3, "good", "All")]
    public void TheEndingFollowsTheNumberOfCompanions(int companions, string music, string line)
    {
        StartGame();
        for (int i = 0; i < companions; i++) Manager.SpawnNPC(Vector3.zero);
        var text = Dialogue();
        var ending = Cutscene<Cutscene5>(text, "All", "Some", "Alone", "Dead", "End");
        (ending.NPC1Spot, ending.NPC2Spot, ending.NPC3Spot) = (Make("1", 1, 1), Make("2", 2, 1), Make("3", 3, 1));
        (ending.BossSpot, ending.PlayerSpot) = (Make("Boss", 5, 5), Make("Player", 0, 1));
        (ending.GoodEnd, ending.BadEnd, ending.DeathClip) = (GameScene.Clip("good"), GameScene.Clip("bad"), GameScene.Clip("death"));
        Run(0.04f);
        ending.StartCoroutine(ending.Play());
        // The music and line are read 1.1s after Play starts.
        Run(1.1f);

        Assert.Equal((music, line), (Manager.GameAudio.clip.name, Text(text)));
        for (int i = 0; i < companions; i++) Assert.Equal(new Vector3(i + 1, 1), Manager.activeNPCs[i].transform.position);
    }
}
