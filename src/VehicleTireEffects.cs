using UnityEngine;

/// <summary>
/// Tells when a truck's tires slide sideways.
/// </summary>
public class VehicleTireEffects : MonoBehaviour
{
    // Sideways speed in m/s past which the tires skid.
    public float SkidSpeed = 4f;

    public bool IsTiresSkidding()
    {
        return Mathf.Abs(Vector3.Dot(GetComponent<Rigidbody>().velocity, transform.right)) > SkidSpeed;
    }
}
