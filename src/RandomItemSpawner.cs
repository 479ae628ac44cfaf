using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A place on a trailer where one of the possible cargo items is put.
/// </summary>
public class RandomItemSpawner : MonoBehaviour
{
    public List<GameObject> PossibleSpawns = new List<GameObject>();

    private List<GameObject> SpawnedItems = new List<GameObject>();

    public void SpawnItems(Vector3 PositionOffset, Vector3 RotationOffset, int Item)
    {
        GameObject SpawnedItem = Instantiate(PossibleSpawns[Item], transform);
        SpawnedItem.transform.localPosition = PositionOffset;
        SpawnedItem.transform.localEulerAngles = RotationOffset;
        SpawnedItems.Add(SpawnedItem);
    }

    public void CleanupItems()
    {
        for (int I = 0; I < SpawnedItems.Count; I++)
        {
            Destroy(SpawnedItems[I]);
        }

        SpawnedItems.Clear();
    }
}
