using UnityEngine;
using Xunit;

/// <summary>Job 1: game start.</summary>
public class GameStartTests : World
{
    [Fact]
    public void WithoutMainScreenThePlayerStandsAtTheFirstRoomsTeleportPoint()
    {
        var scene = GameScene.Build(mainScreenOn: false);
        scene.Manager.Rooms[0].TeleportPoint.transform.localPosition = new Vector3(3, 2);
        Run(0.02f);

        var room = Object.FindObjectOfType<Room>();
        Assert.Equal("Room1(Clone)", room.name);
        Assert.Equal(new Vector3(3, 2), scene.Manager.Player.transform.position);
        Assert.True(scene.Manager.PlayerUI.activeSelf);
        Assert.False(scene.Manager.MainScreen.activeSelf);
    }

    [Fact]
    public void WithMainScreenOnlyTheMainScreenShows()
    {
        var scene = GameScene.Build(mainScreenOn: true);
        Run(0.02f);

        Assert.True(scene.Manager.MainScreen.activeSelf);
        Assert.False(scene.Manager.Player.gameObject.activeSelf);
        Assert.False(scene.Manager.PlayerUI.activeSelf);
        Assert.Null(Object.FindObjectOfType<Room>());
    }
}
