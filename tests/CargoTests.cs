/*
 * Checks that a cargo fire goes out under repeated hose hits and that ResetFire brings it back at
 * full size.
 */
using UnityEngine;
using Xunit;

public class CargoTests
{
    [Fact]
    public void ACargoFireResetWithResetFireGoesOutAfterEnoughWaterHits()
    {
        TestGame.Start();
        CargoHandler Fire = TestGame.Missions.FireGroups[0].Cargo[0];
        ParticleSystem Hose = GameManager.Instance.Player.HoseParticles;
        Fire.ResetFire();

        // Each hit takes deltaTime / 3: at 60 fps a fire of difficulty 1 takes 180 hits.
        for (int I = 0; I < 170; I++)
        {
            Hose.SimulateCollision(Fire.gameObject, Fire.transform.position, Vector3.forward * 10f);
        }
        // 170 hits leave it burning and small but visible; 20 more pass the 180 needed, so it is
        // out and its visual scale is zero.
        Assert.False(Fire.IsFireExtinguished);
        Assert.InRange(Fire.FireVisual.localScale.x, 0.01f, 0.1f);

        for (int I = 0; I < 20; I++)
        {
            Hose.SimulateCollision(Fire.gameObject, Fire.transform.position, Vector3.forward * 10f);
        }
        Assert.True(Fire.IsFireExtinguished);
        Assert.Equal(Vector3.zero, Fire.FireVisual.localScale);

        Fire.ResetFire();
        Assert.False(Fire.IsFireExtinguished);
        Assert.Equal(Vector3.one, Fire.FireVisual.localScale);
    }
}
