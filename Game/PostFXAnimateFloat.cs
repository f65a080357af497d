/*
 * Tweens a float shader property on a named post-effect pass's material, blending from m_from to
 * m_to by the tweener's factor.
 */
using UnityEngine;

public class PostFXAnimateFloat : PGUITweener
{
	public PostEffectsController m_postEffectController;

	public string m_postFXName;

	public string m_uniformName;

	public float m_from = 1f;

	public float m_to = 1f;

	private Material m_material;

	private float m_value;

	private PostFX m_postFX;

	public float value
	{
		get
		{
			return m_value;
		}
		set
		{
			m_value = value;
		}
	}

	protected override void Start()
	{
		// The pass must already be in the controller's list when Start runs, or the lookup throws.
		m_postFX = m_postEffectController.m_postFxList[m_postFXName];
		m_material = m_postFX.m_material;
		base.Start();
	}

	private void SetValue(float value)
	{
		m_material.SetFloat(m_uniformName, value);
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		// This is a linear blend: from 0 to 2 at factor 0.25 gives 0.5.
		m_value = m_from * (1f - factor) + m_to * factor;
		SetValue(m_value);
	}
}
