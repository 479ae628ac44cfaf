using UnityEngine;

/// <summary>
/// Tells whether this object, the main camera, is below the water's surface.
/// </summary>
public class WaterDetectionHandler : MonoBehaviour
{
    public float WaterLevel = 0f;

    public bool IsInWater
    {
        get
        {
            return transform.position.y < WaterLevel;
        }
    }
}
