using UnityEngine;

/// <summary>
/// A truck's siren lights: this object is shown while a siren sounds.
/// </summary>
public class SirenHandler : MonoBehaviour
{
    public void SetSirenState(bool Active)
    {
        gameObject.SetActive(Active);
    }
}
