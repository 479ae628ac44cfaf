/*
 * Runs one cargo fire job. It tracks a set of CargoHandler fires, spawns a placeholder trailer
 * prefab under this object, shows only the entry for the active vehicle, and fills that entry with
 * items from one randomly chosen spawner group. SpawnFires sets placeholderTrailersPrefabObj,
 * which SpawnTrailerItems and DespawnPlaceholder then rely on. CleanupTrailerItems and
 * DespawnFires instead return early while it is null. Every lookup into placeholderTrailers is
 * indexed by VehicleManager.Instance.ActiveVehicleId, so the prefab needs an entry for each
 * vehicle id.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Inspector-editable record of one placeholder object, its link transform and its item spawner
/// groups.
/// </summary>
[System.Serializable]
public class placeholderTruck
{
    public GameObject placeHolderObject;
    public Transform link;
    public List<ItemSpawnerGroups> ItemSpawnerGroups = new List<ItemSpawnerGroups>();
}

public class CargoGroupHandler : MonoBehaviour {
    public GameObject targetLocation;
    public GameObject placeholderTrailersPrefab;
    public GameObject placeholderTrailersPrefabObj;
    public int ItemSpawnerGroupId;
    public int ItemSpawnerItemId;
    public Transform activeLink;
    public GameObject destinationBeacon;

        /// <summary>
        /// The fires of this job. IsAllFiresExtinguished and GetMedianPosition read this list, and
        /// SpawnFires resets each fire in it.
        /// </summary>
        public List<CargoHandler> Cargo = new List<CargoHandler>();

        public Vector3 MedianPosition { get; set; }
        public int wantedItem;
        public int startItem;
        public GameObject activeBeacon;

        void Awake() {
            // A position already set before Awake is kept; only the zero vector is replaced by the
            // average of the cargo positions.
            if(MedianPosition == default(Vector3)){
                MedianPosition = GetMedianPosition();
            }
        }
    

	    void Update () {
	
	    }

        public bool IsAllFiresExtinguished(){
            // Extinguished fires are counted against the list size, so an empty Cargo list reports
            // true.
            int NumExtinguished = 0;
            foreach(CargoHandler c in Cargo){
                if(c.IsFireExtinguished){
                    NumExtinguished++;
                }
            }
            return (NumExtinguished >= Cargo.Count);
        }

        public void SpawnFires(){
            // The prefab is parented to this object and moved to its local origin. Its transform
            // is then registered with TrafficLaneManager, and DespawnFires and DespawnPlaceholder
            // remove that registration.
            placeholderTrailersPrefabObj = Instantiate(placeholderTrailersPrefab, Vector3.zero, new Quaternion(0, 0, 0, 0), transform);
            placeholderTrailersPrefabObj.transform.localPosition = Vector3.zero;
            TrafficLaneManager.Instance.AddMonitoredTransform(placeholderTrailersPrefabObj.transform);
            foreach(CargoHandler c in Cargo){
                c.ResetFire();
            }
            placeholderPrefabs PlaceholderTrailer = placeholderTrailersPrefabObj.GetComponent<placeholderPrefabs>();
            // Every placeholder entry is hidden first, then only the entry for the active vehicle
            // is shown and its link is kept in activeLink.
            for (int j = 0; j < PlaceholderTrailer.placeholderTrailers.Length; j++)
            {
                PlaceholderTrailer.placeholderTrailers[j].placeHolderObject.SetActive(false);
            }
            PlaceholderTrailer.placeholderTrailers[VehicleManager.Instance.ActiveVehicleId].placeHolderObject.SetActive(true);
            activeLink = PlaceholderTrailer.placeholderTrailers[VehicleManager.Instance.ActiveVehicleId].link;
            SpawnTrailerItems();
        }

        public void CleanupTrailerItems()
        {
            if(placeholderTrailersPrefabObj == null) { return; }
            placeholderPrefabs PlaceholderTrailer = placeholderTrailersPrefabObj.GetComponent<placeholderPrefabs>();
            // Clears items from every spawner in every group of the active vehicle's entry, not
            // only from the group last chosen.
            for(int i = 0; i < PlaceholderTrailer.placeholderTrailers[VehicleManager.Instance.ActiveVehicleId].ItemSpawnerGroups.Count; i++)
            {
                for(int j = 0; j < PlaceholderTrailer.placeholderTrailers[VehicleManager.Instance.ActiveVehicleId].ItemSpawnerGroups[i].ItemSpawners.Count; j++)
                {
                    PlaceholderTrailer.placeholderTrailers[VehicleManager.Instance.ActiveVehicleId].ItemSpawnerGroups[i].ItemSpawners[j].CleanupItems();
                }
            }
        }
        public void SpawnTrailerItems()
        {
            // startItem keeps the item index this spawn began with; wantedItem then advances by
            // one per spawner.
            startItem = wantedItem;
            placeholderPrefabs PlaceholderTrailer = placeholderTrailersPrefabObj.GetComponent<placeholderPrefabs>();
            CleanupTrailerItems();
            if(PlaceholderTrailer.placeholderTrailers[VehicleManager.Instance.ActiveVehicleId].ItemSpawnerGroups.Count == 0) {
                return;
            }else{
                // Random.Range with int bounds excludes the upper bound, so the id is always a
                // valid group index. An empty group list returns before this point, leaving the
                // old items cleared and ItemSpawnerGroupId unchanged.
                ItemSpawnerGroupId = Random.Range(0, PlaceholderTrailer.placeholderTrailers[VehicleManager.Instance.ActiveVehicleId].ItemSpawnerGroups.Count);
            }
            foreach (RandomItemSpawner i in PlaceholderTrailer.placeholderTrailers[VehicleManager.Instance.ActiveVehicleId].ItemSpawnerGroups[ItemSpawnerGroupId].ItemSpawners)
            {
                // wantedItem wraps to 0 when it is past this spawner's possible spawns. Example:
                // with wantedItem 2 and two spawners of 3 options each, the first spawns item 2.
                // Then 3 is out of range for the second, which spawns item 0, leaving wantedItem
                // at 1.
                if(wantedItem >= i.PossibleSpawns.Count)
                {
                    wantedItem = 0;
                }
                i.SpawnItems(Vector3.zero, Vector3.zero, wantedItem);
                wantedItem++;
            }
        }

        public void DespawnFires(){
            if(placeholderTrailersPrefabObj == null) { return; }
            // The trailer's transform is unregistered before the object is destroyed, so
            // TrafficLaneManager no longer holds it.
            TrafficLaneManager.Instance.RemoveMonitoredTransform(placeholderTrailersPrefabObj.transform);
            Destroy(placeholderTrailersPrefabObj);
        }

        public bool DespawnPlaceholder(){

            TrafficLaneManager.Instance.RemoveMonitoredTransform(placeholderTrailersPrefabObj.transform);

            placeholderPrefabs PlaceholderTrailer = placeholderTrailersPrefabObj.GetComponent<placeholderPrefabs>();
            // Returns false, leaving the placeholders shown, when the active entry's placeholder
            // is more than 7.5 units from the active vehicle's container.
            if(Vector3.Distance(PlaceholderTrailer.placeholderTrailers[VehicleManager.Instance.ActiveVehicleId].placeHolderObject.transform.position,VehicleManager.Instance.GetActiveVehicle().Container.transform.position) > 7.5f)
            {
                return false;
            }
            
            for (int j = 0; j < PlaceholderTrailer.placeholderTrailers.Length; j++)
            {
                PlaceholderTrailer.placeholderTrailers[j].placeHolderObject.SetActive(false);
            }
            // On success a beacon is created under targetLocation, scaled 25 times and kept in
            // activeBeacon.
            activeBeacon = Instantiate(destinationBeacon, targetLocation.transform);
            activeBeacon.transform.localPosition = Vector3.zero;
            activeBeacon.transform.rotation = new Quaternion(0, 0, 180f, 0);
            activeBeacon.transform.localScale = new Vector3(25f, 25f, 25f);
            return true;
        }

        private Vector3 GetMedianPosition(){
            // Sums the cargo world positions and divides by the count, so the result is the mean
            // position.
            Vector3 MedianVector = Vector3.zero;
            for(int i = 0; i < Cargo.Count; i++){
                MedianVector += Cargo[i].transform.position;
            }
            // An empty list leaves the zero vector, which Awake counts as unset.
            if(Cargo.Count > 0){
                MedianVector /= Cargo.Count;
            }
            return MedianVector;
        }
    }
