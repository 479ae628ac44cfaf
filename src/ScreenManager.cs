using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Screens open over one another; the last one opened is on top, and the game is in play while
/// the in-game screen is.
/// </summary>
public class ScreenManager : MonoBehaviour
{
    public static ScreenManager Instance;

    public enum ScreenType
    {
        MainMenu,
        Ingame
    }

    // Indexed by ScreenType.
    public List<GameObject> Screens = new List<GameObject>();

    private List<ScreenType> OpenScreens = new List<ScreenType>();

    private void Awake()
    {
        Instance = Instance == null ? this : Instance;
        OpenScreen(ScreenType.MainMenu);
    }

    public void OpenScreen(ScreenType Type, bool CloseOthers = false)
    {
        if (CloseOthers)
        {
            while (OpenScreens.Count > 0)
            {
                CloseScreen(OpenScreens[0]);
            }
        }

        OpenScreens.Remove(Type);
        OpenScreens.Add(Type);
        Screens[(int)Type].SetActive(true);
    }

    public void CloseScreen(ScreenType Type)
    {
        OpenScreens.Remove(Type);
        Screens[(int)Type].SetActive(false);
    }

    public bool IsScreenTopmost(ScreenType Type)
    {
        return OpenScreens.Count > 0 && OpenScreens[OpenScreens.Count - 1] == Type;
    }

    public bool IsIngame()
    {
        return IsScreenTopmost(ScreenType.Ingame);
    }
}
