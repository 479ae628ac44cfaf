using UnityEngine;

/// <summary>
/// A button of a menu that a controller can select: a sprite button or an ad image button.
/// </summary>
[System.Serializable]
public class ScreenButtons
{
    public UISprite ButtonSprite;
    public UITexture IASTexture;
    public Color DefaultColor;
    public bool IsTurnSensitivity;
    public ButtonEvent ButtonEvent;
    public IASHandler IASHandler;
}
