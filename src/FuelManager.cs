using UnityEngine;

/// <summary>
/// The truck's fuel and the hose's water, each a share of a full tank.
/// </summary>
public class FuelManager : MonoBehaviour
{
    public static FuelManager Instance;

    public float Fuel = 1f;
    public float Water = 1f;
    public float FuelPerMile = 0.02f;
    public float WaterPerSecond = 0.01f;

    private void Awake()
    {
        Instance = Instance == null ? this : Instance;
    }

    public void DrainFuel(float Miles)
    {
        Fuel = Mathf.Max(0f, Fuel - Miles * FuelPerMile);
    }

    public void DrainWater(float SecondsSprayed)
    {
        Water = Mathf.Max(0f, Water - SecondsSprayed * WaterPerSecond);
    }
}
