/*
 * Store-confirmation counter effect. Once linked, it aims its tween, attractor and spawn point at
 * the store popup found under the NGUI root, and forwards each updated counter value to that
 * popup's multiplier.
 */
using UnityEngine;
using GameUtils;

public class CounterFXStoreConfirm : CounterFX
{
    public StoreController m_storeController;

    protected override void OnLink()
    {
        // Unity's overloaded equality makes a destroyed component compare equal to null, so
        // linking stops here.
        if(this == null)
        {
            return;
        }
        
        base.OnLink();

        GameObject parent = TypeExtensions.GetNGUIRoot();
        m_storeController = parent.FindGameObject<StoreController>("popup_storeNew");
        m_targetSpriteBounceTween = m_storeController.gameObject.FindGameObject<TweenScale>("MultiplyerUI");
        m_attractor = m_storeController.gameObject.FindGameObject("Attractor_anchor", true);
        m_spawnLocation = this.gameObject.FindGameObject("Sprite arrowBouncing", true);
    }

    public override void ChildStart()
    {
        base.ChildStart();
        m_onUpdateValue = OnUpdatedValue;
    }

    public void OnUpdatedValue(int value)
    {
        m_storeController.OnCounterUpdateMultiplier (value);
    }
}
