/*
 * Holds the player's running totals and last truck choice. Awake reads them from PlayerPrefs, with
 * 0 for any missing key, and SaveSingle writes them back and flushes. Load and save use the same
 * three key strings, which must stay in step.
 */
using UnityEngine;

/// <summary>
/// Keeps the player's saved data between runs.
/// </summary>
public class SaveDataManager : MonoBehaviour
{
    public static SaveDataManager Instance;

    public enum SaveDataTypes
    {
        SavedData_Analytics
    }

    [System.Serializable]
    public class AnalyticsData
    {
        public int TotalJobsCompleted;
        public int TotalJobsFailed;
        public int LastSelectedVehicleID;
        // Purchases come from the store, never from the save file, so this is not saved.
        public bool HasPurchasedAnything;
    }

    /// <summary>
    /// Filled inline, so it exists before Awake and for any caller that runs first.
    /// </summary>
    public AnalyticsData PlayerAnalytics = new AnalyticsData();

    private void Awake()
    {
        Instance = Instance == null ? this : Instance;

        // On a first run all three values are 0, and vehicle 0 is the first truck in
        // VehicleManager's list.
        PlayerAnalytics.TotalJobsCompleted = PlayerPrefs.GetInt("TotalJobsCompleted", 0);
        PlayerAnalytics.TotalJobsFailed = PlayerPrefs.GetInt("TotalJobsFailed", 0);
        PlayerAnalytics.LastSelectedVehicleID = PlayerPrefs.GetInt("LastSelectedVehicleID", 0);
    }

    public void SaveSingle(SaveDataTypes Type)
    {
        switch (Type)
        {
            case SaveDataTypes.SavedData_Analytics:
                PlayerPrefs.SetInt("TotalJobsCompleted", PlayerAnalytics.TotalJobsCompleted);
                PlayerPrefs.SetInt("TotalJobsFailed", PlayerAnalytics.TotalJobsFailed);
                PlayerPrefs.SetInt("LastSelectedVehicleID", PlayerAnalytics.LastSelectedVehicleID);
                break;
        }

        // Saves even when no case matched.
        PlayerPrefs.Save();
    }
}
