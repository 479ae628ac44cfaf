/*
 * Drives the camera manager through the TestGame helpers and checks mode switches, the chase view
 * behind a moving truck, heading overrides during a skid, cycling and keeping the camera angle,
 * clamped manual moves, and the walking view. Each test builds a fresh scene with its own
 * saved-data file and moves time only in EngineLoop steps of one sixtieth of a second, so each
 * check reads state after a known number of frames.
 */
using UnityEngine;
using Xunit;

public class CameraTests
{
    private static AudioSource MenuMusic
    {
        // Looks the music source up by child name on every read, so it belongs to whichever scene
        // the current test built.
        get { return SoundManager.Instance.transform.Find("MenuMusic").GetComponent<AudioSource>(); }
    }

    [Fact]
    public void CameraModesResetTheViewAndPauseTheMenuMusicInPlay()
    {
        TestGame.Start();
        CameraManager Cameras = CameraManager.Instance;
        // The music plays in the menu, stops on EnterGame and starts again when the camera goes
        // back to Menu mode.
        Assert.True(MenuMusic.isPlaying);

        GameManager.Instance.EnterGame();
        Assert.False(MenuMusic.isPlaying);
        Cameras.SetCameraAngle(1);
        Cameras.SetCameraFOV(80f);
        // The camera does not take the requested 80: the test expects 70, and walking mode then
        // sets 60 whatever was set before.
        Assert.Equal(70f, Cameras.MainCamera.fieldOfView);
        Cameras.SetCameraMode(CameraManager.CameraMode.IngameWalking);
        Assert.Equal(60f, Cameras.MainCamera.fieldOfView);

        Cameras.SetCameraMode(CameraManager.CameraMode.Menu);
        Assert.True(MenuMusic.isPlaying);

        Cameras.SetCameraFarViewDistance(450f);
        Cameras.SetSkyboxScale(Vector3.one * 3f);
        Assert.Equal(450f, Cameras.MainCamera.farClipPlane);
        Assert.Equal(Vector3.one * 3f, Cameras.SkyboxTransform.localScale);
    }

    [Fact]
    public void TheChaseCameraSwingsBehindTheTruckAsItDrives()
    {
        TestGame.Play();
        Transform Camera = CameraManager.Instance.MainCamera.transform;
        Transform Truck = TestGame.Truck.Container.transform;
        // Placed at once behind the truck's nose (+Z).
        Assert.True(Camera.position.z < Truck.position.z);

        // Drive turns the truck to face +X and moves it at 15 m/s for 8 s, 120 m; the camera must
        // then trail on the -X side, 8 to 30 m away, facing about 90 degrees, that is along +X.
        TestGame.Drive(new Vector3(15f, 0f, 0f), 8f);

        Vector3 ToTruck = Truck.position - Camera.position;
        Assert.True(Camera.position.x < Truck.position.x - 5f);
        Assert.InRange(ToTruck.magnitude, 8f, 30f);
        Assert.InRange(Camera.eulerAngles.y, 80f, 100f);

        // A teleport moves the camera by the same amount.
        Vector3 Before = Camera.position;
        CameraManager.Instance.SeamlessTeleport(new Vector3(100f, 0f, 0f));
        Assert.Equal(Before + new Vector3(100f, 0f, 0f), Camera.position);
    }

    [Fact]
    public void ATireSkidReleaseLeavesAnOverrideThatTheSkidDidNotSet()
    {
        TestGame.Play();
        Transform Camera = CameraManager.Instance.MainCamera.transform;
        // SetInitialCamera's override holds the heading on the truck's nose (+Z) for 2 s,
        // whatever the truck does; a skid's release does not end it.
        CameraManager.Instance.DisableOverrideVelocity(true);
        TestGame.Drive(new Vector3(15f, 0f, 0f), 1.5f);
        Assert.True(Mathf.Abs(Mathf.DeltaAngle(Camera.eulerAngles.y, 0f)) < 30f);

        // Sliding sideways overrides the heading with the truck's camera forward.
        CameraManager.Instance.DisableOverrideVelocity();
        // The truck is set to face +Z and then moved at 15 m/s along +X each frame; 240 frames at
        // 60 fps is 4 s, past the 2 s hold, so the near-0 heading now comes from the skid.
        TestGame.Truck.Container.transform.rotation = Quaternion.identity;
        for (int I = 0; I < 240; I++)
        {
            TestGame.Truck.SelfRigidbody.velocity = new Vector3(15f, 0f, 0f);
            TestGame.Truck.Container.transform.position += new Vector3(15f, 0f, 0f) * TestGame.Frame;
            EngineLoop.Step(TestGame.Frame);
        }
        Assert.True(TestGame.Truck.CarScript.SelfVehicleTireEffects.IsTiresSkidding());
        Assert.True(Mathf.Abs(Mathf.DeltaAngle(Camera.eulerAngles.y, 0f)) < 30f);
    }

