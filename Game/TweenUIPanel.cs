/*
 * Tweens either the clip offset or the clip size of every panel in m_panels from m_from to m_to.
 * It lerps in OnUpdate and applies the result to each panel.
 */
using System;
using UnityEngine;

[AddComponentMenu("NGUI/Tween/Tween UI Panel")]
public class TweenUIPanel : UITweener
{
    [Serializable]
    public enum PanelComponent
    {
        ClipOffset,
        ClipSize
    }

    public TweenUIPanel.PanelComponent m_animType;
    public UIPanel[] m_panels;
    public Vector2 m_from;
    public Vector2 m_to;

    private Vector2 m_value;

    public Vector2 value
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

    private void SetValue(Vector2 value)
    {

        foreach (UIPanel panel in m_panels)
        {
            switch (m_animType)
            {
                case PanelComponent.ClipOffset:
                    panel.clipOffset = value;
                    break;
                // Only z and w of the base clip region, its width and height, change, and its
                // centre stays. Example: m_from (100,50) to m_to (300,50) at factor 0.5 gives a
                // size of 200 by 50.
                case PanelComponent.ClipSize:
                    {
                        Vector4 clipRegion = panel.baseClipRegion;
                        clipRegion.z = value.x;
                        clipRegion.w = value.y;
                        panel.baseClipRegion = clipRegion;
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
