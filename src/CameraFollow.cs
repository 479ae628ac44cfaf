using UnityEngine;

/// <summary>
/// Marks a truck's third-person camera point ("3rdPerson"); the chase camera reads its transform.
/// </summary>
public class CameraFollow : MonoBehaviour
{
}
