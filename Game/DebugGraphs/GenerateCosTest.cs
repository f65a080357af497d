/*
 * Exposes cos of fixed time × 100 through GetCosValue, refreshed each physics step and set to 100
 * in Start, as a parameterless float source that can be bound by name.
 */
using UnityEngine;

namespace DebugGraphs {

    public class GenerateCosTest : MonoBehaviour {

        private float cosValue;

        public float GetCosValue() {
            return cosValue;
        }

        private void Start() {
            cosValue = CosValue(0);
        }

        private void FixedUpdate() {
            cosValue = CosValue(Time.fixedTime);
        }

        private float CosValue(float x) {
            return Mathf.Cos(x) * 100;
        }

    }

}
