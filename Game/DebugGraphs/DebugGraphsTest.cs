/*
 * Registers three graphs in Start, and each physics step appends the sin, cos and square of fixed
 * time, each scaled by 100, at x = fixedTime × 100. It then calls Move with the matching x step.
 */
using UnityEngine;

namespace DebugGraphs {

    public class DebugGraphsTest : MonoBehaviour {

        private DebugGraph dGraph_1, dGraph_2, dGraph_3;

        private void Start() {
            dGraph_1 = new DebugGraph(Color.blue, "Sin");
            dGraph_2 = new DebugGraph(Color.green, "Cos");
            dGraph_3 = new DebugGraph(Color.cyan, "Pow 2");
            DebugGraphsCore.AddNewGraph(dGraph_1);
            DebugGraphsCore.AddNewGraph(dGraph_2);
            DebugGraphsCore.AddNewGraph(dGraph_3);
        }

        private void FixedUpdate() {
            // At fixedTime 1.5, the sin point is (150, ≈99.7).
            dGraph_1.AddValue(new Vector2(Time.fixedTime * 100, Mathf.Sin(Time.fixedTime) * 100));
            dGraph_2.AddValue(new Vector2(Time.fixedTime * 100, Mathf.Cos(Time.fixedTime) * 100));
            dGraph_3.AddValue(new Vector2(Time.fixedTime * 100, Mathf.Pow(Time.fixedTime, 2) * 100));
            DebugGraphsCore.Move(new Vector2(Time.fixedDeltaTime * 100, 0));
        }

    }

}
