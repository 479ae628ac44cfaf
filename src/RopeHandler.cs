using UnityEngine;

/// <summary>
/// The hose between the active truck and the player on foot: how far it is pulled out, and how
/// far it reaches.
/// </summary>
public class RopeHandler : MonoBehaviour
{
    public static RopeHandler Instance;

    public float MaxRopeDistance = 40f;

    public float CurRopeDistance { get; set; }

    private void Awake()
    {
        Instance = Instance == null ? this : Instance;
    }

    private void Update()
    {
        if (!ScreenManager.Instance.IsIngame())
        {
            return;
        }

        CurRopeDistance = GameManager.Instance.IsInVehicleMode ? 0f :
            Vector3.Distance(GameManager.Instance.Player.transform.position, VehicleManager.Instance.GetActiveVehicle().Container.transform.position);
    }
}
