/*
 * Tests the truck gameplay from end to end. TestGame starts play, drives the active truck at a
 * fixed velocity for a fixed time and advances the game clock, and the assertions then read state
 * back from the managers' singletons and their HUD labels and bars. Several tests call
 * TestGame.Restart to check what carries into a new run: mileage, unlocked trucks and the chosen
 * truck. Every test begins with TestGame.Play, and the tests in the file share no fields except
 * the constant SixtyMph.
 */
using UnityEngine;
using Xunit;

public class TruckTests
{
    // 60 mph in m/s.
    private static readonly Vector3 SixtyMph = new Vector3(0f, 0f, 26.8224f);

    [Fact]
    public void DrivingAddsUpMilesShowsThemAndKeepsThemForTheNextRun()
    {
        // Six seconds along the z axis at SixtyMph gives the 0.1 mi checked below.
        TestGame.Play();
        TestGame.Drive(SixtyMph, 6f);

        // 60 mph for 6 s is 0.1 mi.
        Assert.InRange(VehicleManager.Instance.TotalDriveDistance, 0.09f, 0.11f);
        Assert.Equal(VehicleManager.Instance.TotalDriveDistance, TestGame.Truck.Mileage);
        // The distance label is the same total formatted to two decimals with a "mi" suffix, so
        // 0.1 reads "0.10mi".
        Assert.Equal(VehicleManager.Instance.TotalDriveDistance.ToString("F2") + "mi", VehicleManager.Instance.IngameTotalDriveDistanceLabel.text);
        Assert.Equal("60 mph", VehicleManager.Instance.IngameSpeedometerLabel.text);
        // The inner bar scales to 200 pixels at 70 mph, so 60 mph gives 200 * 60 / 70 = 171.43,
        // which rounds to 171.
        Assert.Equal(Mathf.RoundToInt(200f * 60f / 70f), VehicleManager.Instance.IngameSpeedometerInnerBar.width);
        float Miles = TestGame.Truck.Mileage;

        // Broadcasting the pause before the restart is what puts the mileage into the save data
        // that the next run reads back.
        EngineLoop.Broadcast("OnApplicationPause", true);
        TestGame.Restart();
        Assert.Equal(Miles, VehicleManager.Instance.TotalDriveDistance);
        Assert.Equal(Miles, VehicleManager.Instance.Vehicles[0].Mileage);
        // Only the truck that was driven takes on the miles, so the second vehicle still starts at
        // zero.
        Assert.Equal(0f, VehicleManager.Instance.Vehicles[1].Mileage);
    }

    [Fact]
    public void FreePlayersUseFuelAndWaterUntilTheyBuy()
    {
        TestGame.Play();
        TestGame.Drive(SixtyMph, 6f);
        // The 0.1 mi drive should cost between 0.0015 and 0.003 of a full tank of fuel, starting
        // from 1.
        Assert.InRange(FuelManager.Instance.Fuel, 0.997f, 0.9985f);

        GameManager.Instance.SetVehicleMode(false);
        GameManager.Instance.Player.SetHoseActive(true);
        // With the truck left and the hose on for 10 seconds, water should fall by about 0.1,
        // which is roughly 0.01 per second.
        TestGame.Run(10f);
        Assert.InRange(FuelManager.Instance.Water, 0.895f, 0.905f);

        // Once the analytics flag marks a purchase, the hose stops drawing water, and the next 10
        // seconds leave the level unchanged.
        SaveDataManager.Instance.PlayerAnalytics.HasPurchasedAnything = true;
        float Water = FuelManager.Instance.Water;
        TestGame.Run(10f);
        Assert.Equal(Water, FuelManager.Instance.Water);
    }

    [Fact]
    public void ATruckUnlocksOnceItsMilesAndJobsAreMet()
    {
        TestGame.Play();
        VehicleData Hauler = VehicleManager.Instance.Vehicles[1];
        // Thirty miles by itself does not unlock the Heavy Hauler, even after half a second has
        // passed for the check to run.
        VehicleManager.Instance.TotalDriveDistance = 30f;
        TestGame.Run(0.5f);
        Assert.False(Hauler.IsUnlocked);

        // Three jobs accepted and completed, together with the miles already set, meet the unlock
        // condition.
        for (int I = 0; I < 3; I++)
        {
            TestGame.AcceptJob();
            TestGame.Missions.MissionComplete();
        }
        // Shown after the three jobs' results.
        TestGame.Run(16f);
        Assert.True(Hauler.IsUnlocked);
        Assert.Equal("New truck unlocked!\nHeavy Hauler", IngameMessageManager.Instance.MessageLabel.text);
        // Along with the unlock message, the vehicle select button starts flashing to point at the
        // new truck.
        Assert.True(GameManager.Instance.IngameBikeSelectFlash.activeSelf);

        // The next run starts with it unlocked, and says nothing of it.
        IngameMessageManager.Instance.MessageContainer.SetActive(false);
        // Saving here stands in for the pause save in the first test, so the restart loads the
        // unlocked truck.
        VehicleManager.Instance.SaveDriveDistance();
        TestGame.Restart().PlayButton.SendMessage("OnClick");
        TestGame.Run(2f);
        Assert.True(VehicleManager.Instance.Vehicles[1].IsUnlocked);
        // An unlock that was already loaded from the save shows neither the message nor the flash.
        Assert.False(IngameMessageManager.Instance.MessageContainer.activeSelf);
        Assert.False(GameManager.Instance.IngameBikeSelectFlash.activeSelf);
    }

