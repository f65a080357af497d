/*
 * A TweenPosition that scales its linear position per axis by three animation curves and by
 * amplitude. Every default curve returns 1 at factor 1, so the tween still ends at to times
 * amplitude.
 */
using UnityEngine;

public class TweenPositionK : TweenPosition
{
    public AnimationCurve blendCurveX;
    public AnimationCurve blendCurveY;
    public AnimationCurve blendCurveZ;
    public bool setCurveAsPosition = false;
    
    public float amplitude = 1F;

    public TweenPositionK()
    {
        blendCurveX = new AnimationCurve();
        blendCurveX.AddKey(new Keyframe(0.00f, 1.00f));
        blendCurveX.AddKey(new Keyframe(0.10f, 1.25f));
        blendCurveX.AddKey(new Keyframe(0.35f, 1.25f));
        blendCurveX.AddKey(new Keyframe(1.00f, 1.00f));
        
        blendCurveY = new AnimationCurve();
        blendCurveY.AddKey(new Keyframe(0.00f, 1.00f));
        blendCurveY.AddKey(new Keyframe(0.10f, 2.00f));
        blendCurveY.AddKey(new Keyframe(0.35f, 2.00f));
        blendCurveY.AddKey(new Keyframe(1.00f, 1.00f));
        
        blendCurveZ = new AnimationCurve();
        blendCurveZ.AddKey(new Keyframe(0.00f, 1.00f));
        blendCurveZ.AddKey(new Keyframe(0.10f, 1.00f));
        blendCurveZ.AddKey(new Keyframe(0.35f, 1.00f));
        blendCurveZ.AddKey(new Keyframe(1.00f, 1.00f));
    }

    /// <summary>
    /// Default curves, from (0,0,0) to (100,100,0), factor 0.2: the lerp gives (20,20,0), and the
    /// flat stretches of X at 1.25 and Y at 2 make it (25,40,0). With setCurveAsPosition, the curve
    /// values times amplitude are the position, and from and to are ignored.
    /// </summary>
    override protected void OnUpdate(float factor, bool isFinished)
    {
        float scaleX = blendCurveX.Evaluate(factor);
        float scaleY = blendCurveY.Evaluate(factor);
        float scaleZ = blendCurveZ.Evaluate(factor);
        if (!setCurveAsPosition)
        {
            value = from * (1f - factor) + to * factor;
            value = new Vector3(scaleX * value.x, scaleY * value.y, value.z * scaleZ) * amplitude;
        }
        else
        {
            value = new Vector3(scaleX, scaleY, scaleZ) * amplitude;
        }
    }
}
