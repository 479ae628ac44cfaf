/*
 * Reacts to water particles striking objects by choosing an effect from the struck object's layer.
 * Unity calls OnParticleCollision once per hit object, and each collision event then spawns one
 * splash, puddle or steam particle at its point, or pushes an AI vehicle away. A steam cooldown,
 * drained every frame in Update, limits how often steam appears.
 */
using System.Collections.Generic;
using UnityEngine;

public class WaterParticleCollisionHandler : MonoBehaviour
{
    public ParticleSystem MainParticleSystem;
    public ParticleSystem BuildingSplash;
    public ParticleSystem GroundPuddle;
    public ParticleSystem SteamParticles;
    /// <summary>
    /// Seconds until steam may emit again; it keeps falling below zero between hits, which still
    /// counts as ready.
    /// </summary>
    private float SteamCooldown = 0;

    private List<ParticleCollisionEvent> CollisionEvents = new List<ParticleCollisionEvent>();

    private void OnParticleCollision(GameObject HitObj)
    {
        // Layer code: 1 buildings, 2 road, 3 fire, 4 cargo or AI vehicles, 0 anything else, which
        // gets no effect.
        int iHit = (HitObj.layer == LayerMask.NameToLayer("Buildings") ? 1 :
            (HitObj.layer == LayerMask.NameToLayer("Road") ? 2 :
            (HitObj.layer == LayerMask.NameToLayer("Fire") ? 3 :
            (HitObj.layer == LayerMask.NameToLayer("CargoItems") || HitObj.layer == LayerMask.NameToLayer("AIVehicles") ? 4 : 0))));

        // The list is reused across calls, and only the first NumCollisionEvents entries belong to
        // this hit.
        int NumCollisionEvents = MainParticleSystem.GetCollisionEvents(HitObj, CollisionEvents);
        AICarHandler EnemyCarScript = null;
        float DistFromPlayer = Vector3.Distance(HitObj.transform.position, GameManager.Instance.Player.transform.position);

        if (iHit == 4)
        {
            EnemyCarScript = HitObj.GetComponentInParent<AICarHandler>();
        }

        for (int I = 0; I < NumCollisionEvents; I++)
        {
            var intersection = CollisionEvents[I].intersection;

            if (iHit == 4)
            {
                if (EnemyCarScript != null)
                {
                    // Force fades with the object's distance from the player: a speed of 5 at 125
                    // units gives 8000 lerped halfway, so 4000; at 250 units or more, Lerp clamps
                    // to 0.
                    float ForceAmount = Mathf.Lerp((CollisionEvents[I].velocity.magnitude * 1600), 0, DistFromPlayer / 250);

                    EnemyCarScript.DoVehicleImpact();
                    EnemyCarScript.SelfRigidbody.AddExplosionForce(ForceAmount, intersection, 10, 0.5f);
                }
            }
            else
            {
                ParticleSystem.EmitParams EmitParamSplash = new ParticleSystem.EmitParams();
                EmitParamSplash.position = intersection;

                switch (iHit)
                {
                    //buildings
                    case 1:
                        BuildingSplash.Emit(EmitParamSplash, 1);
                        break;
                    //road
                    case 2:
                        GroundPuddle.Emit(EmitParamSplash, 1);
                        break;
                    //fire
                    case 3:
                        // After one steam particle sets the cooldown, the remaining fire events in
                        // this call and in the next 0.1 seconds are skipped.
                        if (SteamCooldown <= 0)
                        {
                            SteamParticles.Emit(EmitParamSplash, 1);
                            SteamCooldown = 0.1f;
                        }
                        break;
                }
            }
        }
    }

    private void Update()
    {
        SteamCooldown -= Time.deltaTime;
    }
}
