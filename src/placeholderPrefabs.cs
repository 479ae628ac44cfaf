using UnityEngine;

/// <summary>
/// A cargo group's placeholder trailer prefab: one placeholder for each truck id.
/// </summary>
public class placeholderPrefabs : MonoBehaviour
{
    public placeholderTruck[] placeholderTrailers;
}
