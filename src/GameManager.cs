using UnityEngine;

/// <summary>
/// Takes the player from the menu into play and back out of a level, and keeps the play-time
/// state that the other managers read.
/// </summary>
public class GameManager : MonoBehaviour
{
    public static GameManager Instance;

    public PlayerHandler Player;
    public Transform LevelStart;
    public GameObject IngameBikeSelectFlash;

    public bool IsInVehicleMode { get; set; }
    public float TimeSincePaused { get; set; }

    // Build flags: properties, so no scene or setting can switch them on.
    public bool IsAndroidTVBuild { get; set; }
    public bool IsPremiumBuild { get; set; }

    private void Awake()
    {
        Instance = Instance == null ? this : Instance;
    }

    private void Update()
    {
        if (ScreenManager.Instance.IsIngame())
        {
            TimeSincePaused += Time.deltaTime;
        }
    }

    private void OnApplicationPause(bool IsPaused)
    {
        if (IsPaused)
        {
            TimeSincePaused = 0;
        }
    }

    public void SetIngameBikeSelectFlashState(bool Flash)
    {
        IngameBikeSelectFlash.SetActive(Flash);
    }

    public void EnterGame()
    {
        VehicleManager.Instance.LoadSavedVehicleSelection();
        VehicleManager.Instance.SpawnVehicle(null, LevelStart.position, LevelStart.rotation);
        SetVehicleMode(true);
        CameraManager.Instance.SetInitialCamera(VehicleManager.Instance.GetActiveVehicle().Container.transform);
        ScreenManager.Instance.OpenScreen(ScreenManager.ScreenType.Ingame, true);
    }

    public void CleanupLevel()
    {
        VehicleData Vehicle = VehicleManager.Instance.GetActiveVehicle();

        TrafficLaneManager.Instance.RemoveMonitoredTransform(Vehicle.Container.transform);
        TrafficLaneManager.Instance.RemoveMonitoredTransform(Vehicle.TrailerContainer.transform);
        VehicleManager.Instance.HideAllVehicles();
        Player.gameObject.SetActive(false);
    }

    /// <summary>
    /// Driving or on foot: the player steps out beside the active truck, and the camera follows
    /// whichever it is.
    /// </summary>
    public void SetVehicleMode(bool InVehicle)
    {
        IsInVehicleMode = InVehicle;

        if (!InVehicle)
        {
            Transform Truck = VehicleManager.Instance.GetActiveVehicle().Container.transform;
            Player.transform.position = Truck.position - Truck.right * 2f;
            Player.transform.rotation = Truck.rotation;
        }

        Player.gameObject.SetActive(!InVehicle);
        CameraManager.Instance.SetCameraMode(InVehicle ? CameraManager.CameraMode.IngameDriving : CameraManager.CameraMode.IngameWalking);

        if (InVehicle)
        {
            // Changing mode resets the view, so the truck's saved angle is applied again.
            CameraManager.Instance.SetCameraAngle(CameraManager.Instance.CameraAngle);
        }
    }
}
