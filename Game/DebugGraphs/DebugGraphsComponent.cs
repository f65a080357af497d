/*
 * Each physics step, this samples a float from every configured item and appends it to that item's
 * graph as the point (fixedTime × multiplierX, value). OnEnable builds each item's getter delegate
 * and OnDisable clears it. Start registers every graph in the shared static list in
 * DebugGraphsCore.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DebugGraphs {
    public class DebugGraphsComponent : MonoBehaviour {

        public float multiplierX = 1f;
        public List<DebugGraphItem> graphsList = new List<DebugGraphItem>() { new DebugGraphItem() };

        private void OnEnable() {
            for (int i = 0; i < graphsList.Count; i++) {
                graphsList[i].ReinitializationGetFloatValueEvent();
            }
            // Makes the component read-only in the inspector while it is enabled; OnDisable sets
            // it back to editable.
            hideFlags = HideFlags.NotEditable;
        }
        private void OnDisable() {
            for (int i = 0; i < graphsList.Count; i++) {
                graphsList[i].ResetGetFloatValueEvent();
            }
            hideFlags = HideFlags.None;
        }

        private void Start() {
			for (int i = 0; i < graphsList.Count; i++) {
                DebugGraphsCore.AddNewGraph(graphsList[i].debugGraph);
            }
        }
        private void FixedUpdate() {
            for (int i = 0; i < graphsList.Count; i++) {
                graphsList[i].debugGraph.AddValue(new Vector2(Time.fixedTime * multiplierX, graphsList[i].GetFloatValue()));
            }
            // Sends the x distance that one sample advances to MovementEvent listeners, e.g. 0.02
            // s × 1 = 0.02.
            DebugGraphsCore.Move(new Vector2(Time.fixedDeltaTime * multiplierX, 0));
        }

    }

}
