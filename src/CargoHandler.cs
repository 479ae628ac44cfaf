/*
 * Models one cargo fire as a health value. ResetFire refills health to Difficulty, and each
 * particle collision drains Time.deltaTime / 3; at zero or below the fire is marked extinguished.
 * Flame scale follows health divided by Difficulty, so 0.25 of 1 gives a quarter-size flame.
 */
using UnityEngine;

public class CargoHandler : MonoBehaviour {
        
        private float FireHealth = 1f;
        public float Difficulty = 1f;
        public Transform FireVisual;
        public bool IsFireExtinguished { get; set; }

        void Awake()
        {
        }

        public void ResetFire(){
            FireHealth = Difficulty;
            IsFireExtinguished = false;
            UpdateFireVisuals();
        }

        void OnParticleCollision(GameObject HitObj)
        {
            FireHealth -= Time.deltaTime / 3;
            UpdateFireVisuals();
            if (FireHealth <= 0)
            {
                ExtinguishFire();
            }
        }

        private void UpdateFireVisuals()
        {
            // The flames are as big as the fire's health, and gone at zero.
            FireVisual.localScale = Vector3.one * Mathf.Clamp01(FireHealth / Difficulty);
        }

        private void ExtinguishFire()
        {
            IsFireExtinguished = true;
        }
    }
