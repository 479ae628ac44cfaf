using System.Collections.Generic;

/// <summary>
/// One way to load a trailer: the spawners that each put an item on it.
/// </summary>
[System.Serializable]
public class ItemSpawnerGroups
{
    public List<RandomItemSpawner> ItemSpawners = new List<RandomItemSpawner>();
}
