/*
 * Drives GameManager through the built example scene. Each test either builds a scene or starts
 * one, then advances it with Run or Press in 0.02s frames. It then asserts on the manager's
 * screens, on the Room and NPC objects, on the player's health and sword, on audio clips and on
 * the camera lens. Rooms are found with FindObjectOfType, so each check expects one Room instance
 * in the scene at a time.
 */
using TMPro;
using UnityEngine;
using Xunit;

/// <summary>Start, menus, level select, pause, rooms, blackout, camera flip.</summary>
public class GameManagerTests : World
{
    [Fact]
    public void WithoutMainScreenThePlayerStandsAtTheFirstRoomsTeleportPoint()
    {
        Scene = GameScene.Build(mainScreenOn: false);
        // The point is moved before the first frame, so start-up places the player on the moved
        // point; the room itself is an instantiated copy, hence the "(Clone)" name.
        Manager.Rooms[0].TeleportPoint.transform.localPosition = new Vector3(3, 2);
        Run(0.02f);

        Assert.Equal("Room1(Clone)", Object.FindObjectOfType<Room>().name);
        Assert.Equal(new Vector3(3, 2), Player.transform.position);
        Assert.True(Manager.PlayerUI.activeSelf);
        Assert.False(Manager.MainScreen.activeSelf);
    }

    [Fact]
    public void WithMainScreenOnlyTheMainScreenShows()
    {
        Scene = GameScene.Build();
        Run(0.02f);

        Assert.True(Manager.MainScreen.activeSelf);
        Assert.False(Player.gameObject.activeSelf);
        Assert.False(Manager.PlayerUI.activeSelf);
        Assert.Null(Object.FindObjectOfType<Room>());
    }

    [Fact]
    public void NewGameUndoesBoostsAndMainMenuRemovesRoomAndCompanions()
    {
        Scene = GameScene.Build();
        Run(0.02f);
        // Two boosts are applied before the new game, and the expected health of 10/10 and sword
        // damage of 2 afterwards show that StartNewGame undoes them.
        Manager.ApplyBoost();
        Manager.ApplyBoost();
        Manager.StartNewGame();
        // Two frames (0.04s) let the new game's start-up run before anything is read.
        Run(0.04f);

        var health = Player.GetComponent<Health>();
        Assert.Equal((10, 10, 2), (health.Value, health.MaxValue, Player.Sword.Damage));
        Assert.Equal(0, Manager.CurrentRoom);
        Assert.Equal("Room1(Clone)", Object.FindObjectOfType<Room>().name);

        Manager.SpawnNPC(Vector3.zero);
        Manager.ToMainMenu();
        Run(0.02f);
        Assert.Null(Object.FindObjectOfType<Room>());
        Assert.Null(Object.FindObjectOfType<NPC>());
        // The activeNPCs list is checked on its own, apart from the scene objects, because
        // destroying the NPCs does not by itself empty the list.
        Assert.Empty(Manager.activeNPCs);
        Assert.True(Manager.MainScreen.activeSelf);
        Assert.False(Player.gameObject.activeSelf);
    }

    [Fact]
    public void SelectedLevelLoadsItsRoomAndGivesACompanionOrABoostAtEachThreshold()
    {
        Scene = GameScene.Build();
        Run(0.04f);
        // Level 9 on the slider loads Rooms[8], so the slider counts from 1 and the list from 0.
        // PlayOnEnter is off here, yet Room9 music is still expected to be playing once the level
        // starts.
        Manager.Rooms[8].PlayOnEnter = false;
        Scene.Sliders["level"].value = 9;
        // With level 9 and the greg slider at 0, the expected result is max health 12, sword
        // damage 3, and exactly one companion, Jack, who follows the player.
        Scene.Sliders["greg"].value = 0;
        // The label under the slider is expected to show the new value with no frame run in
        // between.
        Assert.Equal("9", Scene.Sliders["level"].GetComponentInChildren<TextMeshProUGUI>().text);

        Manager.StartSelectedLevel();

        Assert.Equal(8, Manager.CurrentRoom);
        Assert.Equal("Room9(Clone)", Object.FindObjectOfType<Room>().name);
        Assert.Equal("Room9 music", Manager.GameAudio.clip.name);
        Assert.True(Manager.GameAudio.isPlaying);
        Assert.Equal((12, 3), (Player.GetComponent<Health>().MaxValue, Player.Sword.Damage));
        var jack = Assert.Single(Manager.activeNPCs);
        Assert.Equal(("Jack(Clone)", Player.gameObject), (jack.name, jack.FollowTarget));
    }

