/*
 * Exposes sin of fixed time × 100 through GetSinValue, refreshed each physics step and set to 0 in
 * Start, as a parameterless float source that can be bound by name.
 */
using UnityEngine;

namespace DebugGraphs {
    
    public class GenerateSinTest : MonoBehaviour {

        private float sinValue;

        public float GetSinValue() {
            return sinValue;
        }

        private void Start() {
            sinValue = SinValue(0);
        }

        private void FixedUpdate() {
            sinValue = SinValue(Time.fixedTime);
        }

        private float SinValue(float x) {
            return Mathf.Sin(x) * 100;
        }

    }
    
}