    [Fact]
    public void TheAngryCommentShowsFiveSecondsAtMostOnceInTwenty()
    {
        GameScene Scene = TestGame.Play();
        GameObject Angry = VehicleManager.Instance.AngryComment;
        // An impact right after play starts shows nothing, so the first comment that does appear
        // is only tested after 31 seconds.
        Scene.AICar.DoVehicleImpact();
        Assert.False(Angry.activeSelf);

        TestGame.Run(31f);
        Scene.AICar.DoVehicleImpact();
        Assert.True(Angry.activeSelf);
        TestGame.Run(5.5f);
        Assert.False(Angry.activeSelf);
        // The comment has already hidden itself after its five seconds, and an impact 5.5 seconds
        // after the first one is still inside the twenty-second window.
        Scene.AICar.DoVehicleImpact();
        Assert.False(Angry.activeSelf);

        // This impact comes 26 seconds after the first comment appeared, which is past the window,
        // so the comment shows again.
        TestGame.Run(20.5f);
        Scene.AICar.DoVehicleImpact();
        Assert.True(Angry.activeSelf);
    }

    [Fact]
    public void ChangingTrucksSwapsThemInPlaceAndTheChoiceIsKept()
    {
        TestGame.Play();
        TestGame.Drive(new Vector3(20f, 0f, 0f), 2f);
        Transform Old = TestGame.Truck.Container.transform;

        // Switching to vehicle 1 hides the old container and places the new one at the old pose,
        // so the truck does not jump.
        VehicleManager.Instance.OnVehicleChanged(1);
        Transform New = TestGame.Truck.Container.transform;
        Assert.False(Old.gameObject.activeSelf);
        Assert.True(New.gameObject.activeSelf);
        Assert.Equal(Old.position, New.position);
        Assert.Equal(Old.rotation, New.rotation);

        TestGame.Drive(new Vector3(20f, 0f, 0f), 3f);
        // The camera should follow the new truck, staying 5 to 30 metres from it after three
        // seconds of driving.
        Assert.InRange(Vector3.Distance(CameraManager.Instance.MainCamera.transform.position, New.position), 5f, 30f);

        TestGame.Restart();
        GameManager.Instance.EnterGame();
        // The chosen vehicle id survives the restart, and EnterGame spawns that truck.
        Assert.Equal(1, VehicleManager.Instance.ActiveVehicleId);
    }

    [Fact]
    public void SirensCycleWithTheirSoundAndLights()
    {
        TestGame.Play();
        VehicleAudio Audio = TestGame.Truck.CarScript.SelfVehicleAudio;
        GameObject Lights = TestGame.Truck.Siren.gameObject;

        // Each call moves the siren to the next stage in turn: stinger, wail, yelp, then off. The
        // light bar is on for every sounding stage.
        VehicleManager.Instance.NextSiren();
        Assert.True(Audio.StingerSiren.isPlaying);
        Assert.True(Lights.activeSelf);
        VehicleManager.Instance.NextSiren();
        Assert.False(Audio.StingerSiren.isPlaying);
        Assert.True(Audio.WailSiren.isPlaying);
        VehicleManager.Instance.NextSiren();
        Assert.True(Audio.YelpSiren.isPlaying);
        VehicleManager.Instance.NextSiren();
        Assert.False(Audio.YelpSiren.isPlaying);
        Assert.False(Lights.activeSelf);
        Assert.False(VehicleManager.Instance.IsActiveVehicleSirenOn());

        // The second truck has no stinger, so no siren.
        VehicleManager.Instance.OnVehicleChanged(1);
        VehicleManager.Instance.NextSiren();
        Assert.Equal(VehicleManager.SirenTypes.None, TestGame.Truck.ActiveSirenType);
        Assert.False(VehicleManager.Instance.HasActiveVehicleGotSiren());
    }

