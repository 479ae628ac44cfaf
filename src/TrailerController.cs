/*
 * Keeps a trailer's motion state and its cargo spawners. FixedUpdate records the velocities on
 * each physics step, so RestoreLastVelocities can put back the previous step's motion.
 * ResetTrailer clears the broken flag and all motion, and, like ToggleSpecialAction, has
 * VehicleManager refresh the trailer UI. SpawnTrailerItems clears every group's items before it
 * fills one group.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A truck's trailer and the cargo loaded on it.
/// </summary>
public class TrailerController : MonoBehaviour
{
    public List<ItemSpawnerGroups> ItemSpawnerGroups = new List<ItemSpawnerGroups>();

    public bool IsTrailerBroken { get; set; }
    public bool IsSpecialActionActive { get; set; }

    private Vector3 LastVelocity;
    private Vector3 LastAngularVelocity;

    public Rigidbody SelfRigidbody
    {
        get
        {
            return GetComponent<Rigidbody>();
        }
    }

    private void FixedUpdate()
    {
        LastVelocity = SelfRigidbody.velocity;
        LastAngularVelocity = SelfRigidbody.angularVelocity;
    }

    public void RestoreLastVelocities()
    {
        SelfRigidbody.velocity = LastVelocity;
        SelfRigidbody.angularVelocity = LastAngularVelocity;
    }

    public void ResetTrailer(bool PlayerCalled)
    {
        IsTrailerBroken = false;
        SelfRigidbody.velocity = Vector3.zero;
        SelfRigidbody.angularVelocity = Vector3.zero;
        VehicleManager.Instance.updateTrailerButtons();
    }

    public void SpawnTrailerItems(int Group)
    {
        CleanupTrailerItems();

        // Group must be a valid index into ItemSpawnerGroups, or the indexer throws.
        List<RandomItemSpawner> Spawners = ItemSpawnerGroups[Group].ItemSpawners;

        // With three spawners that each hold two possible spawns, spawner 0 takes item 0, spawner
        // 1 takes item 1 and spawner 2 takes item 0 again (2 % 2); a spawner with no possible
        // spawns makes the modulo throw.
        for (int I = 0; I < Spawners.Count; I++)
        {
            // Each spawner takes the next item, wrapping past its own list.
            Spawners[I].SpawnItems(Vector3.zero, Vector3.zero, I % Spawners[I].PossibleSpawns.Count);
        }
    }

    public void CleanupTrailerItems()
    {
        // Every group is cleaned, not only the one spawned last, so switching groups leaves no
        // items behind.
        for (int I = 0; I < ItemSpawnerGroups.Count; I++)
        {
            for (int J = 0; J < ItemSpawnerGroups[I].ItemSpawners.Count; J++)
            {
                ItemSpawnerGroups[I].ItemSpawners[J].CleanupItems();
            }
        }
    }

    public void ToggleSpecialAction()
    {
        IsSpecialActionActive = !IsSpecialActionActive;
        VehicleManager.Instance.SetSpecialActionButtonSprite(IsSpecialActionActive ? "SpecialActionOn" : "SpecialActionOff");
    }
}
