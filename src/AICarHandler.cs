using UnityEngine;

/// <summary>
/// An AI car in traffic.
/// </summary>
public class AICarHandler : MonoBehaviour
{
    public Rigidbody SelfRigidbody
    {
        get
        {
            return GetComponent<Rigidbody>();
        }
    }

    public void DoVehicleImpact()
    {
        // Hitting traffic draws the angry comment.
        VehicleManager.Instance.PlayerCollisionRegistered();
    }
}
