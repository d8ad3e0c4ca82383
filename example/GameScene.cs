/*
 * Builds the game's scene in code by creating GameObjects, adding the project's components and
 * filling their fields directly. Build makes the inactive Prefabs parent first, so that bullet,
 * enemy, death body, companions and rooms created under it stay templates that are inactive in the
 * hierarchy. The order of steps matters. The bullet template must exist before the enemy and
 * companions that reference it. The enemy and death-body templates must exist before BuildRoom1
 * reads them. Manager.Player must be assigned before BuildRoom2 aims its turret at it. The Buttons
 * and Sliders dictionaries record UI controls by name so a host can drive them, and the static
 * helpers at the end are shared by every builder.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Cinemachine;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.InputSystem;
using UnityEngine.UI;

/// <summary>
/// Builds the game's scene from the project's classes as Unity loads it from the scene file, with
/// the fields the inspector would set. Prefabs are templates under the inactive "Prefabs" object;
/// art and sound are blank placeholders.
/// </summary>
public class GameScene
{
    public GameManager Manager;
    public PlayerInput PlayerInput;
    public AudioMixer Mixer;
    public AudioUIController AudioUI;
    public Transform Prefabs;
    public BulletController BulletPrefab;
    public EnemyShoot EnemyPrefab;
    public GameObject DeathBodyPrefab;

    /// <summary>The buttons the scene wires to the project's methods, each shown on its screen.</summary>
    public Dictionary<string, (GameObject Button, Action Click)> Buttons = new Dictionary<string, (GameObject, Action)>();
    /// <summary>
    /// Controls keyed by name: "level", "greg", "jack" and "general" from LabelledSlider, plus
    /// "Music" and "Effects" from the audio panel loop.
    /// </summary>
    public Dictionary<string, Slider> Sliders = new Dictionary<string, Slider>();

    public static GameScene Build(bool mainScreenOn = true)
    {
        var scene = new GameScene();
        // Prefabs is deactivated right after it is created, so every object later parented under
        // it is inactive in the hierarchy.
        scene.Prefabs = Make("Prefabs").transform;
        scene.Prefabs.gameObject.SetActive(false);

        var camera = Make("Main Camera").AddComponent<Camera>();
        // A z of -10 puts the camera in front of objects at z 0. An orthographic size of 8 is half
        // the view's height, so it shows y from -8 to 8, which includes the room walls at y ±6.
        camera.transform.position = new Vector3(7, 0, -10);
        camera.orthographicSize = 8;
        var manager = scene.Manager = Make("GameManager").AddComponent<GameManager>();
        manager.MainScreenOn = mainScreenOn;
        manager.CurrentRoom = -1;
        manager.GameAudio = Make("GameAudio").AddComponent<AudioSource>();
        manager.BulletParent = Make("Bullets");
        manager.PlayerCamera = Make("PlayerCamera").AddComponent<CinemachineVirtualCamera>();
        // The noise component goes on the player camera's own GameObject, where the stub's
        // GetCinemachineComponent looks it up with GetComponent.
        manager.PlayerCamera.gameObject.AddComponent<CinemachineBasicMultiChannelPerlin>();
        manager.StationaryCamera = Make("StationaryCamera").AddComponent<CinemachineVirtualCamera>();
        // The Cinemachine stub gives virtual cameras a default priority of 10, so at start the
        // player camera has the higher priority.
        manager.StationaryCamera.Priority = 0;

        var canvas = Make("Canvas").transform;
        manager.BlackOutSprite = Make("BlackOut", canvas).AddComponent<Image>();
        // The black-out image starts fully transparent (alpha 0).
        manager.BlackOutSprite.color = new Color(0, 0, 0, 0);
        manager.MainScreen = Make("MainScreen", canvas);
        // Both screens start hidden. Program's click and slider commands refuse controls whose
        // screen is inactive.
        manager.MainScreen.SetActive(false);
        manager.PauseScreen = Make("PauseScreen", canvas);
        manager.PauseScreen.SetActive(false);
        // Only the Action is invoked on a click; the button GameObject is used just to check that
        // its screen is shown.
        scene.Button("new", manager.MainScreen, manager.StartNewGame);
        scene.Button("play", manager.MainScreen, manager.StartSelectedLevel);
        // A lambda is needed because TogglePause takes an argument.
        scene.Button("resume", manager.PauseScreen, () => manager.TogglePause(false));
        scene.Button("menu", manager.PauseScreen, manager.ToMainMenu);
        // The level range 1 to 12 matches the twelve rooms built at the end of Build.
        manager.level = scene.LabelledSlider("level", manager.MainScreen, 1, 12);
        // With whole numbers from 0 to 1, each companion slider has only two positions. Each
        // starts at 1.
        manager.greg = scene.LabelledSlider("greg", manager.MainScreen, 0, 1);
        manager.jack = scene.LabelledSlider("jack", manager.MainScreen, 0, 1);
        manager.general = scene.LabelledSlider("general", manager.MainScreen, 0, 1);

        scene.Mixer = new AudioMixer { name = "Mixer" };
        // Parameter values are in decibels: Music starts at -6 and Effects at 0.
        scene.Mixer.ExposeParameter("Music", -6);
        scene.Mixer.ExposeParameter("Effects", 0);
        scene.AudioUI = Make("AudioUI", canvas).AddComponent<AudioUIController>();
        scene.AudioUI.Mixer = scene.Mixer;
        scene.AudioUI.AudioPanel = Make("AudioPanel", scene.AudioUI.transform);
        scene.Button("audio", manager.MainScreen, scene.AudioUI.ToggleVisibility);
        foreach (var key in new[] { "Music", "Effects" })
        {
            // The Slider is added before AudioSlider because AudioSlider.Awake fetches it with
            // GetComponent. Setting Key afterwards still works, because the listener reads Key
            // only when the value changes.
            var slider = scene.Sliders[key] = Make(key, scene.AudioUI.AudioPanel.transform).AddComponent<Slider>();
            slider.minValue = 0.0001f;
            slider.gameObject.AddComponent<AudioSlider>().Key = key;
        }

        manager.PlayerUI = Make("PlayerUI", canvas);
        // BuildPlayer receives the PlayerUI transform only to parent the health bar and health
        // text; the player object itself sits at the scene root.
        var player = manager.Player = BuildPlayer(manager.PlayerUI.transform);
        scene.PlayerInput = player.GetComponent<PlayerInput>();
        // The player and its UI are shown only when the game does not start on the main screen.
        player.gameObject.SetActive(!mainScreenOn);
        manager.PlayerUI.SetActive(!mainScreenOn);

        // The bullet template is built first because the enemy and every companion hold a
        // reference to it.
        scene.BulletPrefab = BuildBullet(scene.Prefabs);
        scene.DeathBodyPrefab = Make("DeathBody", scene.Prefabs);
        scene.DeathBodyPrefab.AddComponent<SpriteRenderer>();
        scene.EnemyPrefab = BuildEnemy(scene.Prefabs, scene.BulletPrefab);
        manager.NPCs = new List<NPC>();
        // The three companions are added in the same order as the greg, jack and general sliders,
        // and each one is a GregNPC.
        foreach (var name in new[] { "Greg", "Jack", "General" })
        {
            manager.NPCs.Add(BuildCompanion(name, scene.Prefabs, scene.BulletPrefab));
        }
        manager.Rooms = new List<Room> { scene.BuildRoom1(), scene.BuildRoom2() };
        // Rooms 3 to 12 use the plain template with the teleport at x 12, giving 12 rooms in all.
        // Room numbers start at 1, so list index = number - 1.
        for (int number = 3; number <= 12; number++) manager.Rooms.Add(scene.BuildRoom("Room" + number, number, 12));
        return scene;
    }

    /// <summary>
    /// The player is built at the root rather than under Prefabs, so it is a live object, not a
    /// template.
    /// </summary>
    private static PlayerController BuildPlayer(Transform ui)
    {
        var go = Make("Player");
        var player = go.AddComponent<PlayerController>();
        // speed is set through reflection, as Set does for a private serialized field.
        Set(player, "speed", 5f);
        TagAs(go, Tag.ObjectCategory.Player);
        go.AddComponent<Rigidbody2D>();
        Box(go, .8f, .8f);
        go.AddComponent<Animator>();
        go.AddComponent<AudioSource>().clip = Clip("hurt");
        go.AddComponent<SpriteRenderer>();
        player.deathClip = Clip("death");

        var health = go.AddComponent<Health>();
        health.MaxValue = 10;
        health.RegenerationInterval = 1;
        health.HealthUI = Make("HealthBar", ui).AddComponent<Image>();
        health.TextUI = Make("HealthText", ui).AddComponent<TextMeshProUGUI>();

        player.SwordParent = Make("SwordParent", go.transform);
        // The sword is placed 1 unit to the right of SwordParent's origin, not at its centre.
        var sword = Make("Sword", player.SwordParent.transform, 1, 0);
        player.Sword = sword.AddComponent<Sword>();
        TagAs(sword, Tag.ObjectCategory.Sword);
        Box(sword, 1.2f, .5f);

        var input = go.AddComponent<PlayerInput>();
        var move = new PlayerInput.ActionEvent("Move");
        move.AddListener(player.OnMove);
        var fire = new PlayerInput.ActionEvent("Fire");
        fire.AddListener(player.OnFire);
        // The stub PlayerInput finds listeners by actionName, so "Move" and "Fire" must match the
        // strings Program raises.
        input.actionEvents.Add(move);
        input.actionEvents.Add(fire);
        return player;
    }

    private static BulletController BuildBullet(Transform parent)
    {
        var go = Make("Bullet", parent);
        var bullet = go.AddComponent<BulletController>();
        bullet.Speed = 6;
        bullet.Damage = 1;
        // Bullets built from this template hit objects tagged Player.
        bullet.AttacksCategory = Tag.ObjectCategory.Player;
        TagAs(go, Tag.ObjectCategory.Bullet);
        // The red outer sprite sits on the bullet itself; the orange inner sprite is on a child
        // object.
        Box(go, .3f, .3f);
        bullet.outerBallSprite = go.AddComponent<SpriteRenderer>();
        bullet.outerBallSprite.color = Color.red;
        bullet.innerBallSprite = Make("Inner", go.transform).AddComponent<SpriteRenderer>();
        bullet.innerBallSprite.color = new Color(1, .5f, 0);
        return bullet;
    }

    private static EnemyShoot BuildEnemy(Transform parent, BulletController bullet)
    {
        var go = Make("Enemy", parent);
        var enemy = go.AddComponent<EnemyShoot>();
        // Enemy settings match between the spawned enemies because each one is built from this one
        // template.
        enemy.Speed = 2;
        enemy.SafeDistance = 1.5f;
        enemy.ReloadTime = 1.5f;
        enemy.BulletPrefab = bullet;
        enemy.ShootPoint = Make("ShootPoint", go.transform);
        enemy.ShootSound = Clip("shoot");
        enemy.HurtSound = Clip("enemy hurt");
        enemy.DeathSound = Clip("enemy death");
        TagAs(go, Tag.ObjectCategory.Enemy);
        go.AddComponent<Rigidbody2D>();
        Box(go, 1, 1);
        go.AddComponent<AudioSource>();
        go.AddComponent<SpriteRenderer>();
        return enemy;
    }

    private static GregNPC BuildCompanion(string name, Transform parent, BulletController bullet)
    {
        var go = Make(name, parent);
        var npc = go.AddComponent<GregNPC>();
        npc.on = true;
        npc.BulletPrefab = bullet;
        npc.ShootPoint = Make("ShootPoint", go.transform);
        npc.ShootSound = Clip("npc shoot");
        TagAs(go, Tag.ObjectCategory.NPC);
        go.AddComponent<Rigidbody2D>();
        // The companion's collider is 10 by 10 units, far larger than the enemy's 1 by 1.
        Box(go, 10, 10);
        go.AddComponent<Animator>();
        go.AddComponent<AudioSource>();
        go.AddComponent<SpriteRenderer>();
        return npc;
    }

    /// <summary>Checkpoint, a wave of two enemies started on entering the spawner's box, and a teleport.</summary>
    private Room BuildRoom1()
    {
        // The teleport is at x 14, so the walls reach from x -3.5 to 17.5.
        var room = BuildRoom("Room1", 1, 14);
        // The checkpoint collider is 1 unit wide and 8 tall, placed at x 2.
        Box(Make("Checkpoint", room.transform, 2, 0), 1, 8).gameObject.AddComponent<Checkpoint>();

        var dialogue = Make("Dialogue", room.transform).AddComponent<TextController>();
        dialogue.DefaultDuration = 2;
        dialogue.gameObject.AddComponent<AudioSource>().clip = Clip("voice");
        Make("Text", dialogue.transform).AddComponent<TextMeshProUGUI>();
        var listener = Make("DeathListener", room.transform).AddComponent<PlayerDeathListener>();
        listener.DeathDialogue = "You fell. Try again.";
        // The listener's dialogue goes to the TextController created just above, whose child text
        // Program's status line reports.
        listener.DialogieController = dialogue;

        var spawner = Make("Spawner", room.transform, 9, 0).AddComponent<Spawner>();
        Box(spawner.gameObject, 4, 4);
        spawner.Waves = new List<Spawner.Wave>
        {
            new Spawner.Wave { Enemies = new List<Spawner.Wave.EnemyData> { new Spawner.Wave.EnemyData { enemy = EnemyPrefab, amount = 2 } } }
        };
        spawner.DeathBody = DeathBodyPrefab;
        spawner.DeathBodies = Make("DeathBodies", room.transform);
        var trigger = spawner.gameObject.AddComponent<DoOnTrigger>();
        // Wave 0 starts when something enters the spawner's 4 by 4 box centred at x 9.
        trigger.OnEnter.AddListener(() => spawner.SpawnWave(0));
        return room;
    }

    /// <summary>A turret aimed at the player by its TargetTurner, a damage zone and a teleport.</summary>
    private Room BuildRoom2()
    {
        var room = BuildRoom("Room2", 2, 12);
        var turret = Make("Turret", room.transform, 6, 3);
        TagAs(turret, Tag.ObjectCategory.Other);
        turret.AddComponent<SpriteRenderer>();
        var turner = turret.AddComponent<TargetTurner>();
        // This needs Manager.Player, which Build assigns before it calls this method.
        turner.Target = Manager.Player.gameObject;
        var shooter = turret.AddComponent<Shooter>();
        // Bullets spawn half a unit below the turret's centre.
        shooter.SpawnPoint = Make("SpawnPoint", turret.transform, 0, -.5f);
        shooter.TimeInBetween = 1.5f;
        shooter.DelayFirstShot = .5f;
        shooter.BulletDamage = 1;
        shooter.BulletSpeed = 6;
        shooter.BulletPrefab = BulletPrefab;
        shooter.ConnectedWithTurner = true;

        var zone = Make("DamageZone", room.transform, 3, -3);
        Box(zone, 2, 2);
        var dot = zone.AddComponent<DOT>();
        dot.HurtAmount = 1;
        var trigger = zone.AddComponent<DoOnTrigger>();
        // Damage-over-time is switched on when something enters the 2 by 2 zone and off when it
        // leaves.
        trigger.OnEnter.AddListener(() => dot.Toggle(true));
        trigger.OnExit.AddListener(() => dot.Toggle(false));
        return room;
    }

    /// <summary>
    /// A room template with its TeleportPoint at the origin, music, walls and a teleport at
    /// teleportX; the last of the 12 rooms has no teleport.
    /// </summary>
    private Room BuildRoom(string name, int number, float teleportX)
    {
        var room = Make(name, Prefabs).AddComponent<Room>();
        // The room is deactivated itself as well as sitting under the inactive Prefabs object.
        room.gameObject.SetActive(false);
        room.RoomNumber = number;
        // The clip's name, such as "Room3 music", is what Program's status line prints while it
        // plays.
        room.RoomAudio = Clip(name + " music");
        room.PlayOnEnter = true;
        room.TeleportPoint = Make("TeleportPoint", room.transform);
        if (number < 12)
        {
            Box(Make("Teleport", room.transform, teleportX, 0), 1.5f, 4).gameObject.AddComponent<Teleport>();
        }
        // The walls form a closed box. With teleportX 14, the side walls are centred at x -3 and
        // 17, each 1 wide and 14 tall. The top and bottom walls are centred at x 7, y ±6, and are
        // 21 wide, so they span -3.5 to 17.5 and meet the outer edges of both side walls.
        foreach (var (x, y, w, h) in new[] { (-3f, 0f, 1f, 14f), (teleportX + 3, 0f, 1f, 14f), (teleportX / 2, 6f, teleportX + 7, 1f), (teleportX / 2, -6f, teleportX + 7, 1f) })
        {
            TagAs(Box(Make("Wall", room.transform, x, y), w, h).gameObject, Tag.ObjectCategory.Tilemap);
        }
        return room;
    }

    private void Button(string name, GameObject screen, Action click)
    {
        // A repeated name replaces the earlier entry, because the dictionary indexer overwrites.
        Buttons[name] = (Make(name + "Button", screen.transform), click);
    }

    /// <summary>A slider of whole numbers from min to max, at 1, with a SliderListener label that shows its value.</summary>
    private Slider LabelledSlider(string name, GameObject screen, float min, float max)
    {
        var slider = Sliders[name] = Make(name, screen.transform).AddComponent<Slider>();
        slider.minValue = min;
        slider.maxValue = max;
        slider.wholeNumbers = true;
        // Setting the value without notify means no change event fires, so the label text is
        // filled in directly on the next lines.
        slider.SetValueWithoutNotify(1);
        var label = Make(name + "Label", slider.transform);
        label.AddComponent<TextMeshProUGUI>().text = slider.value.ToString();
        var listener = label.AddComponent<SliderListener>();
        listener.slider = slider;
        // The listener is hooked up only after the initial value is set. From then on, every value
        // change refreshes the label.
        slider.onValueChanged.AddListener(_ => listener.UpdateValue());
        return slider;
    }

    public static GameObject Make(string name, Transform parent = null, float x = 0, float y = 0)
    {
        var go = new GameObject(name);
        // worldPositionStays is false, and a null parent leaves the object at the scene root. The
        // local position is then set on the next line, always with z 0.
        go.transform.SetParent(parent, false);
        go.transform.localPosition = new Vector3(x, y);
        return go;
    }

    public static BoxCollider2D Box(GameObject go, float width, float height)
    {
        var box = go.AddComponent<BoxCollider2D>();
        box.size = new Vector2(width, height);
        return box;
    }

    public static Tag TagAs(GameObject go, Tag.ObjectCategory category)
    {
        var tag = go.AddComponent<Tag>();
        tag.Category = category;
        return tag;
    }

    /// <summary>
    /// Makes a placeholder clip with 1 sample, 1 channel and 44100 Hz, not streamed. Only its name
    /// carries meaning.
    /// </summary>
    public static AudioClip Clip(string name) => AudioClip.Create(name, 1, 1, 44100, false);

    /// <summary>Sets a [SerializeField] private field, as the inspector does.</summary>
    public static void Set(object target, string field, object value)
    {
        // Only instance non-public fields are searched. A public or misspelt field name makes
        // GetField return null, and SetValue then throws a NullReferenceException.
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
    }
}
