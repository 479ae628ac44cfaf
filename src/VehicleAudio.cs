using UnityEngine;

/// <summary>
/// A truck's siren sources; a truck with no stinger has no siren.
/// </summary>
public class VehicleAudio : MonoBehaviour
{
    public AudioSource StingerSiren;
    public AudioSource WailSiren;
    public AudioSource YelpSiren;
}
