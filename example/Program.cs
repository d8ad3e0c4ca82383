/*
 * Runs the scene built by GameScene from text commands. Main seeds the random generator, steps two
 * frames, and prints a first status line. For each input line, the first word selects a command
 * that raises input actions, sets keys or the mouse, clicks a button or moves a slider. A command
 * that throws is reported as "? line: message", and no frame is stepped for it. Otherwise one
 * frame is stepped, or as many as a wait asks for, before Status prints a summary. The moving flag
 * carries state between lines, so a "Move" action is Started only when movement begins.
 */
using System;
using System.Globalization;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;

/// <summary>
/// Does Unity's part: builds the game's scene and runs it at a fixed frame time, one command a line
/// from standard input, printing a status line after each command.
/// </summary>
public static class Program
{
    /// <summary>
    /// 0.02 seconds per frame means 50 frames per second of game time.
    /// </summary>
    private const float FrameTime = 0.02f;

    public static void Main()
    {
        // A fixed seed of 1 makes runs repeatable for the same input.
        UnityEngine.Random.InitState(1);
        var scene = GameScene.Build();
        bool moving = false;
        PlayerLoop.Step(FrameTime);
        PlayerLoop.Step(FrameTime);
        Console.WriteLine(Status(scene));

        string line;
        while ((line = Console.ReadLine()) != null)
        {
            var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            // Blank lines are skipped without stepping a frame or printing.
            if (words.Length == 0) continue;
            // Every accepted command advances at least this one frame. A wait replaces the count
            // rather than adding to it.
            int frames = 1;
            try
            {
                switch (words[0])
                {
                    case "move":
                        // A missing or non-numeric argument throws here, and the error is reported
                        // by the catch below.
                        var direction = new Vector2(Number(words[1]), Number(words[2]));
                        if (direction == Vector2.zero)
                        {
                            scene.PlayerInput.Raise("Move", InputActionPhase.Canceled, direction);
                        }
                        else
                        {
                            // Started is raised only when changing from standing still. Later
                            // moves raise only Performed, and "move 0 0" raises Canceled.
                            if (!moving) scene.PlayerInput.Raise("Move", InputActionPhase.Started, direction);
                            scene.PlayerInput.Raise("Move", InputActionPhase.Performed, direction);
                        }
                        moving = direction != Vector2.zero;
                        break;
                    case "fire":
                        scene.PlayerInput.Raise("Fire", InputActionPhase.Started, 1f);
                        scene.PlayerInput.Raise("Fire", InputActionPhase.Performed, 1f);
                        break;
                    case "release":
                        scene.PlayerInput.Raise("Fire", InputActionPhase.Canceled, 0f);
                        break;
                    case "mouse":
                        Input.mousePosition = new Vector3(Number(words[1]), Number(words[2]));
                        break;
                    case "key":
                        // The key goes down and up again before any frame is stepped.
                        Input.SetKey(Key(words[1]), true);
                        Input.SetKey(Key(words[1]), false);
                        break;
                    case "hold":
                        Input.SetKey(Key(words[1]), true);
                        break;
                    case "let":
                        Input.SetKey(Key(words[1]), false);
                        break;
                    case "wait":
                        // For example, "wait 1" gives 1 / 0.02 = 50 frames. "wait 0.001" rounds to
                        // 0 and is raised to 1.
                        frames = Math.Max(1, (int)Math.Round(Number(words[1]) / FrameTime));
                        break;
                    case "click":
                        var button = scene.Buttons[words[1]];
                        // An unknown button name throws KeyNotFoundException. A button whose
                        // screen is hidden is refused.
                        if (!button.Button.activeInHierarchy) throw new InvalidOperationException($"{words[1]} is not shown");
                        button.Click();
                        break;
                    case "slider":
                        var slider = scene.Sliders[words[1]];
                        if (!slider.gameObject.activeInHierarchy || !slider.interactable) throw new InvalidOperationException($"{words[1]} can't be moved");
                        // Assigning value, unlike SetValueWithoutNotify, fires the slider's
                        // onValueChanged listeners.
                        slider.value = Number(words[2]);
                        break;
                    default:
                        throw new FormatException("unknown command");
                }
            }
            catch (Exception e)
            {
                // The continue skips frame stepping and the status line for a failed command.
                Console.WriteLine($"? {line}: {e.Message}");
                continue;
            }
            for (int i = 0; i < frames; i++) PlayerLoop.Step(FrameTime);
            Console.WriteLine(Status(scene));
        }
    }

    /// <summary>
    /// The invariant culture makes "0.5" parse the same under any system locale.
    /// </summary>
    private static float Number(string word) => float.Parse(word, CultureInfo.InvariantCulture);

    /// <summary>
    /// Key names must match KeyCode member names exactly, because this Enum.Parse overload is
    /// case-sensitive.
    /// </summary>
    private static KeyCode Key(string word) => Enum.Parse<KeyCode>(word);

    /// <summary>The screen's stand-in: time, screen, room, player, health, enemies, bullets, companions, dialogue, music.</summary>
    private static string Status(GameScene scene)
    {
        var manager = scene.Manager;
        // The pause screen is checked first, so it is reported even when the main screen is also
        // active.
        var screen = manager.PauseScreen.activeSelf ? "pause" : manager.MainScreen.activeSelf ? "main" : "none";
        // When no Room is found, the room, enemies and dialogue fields show "-", 0 and an empty
        // string.
        var room = UnityEngine.Object.FindObjectOfType<Room>();
        var health = manager.Player.GetComponent<Health>();
        var position = manager.Player.transform.position;
        // Only non-empty texts under the room are joined, with single spaces.
        var dialogue = room == null ? "" : string.Join(" ", room.GetComponentsInChildren<TextMeshProUGUI>().Select(t => t.text).Where(t => t != ""));
        var music = manager.GameAudio.isPlaying ? manager.GameAudio.clip.name : "-";
        return string.Format(CultureInfo.InvariantCulture, "t={0:F2} screen={1} room={2} player=({3:F1}, {4:F1}) health={5}/{6} enemies={7} bullets={8} companions={9} dialogue=\"{10}\" music={11}",
            Time.time, screen, room == null ? "-" : manager.CurrentRoom.ToString(), position.x, position.y, health.Value, health.MaxValue,
            room == null ? 0 : room.GetComponentsInChildren<Enemy>().Length, manager.BulletParent.transform.childCount, manager.activeNPCs.Count, dialogue, music);
    }
}
