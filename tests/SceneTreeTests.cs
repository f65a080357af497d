/*
 * Checks the JALDALIXUtil scene-tree helpers on hand-built hierarchies. It covers search by name,
 * regex and predicate below a root, finding the nearest matching parent, destroying children
 * except a kept list, reparenting, and setting layers recursively. Child builds each level by
 * setting transform.parent, so each tree's shape comes from those calls alone.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using GameUtils;
using UnityEngine;
using Xunit;

public class SceneTreeTests : EngineTest
{
    /// <summary>
    /// An empty component that tags one object for the typed searches.
    /// </summary>
    public class Marker : MonoBehaviour
    {
    }

    static GameObject Child(GameObject parent, string name)
    {
        var go = new GameObject(name);
        go.transform.parent = parent.transform;
        return go;
    }

    [Fact]
    public void FindsByNameRegexPredicateAndParent()
    {
        var root = new GameObject("Root");
        var panel = Child(root, "Panel");
        var label = Child(panel, "Label Value");
        var other = Child(root, "Label Other");
        label.AddComponent<Marker>();

        // Name search is case sensitive by default; passing false also matches "label value" in
        // lower case.
        Assert.Same(label, JALDALIXUtil.FindGameObject(root, "Label Value"));
        Assert.Null(JALDALIXUtil.FindGameObject(root, "label value"));
        Assert.Same(label, JALDALIXUtil.FindGameObject(root, "label value", false));
        Assert.Same(label.GetComponent<Marker>(), JALDALIXUtil.FindGameObject<Marker>(root, "Label Value"));
        // With true, matching the name "Panel" returns the Marker found on Panel's child.
        Assert.Same(label.GetComponent<Marker>(), JALDALIXUtil.FindGameObject<Marker>(root, "Panel", true));
        // The typed search returns null when the named object lacks the component.
        Assert.Null(JALDALIXUtil.FindGameObject<Marker>(root, "Label Other"));

        // Results come in depth-first order: "Label Value" under Panel comes before its sibling
        // "Label Other", and the list keeps that order.
        Assert.Same(label, JALDALIXUtil.FindGameObject(root, new Regex("^Label")));
        Assert.Equal(new[] { label, other }, JALDALIXUtil.FindGameObjectList(root, new Regex("^Label")));
        Assert.Single(JALDALIXUtil.FindGameObjectList<Marker>(root, new Regex("^Label")));
        // Only Panel has exactly one child, since root has two, so the predicate list holds Panel
        // alone.
        Assert.Equal(new[] { panel }, JALDALIXUtil.FindGameObjectList(root, go => go.transform.childCount == 1));
        Assert.Same(root, JALDALIXUtil.FindParent(label, go => go.name == "Root"));
        Assert.Null(JALDALIXUtil.FindParent(label, go => go.name == "Nowhere"));
    }

    [Fact]
    public void DetachChildrenAndDestroyKeepsTheIgnoredOnes()
    {
        var root = new GameObject("Root");
        var kept = Child(root, "Kept");
        var gone = Child(root, "Gone");
        var grandChild = Child(gone, "GrandChild");

        // Destroyed objects compare equal to null through Unity's overloaded ==, so the checks use
        // == instead of Assert.Null. The grandchild goes with its parent, and root and the kept
        // child remain.
        JALDALIXUtil.DetachChildrenAndDestroy(root, new List<GameObject> { kept });

        Assert.True(gone == null && grandChild == null);
        Assert.True(root != null);
        Assert.Equal(1, root.transform.childCount);
        Assert.Same(kept.transform, root.transform.GetChild(0));
    }

    [Fact]
    public void SetParentTransformKeepsLocalPlacementAndLayersSpreadToInactiveChildren()
    {
        var parent = new GameObject("Parent");
        parent.transform.localPosition = new Vector3(10, 0, 0);
        parent.transform.localScale = new Vector3(2, 2, 2);
        var child = new GameObject("Child");
        child.transform.localPosition = new Vector3(1, 2, 3);

        // The child keeps its local position of 1, 2, 3 under the moved and scaled parent, not its
        // world placement.
        JALDALIXUtil.SetParentTransform(parent.transform, child.transform);

        Assert.Same(parent.transform, child.transform.parent);
        Assert.Equal(new[] { 1f, 2f, 3f }, new[] { child.transform.localPosition.x, child.transform.localPosition.y, child.transform.localPosition.z });

        // The child is made inactive first to show that SetLayerRecursive also reaches inactive
        // objects.
        child.SetActive(false);
        JALDALIXUtil.SetLayerRecursive(parent, 5);
        Assert.Equal(5, child.layer);
        Assert.Equal(5, parent.layer);
    }
}
