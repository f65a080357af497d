/*
 * Exercises the UI tween helpers and widgets against a simulated engine loop. The group helpers on
 * TweenExtensions are driven by EngineLoop.Run, with time in seconds, and then checked for final
 * transforms, alpha and their completion callbacks. The curve, texture and panel tweens are
 * instead stepped directly through probe subclasses that call the protected OnUpdate with a chosen
 * factor. The flipping slider and UIInvalidate tests check value mapping, onChange firing and
 * per-frame MarkAsChanged calls. Each test builds its own objects.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class UiAnimationTests : EngineTest
{
    /// <summary>
    /// Each probe exposes the protected OnUpdate, passing false as its second argument, so a test
    /// can set the tween factor directly instead of advancing time.
    /// </summary>
    public class ScaleProbe : TweenScaleK
    {
        public void At(float factor) { OnUpdate(factor, false); }
    }

    public class PositionProbe : TweenPositionK
    {
        public void At(float factor) { OnUpdate(factor, false); }
    }

    public class TextureProbe : TweenTextureAnim
    {
        public void At(float factor) { OnUpdate(factor, false); }
    }

    public class PanelProbe : TweenUIPanel
    {
        public void At(float factor) { OnUpdate(factor, false); }
    }

    public class FlipProbe : UIFlippingSlider
    {
        /// <summary>
        /// Exposes the protected mFill so the test can see which way the bar fills after a flip.
        /// </summary>
        public FillDirection Fill { get { return mFill; } }
    }

    /// <summary>
    /// Counts MarkAsChanged calls instead of doing the base work, so UIInvalidate's per-frame
    /// marking can be counted.
    /// </summary>
    public class CountingWidget : UIWidget
    {
        public int changes;
        public override void MarkAsChanged() { changes++; }
    }

    /// <summary>
    /// Builds a named object at height y with a UISprite, giving the tweens a widget whose alpha
    /// and transform they can change.
    /// </summary>
    static GameObject At(string name, float y)
    {
        var go = new GameObject(name);
        go.transform.localPosition = new Vector3(0, y, 0);
        go.AddComponent<UISprite>();
        return go;
    }

    [Fact]
    public void BeginTweensEachObjectThenRemovesTheTweens()
    {
        GameObject a = At("A", 0), b = At("B", 0);
        int finished = 0;
        // The per-object setup receives each index, so A tweens to scale 2 and B to 3, while the
        // completion action is expected to run once for the whole group, not once per object.
        new[] { a, b }.Begin<TweenScale>(0.1f, (ts, i) => ts.to = Vector3.one * (2 + i), () => finished++);
        Assert.NotNull(a.GetComponent<TweenScale>());
        // While a group tween runs, UIInvalidate is present and switched on so the widgets redraw
        // every frame.
        Assert.True(a.GetComponent<UIInvalidate>().EnabledInvalidate);

        // 0.3 s is well past the 0.1 s duration, so the tweens must have finished and been
        // removed.
        EngineLoop.Run(0.3f);

        Assert.Equal(1, finished);
        Assert.Null(a.GetComponent<TweenScale>());
        Assert.Null(b.GetComponent<TweenScale>());
        Assert.False(a.GetComponent<UIInvalidate>().enableInvalidate);
        Assert.Equal(2f, a.transform.localScale.x, 3);
        Assert.Equal(3f, b.transform.localScale.y, 3);
    }

    [Fact]
    public void CrossFadeFadesOneGroupInAndTheOtherOut()
    {
        GameObject shown = At("Shown", 0), hidden = At("Hidden", 0);
        int finished = 0;
        // The first array fades in to alpha 1 and the second fades out to 0, and TweenAlpha is
        // checked for removal only on the side that faded in.
        TweenExtensions.CrossFade(new[] { hidden }, new[] { shown }, 0.1f, () => finished++);
        EngineLoop.Run(0.3f);

        Assert.Equal(1f, hidden.GetComponent<UISprite>().alpha, 3);
        Assert.Equal(0f, shown.GetComponent<UISprite>().alpha, 3);
        Assert.Equal(1, finished);
        Assert.Null(hidden.GetComponent<TweenAlpha>());
    }

    [Fact]
    public void ScaleArcGoesUpThenBackDown()
    {
        GameObject go = At("Arc", 0), other = At("Other", 0);
        var calls = new List<string>();
        // The expected list shows start and zenith firing once per object while end fires once for
        // the group.
        TweenExtensions.ScaleArc(new[] { go, other }, () => calls.Add("start"), () => calls.Add("zenith"), () => calls.Add("end"), 0f, 0.1f, 0.05f, 0.1f, 2f, 1f);
        float highest = 0f;
        bool downRedrawn = true;
        // 25 frames of 0.02 s give 0.5 s, enough for the rise toward 2, the fall back to 1 and the
        // end callback.
        for (int i = 0; i < 25; i++)
        {
            EngineLoop.Run(0.02f);
            highest = System.Math.Max(highest, go.transform.localScale.x);
            // Four calls means both zenith callbacks have fired and end has not, so this samples
            // only the downward phase, when both objects must still be invalidating.
            if (calls.Count == 4)
            {
                downRedrawn &= go.GetComponent<UIInvalidate>().EnabledInvalidate && other.GetComponent<UIInvalidate>().EnabledInvalidate;
            }
        }
        Assert.Equal(new[] { "start", "start", "zenith", "zenith", "end" }, calls);
        Assert.True(downRedrawn);
        Assert.True(highest > 1.9f);
        Assert.Equal(1f, go.transform.localScale.x, 3);
    }

    [Fact]
    public void InsertViewPushesTheOthersAndRemoveFillsTheGap()
    {
        GameObject first = At("First", 0), second = At("Second", -100), inserted = At("Inserted", 500);
        bool grown = false;
        // The inserted view moves from y 500 to the given position while its scale grows to 1, and
        // the other views shift by 50 along the (0, -1) direction: First goes from 0 to -50,
        // Second from -100 to -150.
        TweenExtensions.InsertView(new List<GameObject> { first, second, inserted }, inserted, Vector3.zero, new Vector2(0, -1), () => grown = true);
        EngineLoop.Run(0.3f);
        Assert.True(grown);
        Assert.Equal(0f, inserted.transform.localPosition.y, 3);
        Assert.Equal(1f, inserted.transform.localScale.x, 3);
        Assert.Equal(-50f, first.transform.localPosition.y, 3);
        Assert.Equal(-150f, second.transform.localPosition.y, 3);

        bool removed = false;
        var views = new List<Transform> { inserted.transform, first.transform, second.transform };
        // Removing the leading view shrinks it to scale 0 and moves each later view up by 50 into
        // the gap: First goes from -50 to 0, Second from -150 to -50.
        TweenExtensions.RemoveItemAndFillGap<TweenScale>(views, inserted, (ts, i) => ts.to = Vector3.zero, () => removed = true);
        EngineLoop.Run(0.4f);
        Assert.True(removed);
        Assert.Equal(0f, inserted.transform.localScale.x, 3);
        Assert.Equal(0f, first.transform.localPosition.y, 3);
        Assert.Equal(-50f, second.transform.localPosition.y, 3);
    }

    [Fact]
    public void CurveTweensApplyTheirCurves()
    {
        var scale = new GameObject("S").AddComponent<ScaleProbe>();
        scale.to = Vector3.one;
        scale.amplitude = 2f;
        scale.At(0.1f);
        // With to set to one and amplitude 2, factor 0.1 gives (2.5, 4, 2); the axes differ even
        // though to is uniform.
        Assert.Equal(new[] { 2.5f, 4f, 2f }, new[] { scale.value.x, scale.value.y, scale.value.z });
        // Repeating the same factor after setCurveAsScale must give the same value again, so one
        // update does not build on the last.
        scale.setCurveAsScale = true;
        scale.At(0.1f);
        scale.At(0.1f);
        Assert.Equal(new[] { 2.5f, 4f, 2f }, new[] { scale.value.x, scale.value.y, scale.value.z });

        var position = new GameObject("P").AddComponent<PositionProbe>();
        position.from = new Vector3(10, 10, 10);
        position.to = new Vector3(10, 10, 10);
        // from and to are equal, so any change from 10 here cannot come from moving between them;
        // factor 0.35 must still give 12.5 on x and 20 on y.
        position.At(0.35f);
        Assert.Equal(12.5f, position.value.x, 3);
        Assert.Equal(20f, position.value.y, 3);
        position.setCurveAsPosition = true;
        // With setCurveAsPosition on, factor 1 gives y = 1 rather than a value near from and to.
        position.At(1f);
        Assert.Equal(1f, position.value.y, 3);
    }

    [Fact]
    public void TextureAndPanelTweensChangeTheirTargets()
    {
        var texture = new GameObject("T").AddComponent<TextureProbe>();
        texture.m_material = new[] { new Material(), new Material() };
        texture.m_from = 0f;
        texture.m_to = 2f;
        texture.m_animType = TweenTextureAnim.TexComponent.OffsetY;
        // OffsetY at factor 0.25 between 0 and 2 gives 0 + 0.25 * 2 = 0.5 on every material.
        texture.At(0.25f);
        texture.m_animType = TweenTextureAnim.TexComponent.TileX;
        // Switching to TileX at factor 1 sets scale x to 2, leaves scale y at 1 and keeps the
        // earlier offset, so each component touches only its own property.
        texture.At(1f);
        Assert.All(texture.m_material, m => Assert.Equal(0.5f, m.mainTextureOffset.y));
        Assert.All(texture.m_material, m => Assert.Equal(2f, m.mainTextureScale.x));
        Assert.Equal(1f, texture.m_material[0].mainTextureScale.y);

        var panel = new GameObject("Clip").AddComponent<UIPanel>();
        panel.baseClipRegion = new Vector4(1, 2, 3, 4);
        var tween = panel.gameObject.AddComponent<PanelProbe>();
        tween.m_panels = new[] { panel };
        tween.m_to = new Vector2(10, 20);
        // With the default animation type, factor 0.5 toward (10, 20) puts clipOffset at (5, 10).
        tween.At(0.5f);
        Assert.Equal(new[] { 5f, 10f }, new[] { panel.clipOffset.x, panel.clipOffset.y });
        tween.m_animType = TweenUIPanel.PanelComponent.ClipSize;
        // ClipSize writes only z and w of baseClipRegion; x and y keep 1 and 2.
        tween.At(1f);
        Assert.Equal(new[] { 1f, 2f, 10f, 20f }, new[] { panel.baseClipRegion.x, panel.baseClipRegion.y, panel.baseClipRegion.z, panel.baseClipRegion.w });
    }

    [Fact]
    public void FlippingSliderFlipsPastTheFlipPointAndFiresOnChange()
    {
        var slider = new GameObject("Slider").AddComponent<FlipProbe>();
        slider.m_enableFlipping = true;
        int changes = 0;
        slider.onChange.Add(new EventDelegate(() => changes++));

        // With flipping on, 0.25 reads back as 0.5 filling left to right, and 0.9 reads back as
        // 0.2 filling right to left.
        slider.value = 0.25f;
        Assert.Equal(0.5f, slider.value, 3);
        Assert.Equal(UIProgressBar.FillDirection.LeftToRight, slider.Fill);
        slider.value = 0.9f;
        Assert.Equal(0.2f, slider.value, 3);
        Assert.Equal(UIProgressBar.FillDirection.RightToLeft, slider.Fill);
        // Setting the same value again does not fire onChange, so the count stays at 2.
        slider.value = 0.9f;
        Assert.Equal(2, changes);

        slider.m_enableFlipping = false;
        // Without flipping, 2 clamps to 1 and the change fires a third time.
        slider.value = 2f;
        Assert.Equal(1f, slider.value);
        Assert.Equal(3, changes);
    }

    [Fact]
    public void InvalidateMarksEveryFrameUntilTurnedOff()
    {
        var go = new GameObject("Widget");
        var widget = go.AddComponent<CountingWidget>();
        var invalidate = go.AddComponent<UIInvalidate>();
        invalidate.EnabledInvalidate = true;
        for (int i = 0; i < 3; i++)
        {
            // Each frame with invalidation on calls MarkAsChanged once, giving 3 after three
            // frames.
            EngineLoop.RunFrame();
        }
        Assert.Equal(3, widget.changes);

        invalidate.EnabledInvalidate = false;
        // After it is turned off, two frames add only one more call, so the count ends at 4.
        EngineLoop.RunFrame();
        EngineLoop.RunFrame();
        Assert.Equal(4, widget.changes);
    }
}
