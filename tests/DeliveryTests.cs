/*
 * Plays through the delivery loop with the TestGame helpers: timed job offers, accepting a job,
 * the route display, picking up and dropping off the trailer, failing by detaching, timing out or
 * flipping, putting out cargo fires on foot, saving job counts and the hose's water effects. The
 * truck is placed by setting transforms, with MoveTruck shifting the trailer by the same offset,
 * and most checks follow at least one EngineLoop frame so the per-frame updates have run.
 */
using UnityEngine;
using Xunit;

public class DeliveryTests
{
    private static string Message
    {
        // Gives the message text only while its container shows, so a hidden message reads as null
        // rather than stale text.
        get { return IngameMessageManager.Instance.MessageContainer.activeSelf ? IngameMessageManager.Instance.MessageLabel.text : null; }
    }

    [Fact]
    public void JobsAreOfferedOnTheirTimersAndNeverTheSameJobTwiceRunning()
    {
        TestGame.Play();
        CargoMissionManager Missions = TestGame.Missions;
        // The first offer comes between 9.8 s and 10.2 s after play starts.
        TestGame.Run(9.8f);
        Assert.False(Missions.IsMissionPrompted);
        TestGame.Run(0.4f);
        Assert.True(Missions.MissionPromptContainer.activeSelf);
        Assert.StartsWith("[FFAA11]DELIVERY AVAILABLE:[-] Transport Cargo From ", Missions.MissionPromptLabel.text);

        // Hidden for a moment: it comes back on the next frame with another job.
        string First = Missions.MissionPromptLabel.text;
        Missions.TempHidePrompt();
        Assert.False(Missions.MissionPromptContainer.activeSelf);
        EngineLoop.Step(TestGame.Frame);
        Assert.True(Missions.MissionPromptContainer.activeSelf);
        Assert.NotEqual(First, Missions.MissionPromptLabel.text);

        // A declined job waits 70 s, and never within 5 s of a pause.
        Missions.DeclineMission();
        // Traced: the decline starts the 70 s wait and a pause comes at 68 s, which keeps the
        // prompt away until 73 s, so it is still absent at 72.8 s and shown by 73.2 s.
        TestGame.Run(68f);
        EngineLoop.Broadcast("OnApplicationPause", true);
        TestGame.Run(4.8f);
        Assert.False(Missions.IsMissionPrompted);
        TestGame.Run(0.4f);
        Assert.True(Missions.IsMissionPrompted);
    }

    [Fact]
    public void AcceptingSpawnsTheCargoForTheActiveTruckAndShowsTheRoute()
    {
        TestGame.Play();
        CargoGroupHandler Group = TestGame.AcceptJob();

        // Placeholder 0 shows for the active truck and placeholder 1 stays hidden; the active link
        // is placeholder 0's link, and its first spawner holds one spawned item.
        placeholderTruck Placeholder = Group.placeholderTrailersPrefabObj.GetComponent<placeholderPrefabs>().placeholderTrailers[0];
        Assert.True(Placeholder.placeHolderObject.activeInHierarchy);
        Assert.False(Group.placeholderTrailersPrefabObj.GetComponent<placeholderPrefabs>().placeholderTrailers[1].placeHolderObject.activeSelf);
        Assert.Same(Placeholder.link, Group.activeLink);
        Assert.Equal(1, Placeholder.ItemSpawnerGroups[0].ItemSpawners[0].transform.childCount);
        Assert.True(TestGame.Missions.MissionArrowContainer.activeSelf);

        // The expected label is measured from the origin, so the test relies on the truck starting
        // there.
        float Distance = Vector3.Distance(Vector3.zero, Group.activeLink.position);
        Assert.Equal(Distance.ToString("F1") + "m", TestGame.Missions.MissionDistanceLabel.text);
        // The time allowed is a lerp from 60 to 120 s over 0 to 2000 m, plus 10 s: for 1000 m that
        // is 90 + 10 = 100 s.
        Assert.Equal(Mathf.Lerp(60f, 120f, Distance / 2000f) + 10f, TestGame.Missions.MissionTotalTime, 3);

        // At 1234.6 m the label is rounded to whole metres, 1235m; at 87.34 m it keeps one
        // decimal, 87.3m.
        TestGame.MoveTruck(Group.activeLink.position - new Vector3(0f, 0f, 1234.6f));
        TestGame.Run(1f);
        Assert.Equal("1235m", TestGame.Missions.MissionDistanceLabel.text);
        // Seconds left are floored and shown as minutes and seconds; the 01: prefix holds while 60
        // to 119 s remain, so 95 s left shows 01:35.
        int Left = Mathf.FloorToInt(TestGame.Missions.MissionTotalTime - TestGame.Missions.TimeInMission);
        Assert.Equal("01:" + (Left - 60).ToString("00"), TestGame.Missions.MissionTimeRemainingLabel.text);
        TestGame.MoveTruck(Group.activeLink.position - new Vector3(0f, 0f, 87.34f));
        EngineLoop.Step(TestGame.Frame);
        Assert.Equal("87.3m", TestGame.Missions.MissionDistanceLabel.text);
    }

