/*
 * Describes one post-processing pass that renders into a temporary render texture sized from the
 * screen, optionally running its material over inputs that may be other passes' outputs, looked up
 * by name in a shared dictionary. Init must run before Render so the shader slot ids exist. Render
 * allocates the target on first use, and FreePass returns it to the pool so the next Render
 * allocates again. Passes read as PostFX inputs must already have rendered this cycle, since only
 * their current m_rt is read.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class PostFX
{
	public const int kBufOptSize = 5;

	public const int MAX_INPUTS = 8;

	public string m_name;

	public FxType m_FxType;

	public Material m_material;

	public Camera m_camera;

	public bool m_active = true;

	public bool m_useMipMaps;

	public BufOpt m_bufOptiType;

	public DepthAttachment m_depthAttachment = DepthAttachment.None;

	public RenderTextureFormat m_rtFormat;

	public AntiAliasingLevel m_antiAliasingLevel;

	public RenderTextureReadWrite m_rtReadWriteFormat = RenderTextureReadWrite.Linear;

	public Input[] m_inputs = new Input[0];

	public float m_widthDivisor = 1f;

	public float m_heightDivisor = 1f;

	public float[] m_divisors = new float[10]
	{
		1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f
	};

	public RenderTexture m_rt;

	public CameraRTProvider m_cameraRtProvider;

	private int[] m_textureIds;

	[System.Serializable]
	public class Input
	{
		public InputType m_type;

		public string m_name;

		public Texture2D m_texture;
	}

	public enum AntiAliasingLevel
	{
		One = 1,
		Two = 2,
		Four = 4,
		Eight = 8
	}

	public enum BufOpt
	{
		DpiBelow350 = 0,
		DpiAbove350 = 1,
		MemLE256 = 2,
		MemG256 = 3,
		OnGreyList = 4
	}

	public enum DepthAttachment
	{
		None = 0,
		Depth16 = 16,
		DepthAndStencil = 24
	}

	public enum FxType
	{
		Filter = 0,
		Image = 1
	}

	public enum InputType
	{
		Base = 0,
		BasePostFX = 1,
		PostFX = 2,
		Texture = 3
	}

	public void Init()
	{
		// Input i of m_inputs binds to the _inputTexture slot with the same index.
		m_textureIds = new int[MAX_INPUTS]
		{
			Shader.PropertyToID("_inputTexture0"),
			Shader.PropertyToID("_inputTexture1"),
			Shader.PropertyToID("_inputTexture2"),
			Shader.PropertyToID("_inputTexture3"),
			Shader.PropertyToID("_inputTexture4"),
			Shader.PropertyToID("_inputTexture5"),
			Shader.PropertyToID("_inputTexture6"),
			Shader.PropertyToID("_inputTexture7")
		};
	}

	public Texture GetTexture()
	{
		return m_rt;
	}

	public void SetCameraRTProvider(CameraRTProvider provider)
	{
		m_cameraRtProvider = provider;
	}

	public RenderTexture Render(Dictionary<string, PostFX> postFxMasterList)
	{
		if (m_rt == null)
		{
			// The size is the screen size over the divisors, truncated; a 1920x1080 screen with
			// both divisors at 2 gives 960x540.
			m_rt = RenderTexture.GetTemporary((int)(Screen.width / m_widthDivisor), (int)(Screen.height / m_heightDivisor), 0, m_rtFormat, m_rtReadWriteFormat, (int)m_antiAliasingLevel);
			m_rt.useMipMap = m_useMipMaps;
			m_rt.autoGenerateMips = m_useMipMaps;
		}
		RenderTexture.active = m_rt;
		GL.Clear(true, true, Color.clear);
		if (m_material != null)
		{
			Texture texture = null;
			// Inputs past the eighth are ignored. Base and BasePostFX entries choose the blit
			// source instead of filling a slot, and a later one overrides an earlier one.
			for (int i = 0; i < m_inputs.Length && i < MAX_INPUTS; i++)
			{
				Input input = m_inputs[i];
				switch (input.m_type)
				{
				case InputType.PostFX:
				{
					// A name missing from the dictionary throws KeyNotFoundException.
					PostFX postFX = postFxMasterList[input.m_name];
					m_material.SetTexture(m_textureIds[i], postFX.m_rt);
					break;
				}
				case InputType.Texture:
					m_material.SetTexture(m_textureIds[i], input.m_texture);
					break;
				case InputType.BasePostFX:
				{
					texture = postFxMasterList[input.m_name].m_rt;
					break;
				}
				case InputType.Base:
					texture = input.m_texture;
					break;
				}
			}
			Graphics.Blit(texture, m_rt, m_material);
		}
		return m_rt;
	}

	public void FreePass()
	{
		if (m_rt != null)
		{
			m_rt.DiscardContents();
			RenderTexture.ReleaseTemporary(m_rt);
			// Clearing the field makes the next Render take a fresh temporary texture.
			m_rt = null;
		}
	}
}
