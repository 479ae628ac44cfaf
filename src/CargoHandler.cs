using UnityEngine;

public class CargoHandler : MonoBehaviour {
        
        private float FireHealth = 1f;
        public float Difficulty = 1f;
        public bool IsFireExtinguished { get; set; }

        void Awake()
        {
        }

        public void ResetFire(){
            FireHealth = Difficulty;
            IsFireExtinguished = false;
        }

        void OnParticleCollision(GameObject HitObj)
        {
            // Each collision removes deltaTime/3. At Difficulty 1 and 60 fps, that is about 180
            // collision callbacks.
            FireHealth -= Time.deltaTime / 3;
            UpdateFireVisuals();
            if (FireHealth <= 0)
            {
                ExtinguishFire();
            }
        }

        private void UpdateFireVisuals()
        {
        
        }

        private void ExtinguishFire()
        {
            IsFireExtinguished = true;
        }
    }
