/*
 * Keeps graph data in a static registry: DebugGraphsCore holds a process-wide list of DebugGraph
 * objects, each an ordered list of 2D points with a color and a label. Producers add graphs and
 * append points, and readers fetch both by index. Move forwards a per-step shift to any
 * MovementEvent subscribers. DebugGraphItem turns a named, parameterless float method on a chosen
 * object into a scaled and offset sample source.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DebugGraphs {

    public class DebugGraphsCore {

        public delegate void Movement(Vector2 speed);
        public static event Movement MovementEvent;

        private static List<DebugGraph> graphsList = new List<DebugGraph>();

        public static void AddNewGraph(DebugGraph dg) {
            graphsList.Add(dg);
        }

        public static DebugGraph GetGraph(int i) {
            // The index must be below Count(), or List throws ArgumentOutOfRangeException.
            return graphsList[i];
        }
        public static void ClearGraphicsList() {
            graphsList.Clear();
        }
        public static int Count() {
            return graphsList.Count;
        }

        public static void Move(Vector2 speed) {
            if (MovementEvent != null) MovementEvent.Invoke(speed);
        }

    }

    [System.Serializable]
    public class DebugGraph {

        public Color color;
        public string signature;
        private List<Vector2> values = new List<Vector2>();

        public DebugGraph() {
            color = Color.green;
            signature = "Green Line";
        }
        public DebugGraph(Color color, string signature) {
            this.color = color;
            this.signature = signature;
        }

        public void AddValue(Vector2 v) {
            values.Add(v);
        }
        public Vector2 GetValue(int i) {
            return values[i];
        }
        public int GetValuesCount() {
            return values.Count;
        }

    }

    [System.Serializable]
    public class DebugGraphItem {

        public DebugGraph debugGraph;
		public GameObject go;
        public string componentMethodName = "Null";
        public string componentName = "Null";
        public string methodName;
        public Object component;

        public float offsetY;
        public float multiplierY = 1;

        public DebugGraphItem() {
            debugGraph = new DebugGraph();
        }

        private event System.Func<float> GetFloatValueEvent;
        public void ResetGetFloatValueEvent() {
            GetFloatValueEvent = null;
        }
        public void ReinitializationGetFloatValueEvent() {
            ResetGetFloatValueEvent();
            // If go or component is unset, the getter stays unbound and GetFloatValue returns 0.
            if (go == null || component == null) return;
            // Binds an instance method by name; it must take no parameters and return float, or
            // CreateDelegate throws.
            GetFloatValueEvent += (System.Func<float>)System.Delegate.CreateDelegate(typeof(System.Func<float>), component, methodName);
        }
        public float GetFloatValue() {
            if (GetFloatValueEvent == null) return 0;
            // For example, raw 0.5 with multiplierY 100 and offsetY 10 gives 60. With no bound
            // getter the result is 0 and offsetY is not added.
            return GetFloatValueEvent() * multiplierY + offsetY;
        }

    }
}
