// Stand-in for NGUI, a paid UI asset that no registry serves: the widget members that the game's
// scripts use, holding their values, with no drawing.
using UnityEngine;

public class UIRect : MonoBehaviour
{
    [System.Serializable]
    public class AnchorPoint
    {
        public Transform target;
        public float relative;
        public float absolute;

        public AnchorPoint(float Relative)
        {
            relative = Relative;
        }

        public void Set(float Relative, float Absolute)
        {
            relative = Relative;
            absolute = Absolute;
        }
    }

    public AnchorPoint rightAnchor = new AnchorPoint(1f);
}

public class UIWidget : UIRect
{
    public Color color = Color.white;
    public int width = 100;

    public void ResetAndUpdateAnchors()
    {
        // The right edge is measured on the anchor target, or on the parent widget when none is set.
        Transform Target = rightAnchor.target != null ? rightAnchor.target : transform.parent;
        UIWidget TargetWidget = Target != null ? Target.GetComponent<UIWidget>() : null;

        if (TargetWidget != null)
        {
            width = Mathf.RoundToInt(TargetWidget.width * rightAnchor.relative + rightAnchor.absolute);
        }
    }
}

public class UILabel : UIWidget
{
    public string text = string.Empty;
}

public class UISprite : UIWidget
{
    public string spriteName;
}

public class UITexture : UIWidget
{
    public Texture mainTexture;
}
