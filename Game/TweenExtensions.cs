/*
 * Starts NGUI tweens on groups of objects at run time and keeps their widgets redrawing while they
 * play. Each helper adds a new tween component per object and switches redraw on for the object's
 * widgets before playing. It also attaches a callback that switches redraw off and destroys the
 * tween when it ends. ScaleArc chains two Begin calls through the completion callback, and the
 * list helpers build on Begin. A caller's completion callback is hooked to the first tween only,
 * so it fires once per call.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public static class TweenExtensions
{
    /// <summary>
    /// Called once per new tween, after Begin's defaults are set, with the tween and its object's
    /// index in the list; it may override any of them.
    /// </summary>
    public delegate void SetupValues<E>(E tween, int index);
    private static SetupValues<TweenScale> toInvalidateValues;

    public static void EnableUpdateEveryFrame(GameObject[] goList, bool enabled)
    {
        foreach (GameObject go in goList)
        {
            EnableUpdateEveryFrame(go, enabled);
        }
    }
    
    /// <summary>
    /// Covers every active UIWidget on go and its children. Enabling adds a UIInvalidate where one
    /// is missing. Disabling only touches existing ones and asks for a deferred switch-off.
    /// </summary>
    public static void EnableUpdateEveryFrame(GameObject go, bool enabled)
    {
        var widgetList = go.GetComponentsInChildren<UIWidget>();
        foreach (var w in widgetList)
        {
            if(enabled)
            {
                var invalidator = w.gameObject.GetOrAddComponent<UIInvalidate>();
                invalidator.EnabledInvalidate = true;
            }
            else
            {
                var invalidator = w.gameObject.GetComponent<UIInvalidate>();
                if (invalidator != null)
                {
                    invalidator.EnabledInvalidate = false;
                }
            }
        }
    }
    
    /// <summary>
    /// Fades fadeIn from alpha 0 to 1 and fadeOut from 1 to 0 over the same duration. onFinished
    /// goes on the first fade-in tween only, so it is never called when fadeIn is empty.
    /// </summary>
    public static void CrossFade(GameObject[] fadeIn, GameObject[] fadeOut, float duration, EventDelegate.Callback onFinished)
    {
        bool callOnFinishedOnce = false;
        foreach (GameObject go in fadeIn)
        {
            var TA = go.AddComponent<TweenAlpha>();
            TA.from = 0;
            TA.to = 1;
            TA.duration = duration;
            TA.method = UITweener.Method.EaseIn;
            EnableUpdateEveryFrame(go, true);
            if(!callOnFinishedOnce && onFinished != null)
            {
                callOnFinishedOnce = true;
                TA.AddOnFinished(onFinished);
            }
            TA.AddOnFinished(() =>
            {
                EnableUpdateEveryFrame(TA.gameObject, false);
                UnityEngine.Object.Destroy(TA);
            });
            TA.PlayForward();
        }
        
        foreach (GameObject go in fadeOut)
        {
            var TA = go.AddComponent<TweenAlpha>();
            TA.from = 1;
            TA.to = 0;
            TA.duration = duration;
            TA.method = UITweener.Method.EaseIn;
            EnableUpdateEveryFrame(go, true);
            TA.AddOnFinished(() =>
            {
                EnableUpdateEveryFrame(TA.gameObject, false);
                UnityEngine.Object.Destroy(TA);
            });
            TA.PlayForward();
        }
    }

    /// <summary>
    /// Both targets are absolute scales: 2 and 1 give (2,2,2) and then (1,1,1), whatever the
    /// starting scale. onStart runs once per object while the up tweens are set up, not after
    /// startDelay.
    /// </summary>
    public static void ScaleArc(GameObject[] list, EventDelegate.Callback onStart, EventDelegate.Callback onZenith, EventDelegate.Callback onFinished, float startDelay, float upTime, float hangTime, float downTime, float maxScaleMultiplier = 2f, float goalMultiplier = 1f)
    {
        TweenExtensions.Begin<TweenScale>(list, upTime, (TweenScale ts, int index) =>
        {
            ts.SetStartToCurrentValue();
            ts.method = UITweener.Method.EaseOut;
            ts.to = Vector3.one * maxScaleMultiplier;
            ts.delay = startDelay;
            if (onStart != null) onStart();
        }, () =>
        {
            // Runs when the first object's up tween ends. hangTime becomes the delay before the
            // down tween, and onZenith is called once per object here.
            TweenExtensions.Begin<TweenScale>(list, downTime, (TweenScale ts, int index) =>
            {
                ts.SetStartToCurrentValue();
                ts.method = UITweener.Method.EaseIn;
                ts.to = Vector3.one * goalMultiplier;
                ts.delay = hangTime;
                if (onZenith != null) onZenith();
            }, () =>
            {
                if (onFinished != null) onFinished();
            });
        });
    }
    
    public static void Begin<T>(this GameObject[] list, float duration, SetupValues<T> setupValues, EventDelegate.Callback onFinished) where T : UITweener
    {
        var transformList = new Transform[list.Length];
        
        for (int i = 0, listLen = list.Length; i < listLen; i++)
        {
            transformList[i] = list[i].transform;
        }
        Begin(transformList, duration, setupValues, onFinished);
    }

    /// <summary>
    /// Adds a fresh T on every call rather than reusing one. Duration and EaseIn are set before
    /// setupValues, so the callback can override them. onFinished is added before the cleanup
    /// callback, so it runs first. An empty list starts nothing and never calls onFinished.
    /// </summary>
    public static void Begin<T>(this Transform[] list, float duration, SetupValues<T> setupValues, EventDelegate.Callback onFinished) where T : UITweener
    {
        bool callOnFinishedOnce = false;
        int len = list.Length;
        for (int i = 0; i < len; i++)
        {
            var go = list[i].gameObject;
            var tween = go.AddComponent<T>();
            tween.duration = duration;
            tween.method = UITweener.Method.EaseIn;
            EnableUpdateEveryFrame(go, true);
            if (setupValues != null) setupValues(tween, i);
            if (!callOnFinishedOnce && onFinished != null)
            {
                callOnFinishedOnce = true;
                tween.AddOnFinished(onFinished);
            }
            tween.AddOnFinished(() => {
                // The null check guards against the tween already being destroyed by the time this
                // callback runs. Redraws stay on while another tween of this kind still runs here,
                // such as one that onFinished has just started.
                if (tween != null && !Array.Exists(go.GetComponents<T>(), t => t.enabled))
                {
                    EnableUpdateEveryFrame(go, false);
                }
                UnityEngine.Object.Destroy(tween);
            });
            tween.PlayForward();
        }
    }
    
    /// <summary>
    /// Plays removeTween on remove for 0.125 s and slides each later view into the slot of the one
    /// before it over 0.25 s. For example, with views at y 0, -100 and -200 and remove first, they
    /// end at 0 and -100. views is left unchanged and remove is not destroyed.
    /// </summary>
    public static void RemoveItemAndFillGap<REMOVE_TWEEN>(List<Transform> views, GameObject remove, SetupValues<REMOVE_TWEEN> removeTween, EventDelegate.Callback removeItemReadyFinishedAnim = null) where REMOVE_TWEEN : UITweener
    {
        Vector3 goal = remove.transform.localPosition;
        int begin = views.IndexOf(remove.transform) + 1;
        
        Begin(new []{remove}, 0.125f, removeTween, () => 
        {
            if (removeItemReadyFinishedAnim != null) removeItemReadyFinishedAnim();
        });
        
        int count = views.Count;
        for (int i = begin; i < count; i++)
        {
            Begin<TweenPosition>(new GameObject[]{ views[i].gameObject}, 0.25f, (tp, _index) =>
            {
                tp.SetStartToCurrentValue();
                tp.to = new Vector3(goal.x, goal.y, goal.z);
            }, null);
            goal = views[i].transform.localPosition;
        }
    }
    
    /// <summary>
    /// Places insert at the first other view's position, or at defaultPostion when alone, and grows
    /// it from scale 0.001. Every other view is pushed by insert's bounds extents, which are half
    /// its size, along displacementDirection: bounds of 200 by 80 with direction (0, -1) move each
    /// view down by 40.
    /// </summary>
    public static void InsertView(List<GameObject> views, GameObject insert, Vector3 defaultPostion, Vector2 displacementDirection, EventDelegate.Callback insertItemReadyFinishedAnim = null)
    {
        Vector3 start = defaultPostion;
        float displacementX = 0, displacementY = 0;
        var shiftViewList = new List<GameObject>(views.ToArray());
        shiftViewList.Remove(insert);
        if(shiftViewList.Count>0)
        {
            start = shiftViewList[0].transform.localPosition;
            var b = NGUIMath.CalculateRelativeWidgetBounds(insert.transform);
            displacementY = b.extents.y;
            displacementX = b.extents.x;
        }
        insert.transform.localPosition = start;
        
        Begin<TweenScale>(new []{insert}, 0.15f, (ts, index) =>
        {
            ts.SetEndToCurrentValue();
            ts.from = Vector3.one * 0.001f;
        }, () => 
        {
            if (insertItemReadyFinishedAnim != null) insertItemReadyFinishedAnim();
        });
        
        Begin<TweenPosition>(shiftViewList.ToArray(),  0.15f, (tp, index) =>
        {
            tp.SetStartToCurrentValue();
            tp.to = tp.from + new Vector3(displacementDirection.x * displacementX, displacementDirection.y * displacementY, 0);
        }, null);
    }
}