    [Fact]
    public void EscapeAndTogglePauseShowThePauseScreenAndStopTime()
    {
        StartGame();
        Press(KeyCode.Escape);
        Assert.True(Manager.PauseScreen.activeSelf);
        Assert.Equal(0, Time.timeScale);

        Manager.TogglePause(false);
        Assert.False(Manager.PauseScreen.activeSelf);
        Assert.Equal(1, Time.timeScale);
        // This step presses Escape, returns to the menu and starts a new game with no frames
        // between the calls. The final Escape must still show the pause screen and set the time
        // scale to 0 in the new game.
        Press(KeyCode.Escape);
        Manager.ToMainMenu();
        Manager.StartNewGame();
        Press(KeyCode.Escape);
        Assert.True(Manager.PauseScreen.activeSelf);
        Assert.Equal(0, Time.timeScale);
    }

    [Fact]
    public void SpaceInTheTeleportLoadsTheNextRoomWhoseMusicWaitsWithoutPlayOnEnter()
    {
        StartGame();
        // Rooms[1] is the next room; with its PlayOnEnter off, Room1 music is expected to keep
        // playing until PlayAudio is called on the new room.
        Manager.Rooms[1].PlayOnEnter = false;
        Manager.Rooms[1].TeleportPoint.transform.localPosition = new Vector3(1, 1);
        var oldRoom = Object.FindObjectOfType<Room>();
        var teleport = oldRoom.GetComponentInChildren<Teleport>();
        bool pressed = false;
        teleport.OnPress.AddListener(() => pressed = true);
        // One frame is run with the player standing on the teleport before Space is pressed.
        Player.transform.position = teleport.transform.position;
        Run(0.02f);
        Press(KeyCode.Space);

        var room = Object.FindObjectOfType<Room>();
        Assert.True(pressed);
        // This uses == rather than Assert.Null because a destroyed Unity object compares equal to
        // null through its overloaded operator while the C# reference is still set.
        Assert.True(oldRoom == null);
        Assert.Equal(("Room2(Clone)", 1), (room.name, Manager.CurrentRoom));
        Assert.Equal(new Vector3(1, 1), Player.transform.position);
        Assert.Equal("Room1 music", Manager.GameAudio.clip.name);
        room.PlayAudio();
        Assert.Equal("Room2 music", Manager.GameAudio.clip.name);
    }

    [Fact]
    public void BlackoutFadesTheBlackImageOverItsDuration()
    {
        StartGame();
        // For a 0.5s fade-in, 13 frames (0.26s) should give an alpha near 0.5. Another 13 frames
        // reach 0.52s, past the duration, so the alpha must be exactly 1.
        Manager.StartCoroutine(Manager.Blackout(true, 0.5f));
        Run(0.26f);
        Near(0.5f, Manager.BlackOutSprite.color.a);
        Run(0.26f);
        Assert.Equal(1, Manager.BlackOutSprite.color.a);
        // For the fade-out, 26 frames (0.52s) exceed the 0.5s duration, so the alpha must end at
        // exactly 0.
        Manager.StartCoroutine(Manager.Blackout(false, 0.5f));
        Run(0.52f);
        Assert.Equal(0, Manager.BlackOutSprite.color.a);
    }

    [Fact]
    public void InvertPlayerCameraFlipsItsSizeAndTwiceRestoresIt()
    {
        StartGame();
        // Each call negates the orthographic size, so 5 becomes -5 and a second call brings it
        // back to 5.
        Manager.InvertPlayerCamera();
        Assert.Equal(-5, Manager.PlayerCamera.m_Lens.OrthographicSize);
        Manager.InvertPlayerCamera();
        Assert.Equal(5, Manager.PlayerCamera.m_Lens.OrthographicSize);
    }
}
