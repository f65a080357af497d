/*
 * Invokes the assigned callback, if set, whenever the animator exits the state this behaviour sits
 * on.
 */
using UnityEngine;

public class StoreAnimationHandler : StateMachineBehaviour
{
    public delegate void AnimatorCallback();
    public AnimatorCallback callback;

    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (callback != null)
        {
            callback();
        }
    }
}
