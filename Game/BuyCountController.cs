using UnityEngine;

/// <summary> The buy amount selector on the main screen ("prefab_OptionMenu_BuyAmount"): x1, x10, x100 or MAX (-1). </summary>
public class BuyCountController : MonoBehaviour
{
    void Awake()
    {
        Locator.Instance.Register(this);
    }

    /// <summary> The levels each buy button buys from now on; -1 buys as many as the funds allow. </summary>
    public void SetBuyCountOption(int option)
    {
        ProgressGameBase.s_gameState.m_buyCount = option;
        ProgressGameBase.UpdateProgressControllerLabels("all");
    }
}
