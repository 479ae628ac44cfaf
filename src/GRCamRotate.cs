/*
 * Spins the object 0.3 degrees per frame around its local up axis.
 */
using UnityEngine;

public class GRCamRotate : MonoBehaviour
{
    private void Update()
    {
        transform.Rotate(Vector3.up * 0.3f);
    }
}
