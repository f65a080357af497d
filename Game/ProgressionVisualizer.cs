/*
 * An empty component that is marked to run in edit mode as well.
 */
using UnityEngine;
using GameUtils;

[ExecuteInEditMode]
public class ProgressionVisualizer : ProgressGameBase
{
}
