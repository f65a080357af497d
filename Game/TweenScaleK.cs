/*
 * A TweenScale whose linear scale is multiplied on x and y by two animation curves and by
 * amplitude, while z is only lerped. The default curves return 1 at both ends, so the tween still
 * finishes at to times amplitude.
 */
using UnityEngine;

public class TweenScaleK : TweenScale
{
    public AnimationCurve blendCurveX;
    public AnimationCurve blendCurveY;
    public AnimationCurve blendCurveZ;
    public bool setCurveAsScale = false;
    
    public float amplitude = 1F;
    
    public TweenScaleK()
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
    }
    
    /// <summary>
    /// With amplitude 1, from and to both (1,1,1), and factor 0.2, the default curves give (1.25,
    /// 2, 1). With setCurveAsScale, x and y come straight from the curves.
    /// </summary>
    override protected void OnUpdate(float factor, bool isFinished)
    {
        float scaleX = blendCurveX.Evaluate(factor);
        float scaleY = blendCurveY.Evaluate(factor);
        if (!setCurveAsScale)
        {
            value = from * (1f - factor) + to * factor;
            value = new Vector3(scaleX * value.x, scaleY * value.y, value.z) * amplitude;
        }
        else
        {
            // value.z here is the current scale's z, which is kept as it is.
            value = new Vector3(scaleX * amplitude, scaleY * amplitude, value.z);
        }
    }
}