    [Fact]
    public void NextCameraAngleCyclesWithItsNamesAndTheAngleLastsToTheNextSession()
    {
        TestGame.Play();
        string[] Names = { "1st Person Camera", "Side View Camera", "Far View Camera", "Cinematic Chase Camera", "Full View Camera" };
        for (int I = 0; I < 5; I++)
        {
            CameraManager.Instance.NextCameraAngle();
            TestGame.Run(0.3f);
            // After I+1 presses the angle is (I+1) % 5, so the fifth press wraps to 0; the message
            // pairs angle 1 with the first name and angle 0 with the last.
            Assert.Equal((I + 1) % 5, CameraManager.Instance.CameraAngle);
            Assert.Equal(Names[I], IngameMessageManager.Instance.MessageLabel.text);
        }
        CameraManager.Instance.SetCameraAngle(3);
        Assert.Equal(3, CameraManager.Instance.CameraAngle);

        // Restart starts the next run from a copy of the saved prefs, so angle 3 must survive both
        // that start and EnterGame.
        TestGame.Restart();
        Assert.Equal(3, CameraManager.Instance.CameraAngle);
        GameManager.Instance.EnterGame();
        Assert.Equal(3, CameraManager.Instance.CameraAngle);
    }

    [Fact]
    public void ManualCameraMovesAreClampedAndTheAngleOffsetLapses()
    {
        TestGame.Play();
        CameraManager Cameras = CameraManager.Instance;
        // A hundred unit steps push both values to a limit: zoom stops at 20, and height, which
        // moves opposite to its delta, stops at 5; one large step the other way lands each on -2.
        for (int I = 0; I < 100; I++)
        {
            Cameras.MoveZoomDelta(1f);
            Cameras.MoveHeightDelta(-1f);
        }
        Assert.Equal(20f, Cameras.ManualZoomChange);
        Assert.Equal(5f, Cameras.ManualHeightChange);
        Cameras.MoveZoomDelta(-100f);
        Cameras.MoveHeightDelta(100f);
        Assert.Equal(-2f, Cameras.ManualZoomChange);
        Assert.Equal(-2f, Cameras.ManualHeightChange);

        // Turning the camera by hand holds its angle away from the chase heading until the wait
        // for auto control runs out; zoom and height stay.
        Transform Camera = Cameras.MainCamera.transform;
        TestGame.Run(3f);
        float Auto = Camera.eulerAngles.y;
        // Two frames of turn input move the view: 2 s later it is still over 20 degrees off the
        // auto heading, and 5 s after that it is back within 5 degrees while the zoom of -2 is
        // kept.
        for (int I = 0; I < 2; I++)
        {
            Cameras.MoveAngleDelta(1f);
            EngineLoop.Step(TestGame.Frame);
        }
        TestGame.Run(2f);
        Assert.True(Mathf.Abs(Mathf.DeltaAngle(Camera.eulerAngles.y, Auto)) > 20f);
        TestGame.Run(5f);
        Assert.True(Mathf.Abs(Mathf.DeltaAngle(Camera.eulerAngles.y, Auto)) < 5f);
        Assert.Equal(-2f, Cameras.ManualZoomChange);

        Cameras.ResetManualCameraMovement(true);
        Assert.Equal(0f, Cameras.ManualZoomChange);
        Assert.Equal(0f, Cameras.ManualHeightChange);
    }

    [Fact]
    public void WalkingViewWaterOverlayAndCameraStats()
    {
        TestGame.Play();
        GameManager.Instance.SetVehicleMode(false);
        TestGame.Run(0.1f);
        Transform Camera = CameraManager.Instance.MainCamera.transform;
        Assert.Equal(GameManager.Instance.Player.GetCameraPosition(), Camera.position);
        Assert.False(CameraManager.Instance.UnderwaterUIOverlay.activeSelf);

        GameManager.Instance.Player.transform.position = new Vector3(0f, -5f, 0f);
        TestGame.Run(0.1f);
        Assert.True(CameraManager.Instance.UnderwaterUIOverlay.activeSelf);

        // A minute without a change of mode logs a stats event for camera angle 0.
        TestGame.Run(60f);
        Assert.Contains("Camera Stats | Time in mode (Unchanged this session) | Camera angle 0 | 1", GoogleAnalytics.Instance.LoggedEvents);
    }
}