    [Fact]
    public void TheTrailerIsPickedUpAndDeliveredToTheDropOff()
    {
        TestGame.Play();
        CargoGroupHandler Group = TestGame.AcceptJob();
        TestGame.MoveTruck(Group.activeLink.position - new Vector3(0f, 0f, 20f));
        EngineLoop.Step(TestGame.Frame);
        Assert.Equal("Park the truck in front of the trailer.", TestGame.Missions.MissionBriefLabel.text);

        // At the far edge of where attaching is offered, the pick-up still reaches the trailer.
        TestGame.ParkAtTrailer();
        TestGame.MoveTruck(Group.activeLink.position + Group.activeLink.forward * 3.9f);
        EngineLoop.Step(TestGame.Frame);
        Assert.Equal("Attach the trailer.", TestGame.Missions.MissionBriefLabel.text);
        Assert.True(VehicleManager.Instance.UnlinkTrailerButton.activeSelf);

        // Attaching moves the job to step 1, makes the joint, shows the truck's own trailer with
        // the cargo under Slot0 and moves the beacon onto the drop-off.
        VehicleManager.Instance.ToggleTrailer(true);
        Assert.Equal(1, TestGame.Missions.missionStep);
        Assert.NotNull(TestGame.Truck.CarScript.SelfJoint);
        Assert.True(TestGame.Truck.TrailerContainer.activeSelf);
        Assert.Equal(1, TestGame.Truck.TrailerContainer.transform.Find("Slot0").childCount);
        Assert.Equal(Group.targetLocation.transform.position, Group.activeBeacon.transform.position);
        EngineLoop.Step(TestGame.Frame);
        Assert.Equal("Follow the GPS arrow to the drop-off point!", TestGame.Missions.MissionBriefLabel.text);

        // Within 10 m of the drop-off the brief turns to detaching, and the next toggle completes
        // the job.
        TestGame.MoveTruck(Group.targetLocation.transform.position - new Vector3(0f, 0f, 10f));
        EngineLoop.Step(TestGame.Frame);
        Assert.Equal("Detach the trailer.", TestGame.Missions.MissionBriefLabel.text);

        VehicleManager.Instance.ToggleTrailer(true);
        Assert.Equal("Job Completed!\nTrailer Successfully Delivered!", Message);
        Assert.Equal(1, TestGame.Missions.TotalJobsCompleted);
        Assert.False(TestGame.Missions.IsInMission);
        // == is used rather than Assert.Null so that the engine's overloaded equality decides,
        // which can report a destroyed beacon as null.
        Assert.True(Group.activeBeacon == null);

        // Repaired, the trailer is hitched again, and the next job's pick-up takes it as it is.
        VehicleManager.Instance.ResetTrailer(true);
        // After ResetTrailer the trailer is hitched again, so the next job's attach toggle must
        // keep that joint, and detaching exactly at the drop-off counts a second job.
        Assert.NotNull(TestGame.Truck.CarScript.SelfJoint);
        Group = TestGame.AcceptJob();
        TestGame.ParkAtTrailer();
        VehicleManager.Instance.ToggleTrailer(true);
        Assert.Equal(1, TestGame.Missions.missionStep);
        Assert.NotNull(TestGame.Truck.CarScript.SelfJoint);
        Assert.True(TestGame.Missions.IsInMission);
        TestGame.MoveTruck(Group.targetLocation.transform.position);
        VehicleManager.Instance.ToggleTrailer(true);
        Assert.Equal(2, TestGame.Missions.TotalJobsCompleted);
    }

