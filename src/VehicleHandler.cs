using UnityEngine;

/// <summary>
/// A player truck: its speed, lights, trailer hitch, tire effects and audio.
/// </summary>
public class VehicleHandler : MonoBehaviour
{
    public GameObject TrailerContainer;
    public ConfigurableJoint SelfJoint;
    // Top speed in mph, the speedometer bar's full scale.
    public float MaxSpeed = 70f;

    public bool AreBrakeLightsOn { get; set; }
    public bool AreAngryLightsOn { get; set; }

    private float UnbreakableUntil;

    public VehicleTireEffects SelfVehicleTireEffects
    {
        get
        {
            return GetComponent<VehicleTireEffects>();
        }
    }

    public VehicleAudio SelfVehicleAudio
    {
        get
        {
            return GetComponent<VehicleAudio>();
        }
    }

    public float GetSpeed()
    {
        return GetComponent<Rigidbody>().velocity.magnitude;
    }

    public float GetMaxSpeed()
    {
        return MaxSpeed;
    }

    public void MarkUnbreakableTrailer(float Seconds)
    {
        UnbreakableUntil = Time.time + Seconds;
    }

    /// <summary>
    /// The trailer comes off: the joint goes and the trailer counts as broken off. Right after
    /// hitching, only a detach that the game asks for (zero force) goes through.
    /// </summary>
    public void OnJointBreak(float BreakForce)
    {
        if (BreakForce > 0f && Time.time < UnbreakableUntil)
        {
            return;
        }

        if (SelfJoint != null)
        {
            Destroy(SelfJoint);
        }

        SelfJoint = null;
        TrailerContainer.GetComponent<TrailerController>().IsTrailerBroken = true;
        VehicleManager.Instance.updateTrailerButtons();
    }

    public void RepairVehicle()
    {
        // Back on its wheels, facing the same way, at rest.
        transform.rotation = Quaternion.Euler(0f, transform.eulerAngles.y, 0f);
        Rigidbody Body = GetComponent<Rigidbody>();
        Body.velocity = Vector3.zero;
        Body.angularVelocity = Vector3.zero;
    }
}
