using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The in-game HUD's labels, by type.
/// </summary>
public class IngameLabelManager : MonoBehaviour
{
    public static IngameLabelManager Instance;

    public enum LabelType
    {
        Siren
    }

    // Indexed by LabelType.
    public List<UILabel> Labels = new List<UILabel>();

    private void Awake()
    {
        Instance = Instance == null ? this : Instance;
    }

    public void UpdateLabel(LabelType Type, string Text)
    {
        Labels[(int)Type].text = Text;
    }
}