    [Fact]
    public void DetachingFarFromTheDropOffFailsTheJob()
    {
        TestGame.Play();
        CargoGroupHandler Group = TestGame.AcceptJob();
        TestGame.ParkAtTrailer();
        VehicleManager.Instance.ToggleTrailer(true);

        TestGame.MoveTruck(Group.targetLocation.transform.position - new Vector3(0f, 0f, 60f));
        VehicleManager.Instance.ToggleTrailer(true);

        Assert.Equal("Job Failed!\nThe trailer was detached!", Message);
        Assert.Equal(1, TestGame.Missions.TotalJobsFailed);
        Assert.Equal(0, TestGame.Missions.TotalJobsCompleted);
    }

    /// <summary>
    /// Steps one frame at a time until the job ends, so the time limit runs out as it would in
    /// play; the loop has no frame cap.
    /// </summary>
    private static void RunOutOfTime()
    {
        while (TestGame.Missions.IsInMission)
        {
            EngineLoop.Step(TestGame.Frame);
        }
    }

    [Fact]
    public void RunningOutOfTimeFailsAndUnlinksAndTwoFailsInARowBringBackTheTutorials()
    {
        TestGame.Play();
        // Set first so the test can show that one timed-out job keeps it and a second failure in a
        // row clears it.
        TestGame.Missions.HasCompletedTutorial = true;
        TestGame.AcceptJob();
        TestGame.ParkAtTrailer();
        VehicleManager.Instance.ToggleTrailer(true);

        RunOutOfTime();
        Assert.Equal("Job Failed!\nYou ran out of time!", Message);
        Assert.Null(TestGame.Truck.CarScript.SelfJoint);
        Assert.True(TestGame.Truck.TrailerControl.IsTrailerBroken);
        Assert.True(TestGame.Missions.HasCompletedTutorial);

        // The second job fails on time alone, without its trailer ever being attached.
        TestGame.AcceptJob();
        RunOutOfTime();
        Assert.Equal(2, TestGame.Missions.TotalJobsFailed);
        Assert.False(TestGame.Missions.HasCompletedTutorial);
    }

    [Fact]
    public void OnFootTheWaterPutsOutTheCargoFiresAndCompletesTheJob()
    {
        TestGame.Play();
        CargoGroupHandler Group = TestGame.AcceptJob();
        // On foot during a job, the brief asks for the hose and touch tutorial 2 shows; turning
        // the hose on changes the brief to putting out the fires.
        GameManager.Instance.SetVehicleMode(false);
        EngineLoop.Step(TestGame.Frame);
        Assert.Equal("Aim your hose at a fire and turn the water on!", TestGame.Missions.MissionBriefLabel.text);
        Assert.True(TestGame.Missions.TutorialsTouch[2].activeSelf);

        GameManager.Instance.Player.SetHoseActive(true);
        EngineLoop.Step(TestGame.Frame);
        Assert.Equal("Put out all the fires!", TestGame.Missions.MissionBriefLabel.text);

        // 200 hits pass the 180 that CargoTests counts for a difficulty-1 fire at 60 fps; one more
        // frame lets the job see the fires out and complete.
        for (int I = 0; I < 200; I++)
        {
            GameManager.Instance.Player.HoseParticles.SimulateCollision(Group.Cargo[0].gameObject, Group.Cargo[0].transform.position, Vector3.forward);
        }
        EngineLoop.Step(TestGame.Frame);
        Assert.Equal("Job Completed!\nTrailer Successfully Delivered!", Message);
        Assert.Equal(1, TestGame.Missions.TotalJobsCompleted);
    }

