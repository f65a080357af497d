/*
 * Plays a one-shot beam effect. StartBeam copies the beam material onto every child mesh renderer
 * and starts three tweens: a tile-X expand, a delayed tile-X shrink and a delayed Y scale. When
 * the shrink tween completes, the particle system plays. On each ChildUpdate the colors are pushed
 * once and the overlay texture offset wanders by Perlin noise. Once the played particles are no
 * longer alive, m_onFinished runs and the object is destroyed.
 */
using UnityEngine;
using System.Collections.Generic;

public class BeamController : ProgressGameBase {
	public ParticleSystem m_particelSystem;

	public AnimationCurve m_scaleCurveY;
	public AnimationCurve m_uvTileXExpand;
	public AnimationCurve m_uvTileXShrink;

	public Material m_beamMaterial;

	public float m_expandXFrom;
	public float m_expandXTo = 8f;
	public float m_expandXDuration = 0.5f;

	public float m_shrinkXFrom = 8f;
	public float m_shrinkXTo = 0f;
	public float m_shrinkXDelay = 0.8f;
	public float m_shrinkXDuration = 0.5f;

	public float m_scaleYFrom = 1f;
	public float m_scaleYTo = 0.1f;
	public float m_scaleYDelay = 0.5f;
	public float m_scaleYDuration = 0.5f;

	public float m_noiseSpeedX = 5f;
	public float m_noiseSpeedY = 0.5f;
	public float m_noiseAmplitude = 10f;
	public TextureOffset m_applyNoiseToOffset = TextureOffset.offsetY;

	public Color m_beamColor;
	public Color m_overlayColor;

	/// <summary>
	/// Multiplies every tween duration and delay in StartBeam and both noise speeds; for example, 2
	/// turns the 0.5 s expand into 1 s.
	/// </summary>
	public float m_timeScale = 1f;
	/// <summary>
	/// Starts true so the first ChildUpdate pushes both colors; setting it true again re-applies
	/// them once.
	/// </summary>
	public bool m_colorChange = true;

	public Texture m_beamBaseTexture;
	public Texture m_overlayTexture;

	public List<EventDelegate> m_onFinished = new List<EventDelegate>();
	public List<EventDelegate> m_onReadyToRemoveItem = new List<EventDelegate>();

	private Vector2 m_overlayOffset = new Vector2(0, 0);
	/// <summary>
	/// Set only when the shrink tween finishes, so the liveness check cannot end the beam before
	/// its particles have been played.
	/// </summary>
	private bool m_emitterStarted = false;

	public enum TextureOffset {
		offsetX,
		offsetY
	}

	[ContextMenu("StartBeam")]
	public void StartBeam(){
		// The material is copied before the textures are assigned, so the source material asset
		// is left as it is; every child renderer then gets the copy.
		m_beamMaterial = Object.Instantiate(m_beamMaterial);
		if (m_beamBaseTexture != null) {
			m_beamMaterial.mainTexture = m_beamBaseTexture;
		}
		if (m_overlayTexture != null) {
			m_beamMaterial.SetTexture("_SecondaryTex", m_overlayTexture);
		}

		MeshRenderer[] mrs = this.gameObject.GetComponentsInChildren<MeshRenderer>();
		foreach (MeshRenderer mr in mrs) {
			mr.material = m_beamMaterial;
		}

		// Expand tween on the copied material; when it completes, the m_onReadyToRemoveItem
		// listeners run.
		new Transform[] { this.transform }.Begin<TweenTextureAnim>(m_expandXDuration * m_timeScale, (tta, indexer) => {
			tta.m_animType = TweenTextureAnim.TexComponent.TileX;
			tta.mainMaterial = m_beamMaterial;
			tta.m_from = m_expandXFrom;
			tta.m_to = m_expandXTo;
			tta.animationCurve = m_uvTileXExpand;
		}, () => {
			m_onReadyToRemoveItem.ForEach(e => {e.Execute();});
		});

		// With the defaults, the shrink waits 0.8 s, which is past the 0.5 s expand, so both TileX
		// tweens do not drive the material at once.
		new Transform[] { this.transform }.Begin<TweenTextureAnim>(m_shrinkXDuration * m_timeScale, (tta, indexer) => {
			tta.m_animType = TweenTextureAnim.TexComponent.TileX;
			tta.mainMaterial = m_beamMaterial;
			tta.delay = m_shrinkXDelay * m_timeScale;
			tta.m_from = m_shrinkXFrom;
			tta.m_to = m_shrinkXTo;
			tta.animationCurve = m_uvTileXShrink;
		}, () => {
			m_particelSystem.Play();
			m_emitterStarted = true;
		});

		// Only Y is tweened, from 1 to 0.1 by default after a 0.5 s delay; X and Z are held at 1.
		new Transform[] { this.transform }.Begin<TweenScale>(m_scaleYDuration * m_timeScale, (ts, indexer) => {
			ts.from = new Vector3(1, m_scaleYFrom, 1);
			ts.to = new Vector3(1, m_scaleYTo, 1);
			ts.delay = m_scaleYDelay * m_timeScale;
			ts.animationCurve = m_scaleCurveY;
		}, null);

	}

	public override void ChildUpdate(){
		if (m_colorChange) {
			m_colorChange = false;
			m_beamMaterial.SetColor("_Color", m_beamColor);
			m_beamMaterial.SetColor("_OverlayColor", m_overlayColor);
		}

		if (m_overlayTexture != null) {
			float t = Time.realtimeSinceStartup;
			// The sample point travels around a loop of radius m_noiseAmplitude, and Perlin output
			// stays near 0 to 1. Real time since startup keeps the motion independent of
			// Time.timeScale.
			float noise = Mathf.PerlinNoise(m_noiseAmplitude * Mathf.Cos(t * m_noiseSpeedX * m_timeScale), m_noiseAmplitude * Mathf.Sin(t * m_noiseSpeedY * m_timeScale));
			if(m_applyNoiseToOffset == TextureOffset.offsetY){
				m_overlayOffset.y = noise;
			} else {
				m_overlayOffset.x = noise;
			}
			// Only the chosen axis is rewritten; the other keeps its last value, 0 unless the axis
			// setting was switched.
			m_beamMaterial.SetTextureOffset("_SecondaryTex", m_overlayOffset);
		}

		if (m_emitterStarted && !m_particelSystem.IsAlive()) {
			m_onFinished.ForEach(e=> {e.Execute();});
			// The object is deactivated first, so it stops rendering before the immediate destroy.
			this.gameObject.SetActive(false);
			DestroyImmediate(this.gameObject);
		}
	}
}
