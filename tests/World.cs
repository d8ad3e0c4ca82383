using TMPro;
using UnityEngine;
using Xunit;

// The engine stand-in is one static world, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Shared set-up: a fresh scene each test, advanced by frames of the example's frame time.</summary>
public abstract class World
{
    protected GameScene Scene;

    protected World()
    {
        PlayerLoop.Clear();
        Random.InitState(1);
    }

    protected GameManager Manager => Scene.Manager;
    protected PlayerController Player => Scene.Manager.Player;

    /// <summary>The example's scene without the main screen, two frames in: room 1 has started.</summary>
    protected void StartGame()
    {
        Scene = GameScene.Build(mainScreenOn: false);
        Run(0.04f);
    }

    protected static void Run(float seconds)
    {
        int frames = System.Math.Max(1, (int)System.Math.Round(seconds / 0.02f));
        for (int i = 0; i < frames; i++) PlayerLoop.Step(0.02f);
    }

    protected static GameObject Make(string name, float x = 0, float y = 0) => GameScene.Make(name, null, x, y);

    protected static T Add<T>(float x = 0, float y = 0) where T : Component => Make(typeof(T).Name, x, y).AddComponent<T>();

    protected static void Press(KeyCode key)
    {
        Input.SetKey(key, true);
        Input.SetKey(key, false);
        Run(0.02f);
    }

    /// <summary>A cannon firing from itself every second, first after half a second.</summary>
    protected Shooter Turret(float x, float y)
    {
        var shooter = Add<Shooter>(x, y);
        shooter.SpawnPoint = shooter.gameObject;
        shooter.BulletPrefab = Scene.BulletPrefab;
        shooter.TimeInBetween = 1;
        shooter.DelayFirstShot = 0.5f;
        shooter.BulletSpeed = 4;
        shooter.BulletDamage = 3;
        return shooter;
    }

    /// <summary>Puts the mouse over a world point of the example's camera.</summary>
    protected static void Aim(float x, float y) => Input.mousePosition = new Vector3(640 + (x - 7) * 45, 360 + y * 45);

    /// <summary>A dialogue window: TextController with its sound and text.</summary>
    protected static TextController Dialogue(float defaultDuration = 1)
    {
        var controller = Add<TextController>();
        controller.DefaultDuration = defaultDuration;
        controller.gameObject.AddComponent<AudioSource>().clip = GameScene.Clip("voice");
        GameScene.Make("Text", controller.transform).AddComponent<TextMeshProUGUI>();
        return controller;
    }

    protected static string Text(TextController controller) => controller.GetComponentInChildren<TextMeshProUGUI>().text;

    protected static void Near(float expected, float actual, float tolerance = 0.05f) => Assert.InRange(actual, expected - tolerance, expected + tolerance);
}
