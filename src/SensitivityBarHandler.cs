using UnityEngine;

/// <summary>
/// The turn-sensitivity option's bar.
/// </summary>
public class SensitivityBarHandler : MonoBehaviour
{
    public static SensitivityBarHandler Instance;

    public UIWidget ProgressBar;
    public float Sensitivity = 0.5f;
    // Share of the bar that a second of full input moves.
    public float ChangeSpeed = 0.5f;

    private void Awake()
    {
        Instance = Instance == null ? this : Instance;
    }

    public void ForceChangeProgressBar(float Amount)
    {
        Sensitivity = Mathf.Clamp01(Sensitivity + Amount * ChangeSpeed * Time.unscaledDeltaTime);
        ProgressBar.rightAnchor.Set(Sensitivity, 0);
        ProgressBar.ResetAndUpdateAnchors();
    }
}
