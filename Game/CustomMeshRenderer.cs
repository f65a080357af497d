using UnityEngine;

/// <summary>
/// Only adds two public fields to the skinned renderer; the empty Start and Update add no
/// behaviour.
/// </summary>
public class CustomMeshRenderer : SkinnedMeshRenderer
{
    public string m_layer;
    public int m_sortingLayer;

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
