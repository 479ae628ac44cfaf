using UnityEngine;

/// <summary>
/// The player on foot, with the view camera that the walking view copies and the water hose.
/// </summary>
public class PlayerHandler : MonoBehaviour
{
    public Transform ViewCamera;
    public ParticleSystem HoseParticles;

    public bool IsHoseActive { get; set; }

    public Vector3 GetCameraPosition()
    {
        return ViewCamera.position;
    }

    public Quaternion GetCameraRotation()
    {
        return ViewCamera.rotation;
    }

    public void SetHoseActive(bool Active)
    {
        IsHoseActive = Active;

        if (Active)
        {
            HoseParticles.Play();
        }
        else
        {
            HoseParticles.Stop();
        }
    }

    private void OnDisable()
    {
        // Getting back into the truck turns the water off.
        SetHoseActive(false);
    }
}
