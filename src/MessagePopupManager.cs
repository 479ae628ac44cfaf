using UnityEngine;

/// <summary>
/// The message popup; menus wait while its container is shown.
/// </summary>
public class MessagePopupManager : MonoBehaviour
{
    public static MessagePopupManager Instance;

    public GameObject Container;

    private void Awake()
    {
        Instance = Instance == null ? this : Instance;
    }
}
