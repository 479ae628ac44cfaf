using UnityEngine;

/// <summary>
/// What a menu button does: touching it (NGUI sends OnClick) and selecting it with a controller
/// send the same message to the target.
/// </summary>
public class ButtonEvent : MonoBehaviour
{
    public GameObject Target;
    public string FunctionName;

    private void OnClick()
    {
        Target.SendMessage(FunctionName);
    }

    public void OnControllerSelect()
    {
        OnClick();
    }
}