    [Fact]
    public void JobResultsAreSavedAndReadBackOnTheNextRun()
    {
        TestGame.Play();
        TestGame.AcceptJob();
        // Completion and failure are called directly; Restart begins a new run from a copy of the
        // saved prefs, so both counts must read back as 1.
        TestGame.Missions.MissionComplete();
        TestGame.AcceptJob();
        TestGame.Missions.MissionFailed("You ran out of time!");

        TestGame.Restart();
        Assert.Equal(1, TestGame.Missions.TotalJobsCompleted);
        Assert.Equal(1, TestGame.Missions.TotalJobsFailed);
    }

    [Fact]
    public void WaterSpraySplashesSteamsAndPushesAICarsLessWithDistance()
    {
        GameScene Scene = TestGame.Play();
        GameManager.Instance.SetVehicleMode(false);
        ParticleSystem Hose = GameManager.Instance.Player.HoseParticles;
        WaterParticleCollisionHandler Water = Hose.GetComponent<WaterParticleCollisionHandler>();
        GameObject Fire = TestGame.Missions.FireGroups[0].Cargo[0].gameObject;

        // A building hit makes one splash at the hit point, a two-particle road hit makes two
        // puddle drops, and two fire hits in the same instant make one steam puff; after 0.15 s
        // another fire hit steams again.
        Hose.SimulateCollision(Scene.Building, Vector3.one, Vector3.forward);
        Hose.SimulateCollision(Scene.Road, Vector3.zero, Vector3.forward, 2);
        Hose.SimulateCollision(Fire, Vector3.zero, Vector3.forward);
        Hose.SimulateCollision(Fire, Vector3.zero, Vector3.forward);
        Assert.Equal(1, Water.BuildingSplash.particleCount);
        Assert.Equal(Vector3.one, Water.BuildingSplash.LastEmitPosition);
        Assert.Equal(2, Water.GroundPuddle.particleCount);
        Assert.Equal(1, Water.SteamParticles.particleCount);
        TestGame.Run(0.15f);
        Hose.SimulateCollision(Fire, Vector3.zero, Vector3.forward);
        Assert.Equal(2, Water.SteamParticles.particleCount);

        Rigidbody Car = Scene.AICar.SelfRigidbody;
        // The same hit is applied with the player close and then 200 m away; the far push must be
        // positive, at most half the near one, and along +Z like the hit velocity.
        Vector3 Hit = Car.position - new Vector3(0f, 0f, 2f);
        Hose.SimulateCollision(Scene.AICar.gameObject, Hit, Vector3.forward * 20f);
        float NearPush = Car.velocity.magnitude;
        Car.velocity = Vector3.zero;
        GameManager.Instance.Player.transform.position = Car.position - new Vector3(0f, 0f, 200f);
        Hose.SimulateCollision(Scene.AICar.gameObject, Hit, Vector3.forward * 20f);
        Assert.InRange(Car.velocity.magnitude, 0.01f, NearPush * 0.5f);
        Assert.True(Car.velocity.z > 0f);
    }

    [Fact]
    public void FlippingDuringAHaulBreaksTheTrailerOffAndRestartsTheTruck()
    {
        TestGame.Play();
        TestGame.AcceptJob();
        TestGame.ParkAtTrailer();
        VehicleManager.Instance.ToggleTrailer(true);
        // Rolled 180 degrees about Z, the truck is upside down; the flip handler must break the
        // trailer off, offer repair, and set the truck upright at the level start while the job
        // goes on.
        TestGame.Truck.Container.transform.rotation = Quaternion.Euler(0f, 30f, 180f);

        TestGame.Missions.missionFlipVehicle();

        Assert.Null(TestGame.Truck.CarScript.SelfJoint);
        Assert.True(TestGame.Truck.TrailerControl.IsTrailerBroken);
        Assert.True(VehicleManager.Instance.RepairTrailerButton.activeSelf);
        Assert.Equal(GameManager.Instance.LevelStart.position, TestGame.Truck.Container.transform.position);
        Assert.Equal(0f, TestGame.Truck.Container.transform.eulerAngles.z, 3);
        Assert.True(TestGame.Missions.IsInMission);
    }
}
