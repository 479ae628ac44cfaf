using System;
using System.IO;
using UnityEngine;
using Xunit;

// The engine stand-in and the game's singletons are static: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the example's scene as the program does, with saved data of its own, and plays the
/// host's part: frames, and moving the truck where physics would.
/// </summary>
public static class TestGame
{
    public const float Frame = 1f / 60f;

    public static GameScene Start(string PrefsFile = null)
    {
        EngineLoop.Reset();
        PlayerPrefs.FilePath = PrefsFile ?? Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid() + ".prefs");
        UnityEngine.Random.InitState(7);
        GoogleAnalytics.Instance.LoggedEvents.Clear();
        GameScene Scene = GameScene.Build();
        Scene.Root.SetActive(true);
        EngineLoop.Step(Frame);
        return Scene;
    }

    // The next run of the game reads what this one saved.
    public static GameScene Restart()
    {
        PlayerPrefs.Save();
        string Next = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid() + ".prefs");
        File.Copy(PlayerPrefs.FilePath, Next);
        return Start(Next);
    }

    public static GameScene Play()
    {
        GameScene Scene = Start();
        Scene.PlayButton.SendMessage("OnClick");
        return Scene;
    }

    public static void Run(float Seconds)
    {
        for (float T = 0f; T < Seconds; T += Frame)
        {
            EngineLoop.Step(Frame);
        }
    }

    public static VehicleData Truck
    {
        get { return VehicleManager.Instance.GetActiveVehicle(); }
    }

    public static CargoMissionManager Missions
    {
        get { return CargoMissionManager.Instance; }
    }

    // Drives the truck (and its trailer) at a velocity, moving them as physics would.
    public static void Drive(Vector3 Velocity, float Seconds)
    {
        Truck.Container.transform.rotation = Quaternion.LookRotation(Velocity);
        for (float T = 0f; T < Seconds; T += Frame)
        {
            Truck.SelfRigidbody.velocity = Velocity;
            Truck.Container.transform.position += Velocity * Frame;
            if (Truck.TrailerContainer.activeSelf)
            {
                Truck.TrailerContainer.transform.position += Velocity * Frame;
            }
            EngineLoop.Step(Frame);
        }
        Truck.SelfRigidbody.velocity = Vector3.zero;
    }

    public static void MoveTruck(Vector3 Position)
    {
        Vector3 Offset = Position - Truck.Container.transform.position;
        Truck.Container.transform.position = Position;
        Truck.TrailerContainer.transform.position += Offset;
    }

    public static CargoGroupHandler AcceptJob()
    {
        Missions.PromptMission();
        Missions.AcceptMission();
        return Missions.ActiveFireGroup;
    }

    // Parks the truck at the placeholder trailer's link, lined up with it.
    public static void ParkAtTrailer()
    {
        Transform Link = Missions.ActiveFireGroup.activeLink;
        Truck.Container.transform.rotation = Link.rotation;
        Truck.Container.transform.position = Link.position;
        EngineLoop.Step(Frame);
        EngineLoop.Step(Frame);
    }
}