    [Fact]
    public void TheTrailerHitchesBehindTheTruckDetachesAndKeepsItsCargoAndMotion()
    {
        TestGame.Play();
        VehicleData Truck = TestGame.Truck;
        Truck.Container.transform.position = new Vector3(10f, 0f, 5f);
        // ResetTrailer rebuilds the hitch at the truck's new position, so the trailer checks below
        // depend on the move made first.
        VehicleManager.Instance.ResetTrailer();

        ConfigurableJoint Joint = Truck.CarScript.SelfJoint;
        Assert.Same(Joint, Truck.Container.GetComponent<ConfigurableJoint>());
        Assert.Same(Truck.TrailerControl.SelfRigidbody, Joint.connectedBody);
        Assert.Equal(new Vector3(0f, 1.1f, -1.9f), Joint.anchor);
        // The trailer sits at the truck position plus the joint anchor: (10, 0, 5) + (0, 1.1,
        // -1.9) = (10, 1.1, 3.1).
        Assert.Equal(new Vector3(10f, 1.1f, 3.1f), Truck.TrailerContainer.transform.position);
        TestGame.Run(0.2f);
        Assert.Equal("Trailer attached!", IngameMessageManager.Instance.MessageLabel.text);

        // Respawning the cargo puts one item under the Slot1 child of the trailer.
        VehicleManager.Instance.RespawnTrailerItems();
        Assert.Equal(1, Truck.TrailerContainer.transform.Find("Slot1").childCount);

        // Unlinking removes the joint, marks the trailer broken and offers the repair button.
        VehicleManager.Instance.UnlinkTrailer();
        TestGame.Run(0.2f);
        Assert.Null(Truck.Container.GetComponent<ConfigurableJoint>());
        Assert.True(Truck.TrailerControl.IsTrailerBroken);
        Assert.True(VehicleManager.Instance.RepairTrailerButton.activeSelf);
        Assert.Equal("Trailer detached!", IngameMessageManager.Instance.MessageLabel.text);

        // A reset repairs the trailer, hides the button and empties the cargo slots.
        VehicleManager.Instance.ResetTrailer();
        Assert.False(VehicleManager.Instance.RepairTrailerButton.activeSelf);
        Assert.Equal(0, Truck.TrailerContainer.transform.Find("Slot1").childCount);

        Truck.TrailerControl.SelfRigidbody.velocity = new Vector3(1f, 2f, 3f);
        Truck.SelfRigidbody.velocity = new Vector3(4f, 0f, 0f);
        // One frame step records the current velocities of the truck and trailer, and the restore
        // calls bring them back after they are zeroed.
        EngineLoop.Step(TestGame.Frame);
        Truck.TrailerControl.SelfRigidbody.velocity = Vector3.zero;
        Truck.SelfRigidbody.velocity = Vector3.zero;
        VehicleManager.Instance.RestoreLastPlayerTrailerVelocities();
        VehicleManager.Instance.RestoreLastPlayerVelocities();
        Assert.Equal(new Vector3(1f, 2f, 3f), Truck.TrailerControl.SelfRigidbody.velocity);
        Assert.Equal(new Vector3(4f, 0f, 0f), Truck.SelfRigidbody.velocity);

        // Each toggle flips the special action and the button sprite between its On and Off names.
        VehicleManager.Instance.ToggleSpecialAction();
        Assert.Equal("SpecialActionOn", VehicleManager.Instance.SpecialActionButton.spriteName);
        VehicleManager.Instance.ToggleSpecialAction();
        Assert.Equal("SpecialActionOff", VehicleManager.Instance.SpecialActionButton.spriteName);
    }

    [Fact]
    public void FlipRestartsTheLevelWithTheTruckAndRepairSetsItRight()
    {
        TestGame.Play();
        TestGame.Drive(new Vector3(10f, 0f, 0f), 1f);
        TestGame.Truck.Container.transform.rotation = Quaternion.Euler(10f, 45f, 170f);
        TestGame.Truck.SelfRigidbody.velocity = new Vector3(5f, 0f, 0f);

        // Repair keeps only the yaw (45°), clears pitch and roll, and stops the truck.
        VehicleManager.Instance.RepairVehicle();
        Assert.Equal(Quaternion.Euler(0f, 45f, 0f), TestGame.Truck.Container.transform.rotation);
        Assert.Equal(Vector3.zero, TestGame.Truck.SelfRigidbody.velocity);

        // Flip puts the truck back at the level start and stays in game, instead of returning to a
        // menu.
        VehicleManager.Instance.FlipVehicle();
        Assert.Equal(GameManager.Instance.LevelStart.position, TestGame.Truck.Container.transform.position);
        Assert.True(TestGame.Truck.Container.activeSelf);
        Assert.True(ScreenManager.Instance.IsIngame());
    }

    [Fact]
    public void OnFootTheHudShowsHowFarTheHoseIsPulled()
    {
        TestGame.Play();
        GameManager.Instance.SetVehicleMode(false);
        // Standing 10 metres from the truck pulls out 10 metres of hose.
        GameManager.Instance.Player.transform.position = TestGame.Truck.Container.transform.position + new Vector3(10f, 0f, 0f);
        TestGame.Run(0.1f);

        Assert.Equal("10m", VehicleManager.Instance.IngameHoseLengthLabel.text);
        // The hose bar is 5 pixels per metre here, so 10 m gives a width of 50.
        Assert.Equal(50, VehicleManager.Instance.IngameHoseLengthInnerBar.width);
    }
}
