using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the transforms that the traffic lanes watch: the player's truck, its trailer and the
/// placeholder trailers.
/// </summary>
public class TrafficLaneManager : MonoBehaviour
{
    public static TrafficLaneManager Instance;

    public List<Transform> MonitoredTransforms = new List<Transform>();

    private void Awake()
    {
        Instance = Instance == null ? this : Instance;
    }

    public void AddMonitoredTransform(Transform Monitored)
    {
        if (!MonitoredTransforms.Contains(Monitored))
        {
            MonitoredTransforms.Add(Monitored);
        }
    }

    public void RemoveMonitoredTransform(Transform Monitored)
    {
        MonitoredTransforms.Remove(Monitored);
    }
}
