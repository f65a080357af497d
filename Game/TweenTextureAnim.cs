/*
 * Tweens one component of the main texture's tiling or offset on a set of materials. OnUpdate
 * lerps m_from to m_to by the tween factor and stores the result in m_value. It then writes that
 * value to the chosen component of every material and leaves the other component as it is. m_from
 * and m_to both default to 1, so an unset tween holds the component at 1.
 */
using System;
using UnityEngine;

[AddComponentMenu("NGUI/Tween/Tween Tex Anim")]
public class TweenTextureAnim : UITweener
{
    [Serializable]
    public enum TexComponent
    {
        TileX,
        TileY,
        OffsetX,
        OffsetY
    }

    public TweenTextureAnim.TexComponent m_animType;
    public Material[] m_material;

    private float m_value;

    public float m_from = 1f;
    public float m_to = 1f;

    /// <summary>
    /// The setter makes a one-slot array when there is none. Otherwise it overwrites only the first
    /// slot and keeps the rest.
    /// </summary>
    public Material mainMaterial
    {
        get
        {
            // Returns the first material, or null when there is none.
            return (m_material != null && m_material.Length > 0) ? m_material[0] : null;
        }
        set
        {
            if (m_material == null || m_material.Length == 0) m_material = new Material[1];
            m_material[0] = value;
        }
    }

    /// <summary>
    /// Only stores the number: setting it touches no material, and the next OnUpdate overwrites it.
    /// </summary>
    public float value
    {
        get
        {
            return this.m_value;
        }
        set
        {
            m_value = value;
        }
    }

    /// <summary>
    /// m_material must not be null when this runs. Example: OffsetX with m_from 0 and m_to 1 at
    /// factor 0.25 sets mainTextureOffset.x to 0.25 and keeps y.
    /// </summary>
    private void SetValue(float value)
    {
        foreach (Material mat in m_material)
        {
            switch (m_animType)
            {
                case TexComponent.TileX:
                    {
                        Vector2 vec1 = mat.mainTextureScale;
                        vec1.x = value;
                        mat.mainTextureScale = vec1;
                        break;
                    }
                case TexComponent.TileY:
                    {
                        Vector2 vec2 = mat.mainTextureScale;
                        vec2.y = value;
                        mat.mainTextureScale = vec2;
                        break;
                    }
                case TexComponent.OffsetX:
                    {
                        Vector2 vec3 = mat.mainTextureOffset;
                        vec3.x = value;
                        mat.mainTextureOffset = vec3;
                        break;
                    }
                case TexComponent.OffsetY:
                    {
                        Vector2 vec4 = mat.mainTextureOffset;
                        vec4.y = value;
                        mat.mainTextureOffset = vec4;
                        break;
                    }
            }
        }
    }

    protected override void Start()
    {
        base.Start();
    }

    public void OnEnable()
    {
    }

    protected override void OnUpdate(float factor, bool isFinished)
    {
        this.m_value = this.m_from * (1f - factor) + this.m_to * factor;
        this.SetValue(this.m_value);
    }
}
