// Stand-in for NGUI's widgets, panels, buttons and progress bars: they keep what they would draw, and buttons and sliders fire their events.
using System.Collections.Generic;
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
    public class AnchorPoint
    {
        public Transform target;
    }

    public AnchorPoint leftAnchor = new AnchorPoint();
    public AnchorPoint rightAnchor = new AnchorPoint();
    public AnchorPoint bottomAnchor = new AnchorPoint();
    public AnchorPoint topAnchor = new AnchorPoint();

    public abstract float alpha { get; set; }
}

public class UIWidget : UIRect
{
    public Color color { get; set; } = Color.white;
    public int width { get; set; } = 100;
    public int height { get; set; } = 100;

    public override float alpha
    {
        get { return color.a; }
        set { color = new Color(color.r, color.g, color.b, value); }
    }

    /// <summary> Asks for the geometry to be rebuilt; this stand-in draws nothing. </summary>
    public virtual void MarkAsChanged()
    {
    }
}

public class UILabel : UIWidget
{
    public string text { get; set; } = "";
    public NGUIText.Alignment alignment { get; set; }
}

public class UIBasicSprite : UIWidget
{
    float mFillAmount = 1f;

    public float fillAmount
    {
        get { return mFillAmount; }
        set { mFillAmount = Mathf.Clamp01(value); }
    }
}

public class UISprite : UIBasicSprite
{
}

public class UIPanel : UIRect
{
    float mAlpha = 1f;

    public override float alpha
    {
        get { return mAlpha; }
        set { mAlpha = Mathf.Clamp01(value); }
    }

    public Vector4 baseClipRegion { get; set; }
    public Vector2 clipOffset { get; set; }
    public int sortingOrder { get; set; }
}

public class UIButtonColor : MonoBehaviour
{
    Color mDefaultColor = Color.white;

    /// <summary> The colour of the widget on this object while the button is idle. </summary>
    public Color defaultColor
    {
        get { return mDefaultColor; }
        set
        {
            mDefaultColor = value;
            UIWidget widget = GetComponent<UIWidget>();
            if (widget != null)
            {
                widget.color = value;
            }
        }
    }
}

public class UIButton : UIButtonColor
{
    public List<EventDelegate> onClick = new List<EventDelegate>();

    public bool isEnabled { get; set; } = true;

    protected virtual void OnClick()
    {
        if (isEnabled && enabled)
        {
            EventDelegate.Execute(onClick);
        }
    }
}

public class UIProgressBar : MonoBehaviour
{
    public enum FillDirection
    {
        LeftToRight,
        RightToLeft
    }

    /// <summary> The bar whose onChange is running. </summary>
    public static UIProgressBar current;

    public UIWidget foregroundWidget;
    public int numberOfSteps = 0;
    public List<EventDelegate> onChange = new List<EventDelegate>();
    protected FillDirection mFill = FillDirection.LeftToRight;
    protected float mValue = 1f;

    /// <summary> 0 to 1, rounded to the steps when there are any; a change fires onChange. </summary>
    public float value
    {
        get { return numberOfSteps > 1 ? (float)System.Math.Round(mValue * (numberOfSteps - 1)) / (numberOfSteps - 1) : mValue; }
        set
        {
            float old = this.value;
            mValue = Mathf.Clamp01(value);
            if (old != this.value)
            {
                ForceUpdate();
                if (NGUITools.GetActive(this) && EventDelegate.IsValid(onChange))
                {
                    current = this;
                    EventDelegate.Execute(onChange);
                    current = null;
                }
            }
        }
    }

    /// <summary> Fills the foreground sprite as far as the value. </summary>
    public void ForceUpdate()
    {
        UIBasicSprite fill = foregroundWidget as UIBasicSprite;
        if (fill != null)
        {
            fill.fillAmount = value;
        }
    }
}

public class UISlider : UIProgressBar
{
}
