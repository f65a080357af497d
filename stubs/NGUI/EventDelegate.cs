// Stand-in for NGUI's EventDelegate: a callback, or a method of a script bound by its name.
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public class EventDelegate
{
    public delegate void Callback();

    readonly MonoBehaviour mTarget;
    readonly string mMethodName;
    readonly Callback mCallback;

    public EventDelegate(Callback call)
    {
        mCallback = call;
    }

    public EventDelegate(MonoBehaviour target, string methodName)
    {
        mTarget = target;
        mMethodName = methodName;
    }

    public string methodName
    {
        get { return mCallback != null ? mCallback.Method.Name : mMethodName; }
    }

    /// <summary> The method of that name, public or not, the most derived first, that can be called without arguments. </summary>
    MethodInfo Method
    {
        get
        {
            for (System.Type t = mTarget.GetType(); t != null; t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == mMethodName && System.Array.TrueForAll(m.GetParameters(), p => p.IsOptional))
                    {
                        return m;
                    }
                }
            }
            return null;
        }
    }

    bool isValid
    {
        get { return mCallback != null || (mTarget != null && Method != null); }
    }

    /// <summary> False when there is nothing to call: no callback, a destroyed target or no such method. </summary>
    public bool Execute()
    {
        if (mCallback != null)
        {
            mCallback();
            return true;
        }
        if (mTarget == null)
        {
            return false;
        }
        MethodInfo method = Method;
        if (method == null)
        {
            Debug.LogError("Could not find method '" + mMethodName + "' on " + mTarget.GetType());
            return false;
        }
        method.Invoke(mTarget, BindingFlags.DoNotWrapExceptions, null, System.Array.ConvertAll(method.GetParameters(), p => p.DefaultValue), null);
        return true;
    }

    /// <summary> Runs each delegate in order; a delegate may change the list while it runs. </summary>
    public static void Execute(List<EventDelegate> list)
    {
        if (list == null)
        {
            return;
        }
        foreach (var del in list.ToArray())
        {
            if (del != null)
            {
                del.Execute();
            }
        }
    }

    public static bool IsValid(List<EventDelegate> list)
    {
        return list != null && list.Exists(del => del != null && del.isValid);
    }
}
