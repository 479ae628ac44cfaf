// Stand-in for the cross-promotion ad button (IASHandler), an ad service that is not rebuilt: it
// counts the controller selections that it is given and shows no ad.
using UnityEngine;

public class IASHandler : MonoBehaviour
{
    public int ControllerSelectCount;

    public void OnControllerSelect()
    {
        ControllerSelectCount++;
    }
}
