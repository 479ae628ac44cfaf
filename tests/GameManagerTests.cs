/*
 * Checks how the game manager enters play from the menu, clears the level, and counts the time
 * since the last pause.
 */
using UnityEngine;
using Xunit;

public class GameManagerTests
{
    [Fact]
    public void EnterGameSpawnsTheSavedTruckAndPutsThePlayerInIt()
    {
        GameScene Scene = TestGame.Start();
        // Vehicle 1 is saved before Play is clicked, so entering the game must spawn that truck at
        // the level start, hide vehicle 0, seat the player, use the driving camera and add the
        // truck to traffic monitoring.
        SaveDataManager.Instance.PlayerAnalytics.LastSelectedVehicleID = 1;
        Assert.True(ScreenManager.Instance.IsScreenTopmost(ScreenManager.ScreenType.MainMenu));

        Scene.PlayButton.SendMessage("OnClick");

        Assert.True(ScreenManager.Instance.IsIngame());
        Assert.False(Scene.MenuHandler.gameObject.activeSelf);
        Assert.Equal(1, VehicleManager.Instance.ActiveVehicleId);
        Assert.True(TestGame.Truck.Container.activeSelf);
        Assert.False(VehicleManager.Instance.Vehicles[0].Container.activeSelf);
        Assert.Equal(GameManager.Instance.LevelStart.position, TestGame.Truck.Container.transform.position);
        Assert.True(GameManager.Instance.IsInVehicleMode);
        Assert.False(GameManager.Instance.Player.gameObject.activeSelf);
        Assert.Equal(CameraManager.CameraMode.IngameDriving, CameraManager.Instance.CurrentCameraMode);
        Assert.Contains(TestGame.Truck.Container.transform, TrafficLaneManager.Instance.MonitoredTransforms);
    }

    [Fact]
    public void CleanupLevelClearsTheLevelForTheNextEnterGame()
    {
        TestGame.Play();
        // Switching to walking first makes the player active, so cleanup is seen hiding it.
        GameManager.Instance.SetVehicleMode(false);
        VehicleData Truck = TestGame.Truck;

        GameManager.Instance.CleanupLevel();

        Assert.False(Truck.Container.activeSelf);
        Assert.False(GameManager.Instance.Player.gameObject.activeSelf);
        Assert.DoesNotContain(Truck.Container.transform, TrafficLaneManager.Instance.MonitoredTransforms);
        Assert.DoesNotContain(Truck.TrailerContainer.transform, TrafficLaneManager.Instance.MonitoredTransforms);
    }

    [Fact]
    public void TimeSincePausedCountsInPlayOnlyAndRestartsOnAPause()
    {
        TestGame.Start();
        TestGame.Run(1f);
        // The count stays 0 in the menu, reaches about 2 s in play and goes back to 0 as soon as a
        // pause is broadcast.
        Assert.Equal(0f, GameManager.Instance.TimeSincePaused);

        GameManager.Instance.EnterGame();
        TestGame.Run(2f);
        Assert.InRange(GameManager.Instance.TimeSincePaused, 1.9f, 2.1f);

        EngineLoop.Broadcast("OnApplicationPause", true);
        Assert.Equal(0f, GameManager.Instance.TimeSincePaused);
    }
}
