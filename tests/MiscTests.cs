/*
 * Exercises small standalone components: mixer-bound audio sliders, the ColorManager hue filter,
 * PeriodicEvent, Parallax, DoOnTrigger, the InputTest behaviour and the GetRandom extension. Most
 * tests place a component with Add or Make and set its fields directly or through GameScene.Set.
 * They then step a few 0.02s frames and assert on transforms, colours, counters or recorded audio
 * one-shots.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using Xunit;

/// <summary>Audio settings, filters, parallax, triggers, input test, random pick.</summary>
public class MiscTests : World
{
    [Fact]
    public void AudioSlidersFollowTheMixerAndSetIt()
    {
        Scene = GameScene.Build();
        var voice = GameScene.Make("Voice", Scene.AudioUI.AudioPanel.transform).AddComponent<Slider>();
        // This extra slider is keyed "Voice". After the first frame it is expected at 0 and not
        // interactable, unlike the Music and Effects sliders, which take values from the mixer.
        voice.gameObject.AddComponent<AudioSlider>().Key = "Voice";
        Run(0.02f);
        Near(0.501f, Scene.Sliders["Music"].value, 0.001f);
        Assert.Equal((1f, 0f, false), (Scene.Sliders["Effects"].value, voice.value, voice.interactable));
        Assert.False(Scene.AudioUI.AudioPanel.activeSelf);

        Scene.AudioUI.ToggleVisibility();
        Assert.True(Scene.AudioUI.AudioPanel.activeSelf);
        // The panel is opened first; setting the Music slider to 0.1 is then expected to write
        // about -20 dB to the mixer, which matches 20·log10(0.1) = -20 within the default 0.05
        // tolerance.
        Scene.Sliders["Music"].value = 0.1f;
        Scene.Mixer.GetFloat("Music", out var decibels);
        Near(-20, decibels);
    }

    [Fact]
    public void TheHueFilterTintsByThePlayersPlaceBetweenLeftAndRight()
    {
        StartGame();
        var colors = Add<ColorManager>();
        (colors.Left, colors.Right, colors.ColorFilter) = (Make("Left"), Make("Right", 10), Make("Filter"));
        colors.ColorFilter.AddComponent<SpriteRenderer>();
        // One frame is run before Toggle, and the filter is expected to start hidden.
        Run(0.02f);
        Assert.False(colors.ColorFilter.activeSelf);
        colors.Toggle(true);
        // At x=5 the player is halfway between Left at x=0 and Right at x=10, so H should be 0.5.
        // Hue 0.5 at full saturation and value is cyan, giving r 0, g 1 and b 1 in the shader
        // colour.
        Player.transform.position = new Vector3(5, 0);
        Run(0.02f);

        var tint = colors.ColorFilter.GetComponent<SpriteRenderer>().material.GetColor(Shader.PropertyToID("_ChangingColor"));
        Assert.True(colors.ColorFilter.activeSelf);
        Assert.Equal((0.5f, 0f, 1f, 1f), (colors.H, tint.r, tint.g, tint.b));
    }

    [Fact]
    public void APeriodicEventShowsItsFilterWithItsSound()
    {
        var periodic = Add<PeriodicEvent>();
        (periodic.Timer, periodic.Variation, periodic.DurationVariation) = (2, 0, 0);
        // With Timer 2 and no variation, the filter is still hidden at 3.9s, shown by 4.1s with
        // the buzz clip played once, and hidden again one second later.
        periodic.Filter = Make("Filter");
        periodic.Filter.SetActive(false);
        var audio = periodic.gameObject.AddComponent<AudioSource>();
        audio.clip = GameScene.Clip("buzz");
        Run(3.9f);
        Assert.False(periodic.Filter.activeSelf);
        Run(0.2f);
        Assert.True(periodic.Filter.activeSelf);
        // OneShots records the clips played through PlayOneShot, so this checks that the sound
        // accompanies the filter.
        Assert.Contains(audio.clip, audio.OneShots);
        Run(1);
        Assert.False(periodic.Filter.activeSelf);
    }

    [Fact]
    public void AParallaxLayerMovesByThePlayersStepOverItsLevel()
    {
        StartGame();
        var layer = Add<Parallax>();
        // The level field is set by name. A frame runs both before and after the player moves, so
        // the layer sees both the starting position and the moved one. A 1.8 step with level 1 is
        // expected to move the layer to x=1.
        GameScene.Set(layer, "level", 1);
        Run(0.02f);
        Player.transform.position = new Vector3(1.8f, 0);
        Run(0.02f);
        Near(1, layer.transform.position.x, 0.001f);
    }

    [Fact]
    public void ATriggerRaisesItsEventsForThePlayerOnly()
    {
        StartGame();
        var trigger = Add<DoOnTrigger>(3, 0);
        GameScene.Box(trigger.gameObject, 1, 1);
        int enters = 0, exits = 0;
        trigger.OnEnter.AddListener(() => enters++);
        trigger.OnExit.AddListener(() => exits++);
        // An Enemy-tagged box overlaps the trigger from the start and must not raise OnEnter,
        // because only the player counts.
        GameScene.TagAs(GameScene.Box(Make("Other", 3, 0), 1, 1).gameObject, Tag.ObjectCategory.Enemy);
        Run(0.02f);
        Assert.Equal(0, enters);

        Player.transform.position = new Vector3(3, 0);
        Run(0.02f);
        // Entering on one frame and leaving on the next should give exactly one enter and one
        // exit.
        Player.transform.position = Vector3.zero;
        Run(0.02f);
        Assert.Equal((1, 1), (enters, exits));
    }

    [Fact]
    public void TheInputTestMovesByItsMovementAndRecoloursOnAPerformedAction()
    {
        var test = Add<InputTest>();
        var sprite = test.gameObject.AddComponent<SpriteRenderer>();
        var input = test.gameObject.AddComponent<PlayerInput>();
        // Events are added in order, so index 0 is Movement and index 1 is Action for the
        // listeners below.
        input.actionEvents.Add(new PlayerInput.ActionEvent("Movement"));
        input.actionEvents.Add(new PlayerInput.ActionEvent("Action"));
        input.actionEvents[0].AddListener(test.OnMovement);
        input.actionEvents[1].AddListener(test.OnAction);
        Run(0.02f);
        // Performed (1,2) is held for one second and then Canceled for one more. Ending at (1,2)
        // means movement is the vector per second held, with no drift after cancel.
        input.Raise("Movement", InputActionPhase.Performed, new Vector2(1, 2));
        Run(1);
        input.Raise("Movement", InputActionPhase.Canceled, Vector2.zero);
        Run(1);
        Assert.Equal(new Vector3(1, 2), test.transform.position);

        // Started alone must leave the sprite white; only a Performed action is expected to change
        // its colour.
        input.Raise("Action", InputActionPhase.Started, 1f);
        Run(0.4f);
        Assert.Equal((1f, 1f, 1f), (sprite.color.r, sprite.color.g, sprite.color.b));
        input.Raise("Action", InputActionPhase.Performed, 1f);
        Run(0.4f);
        Assert.NotEqual((1f, 1f, 1f), (sprite.color.r, sprite.color.g, sprite.color.b));
    }

    [Fact]
    public void GetRandomPicksAnElementAndRejectsNull()
    {
        var list = new List<int> { 1, 2, 3 };
        Assert.Contains(list.GetRandom(), list);
        Assert.Contains(new[] { 4, 5 }.GetRandom(), new[] { 4, 5 });
        // The casts give the null receiver a static type so the extension method resolves. Null
        // input is expected to throw ArgumentNullException, and an empty list
        // ArgumentOutOfRangeException.
        Assert.Throws<ArgumentNullException>(() => ((List<int>)null).GetRandom());
        Assert.Throws<ArgumentNullException>(() => ((int[])null).GetRandom());
        Assert.Throws<ArgumentOutOfRangeException>(() => new List<int>().GetRandom());
    }
}
