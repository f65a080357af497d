/*
 * A debug button that claims investors, then stores back whichever is larger: the investor count
 * held before the claim or the count after it.
 */
using UnityEngine;
using GameUtils;

public class DebugReset : ProgressGameBase
{
    protected override void OnLink()
    {
        base.OnLink();

        UIButton button = GetComponent<UIButton>();
        button.onClick.Clear();
        button.onClick.Add(new EventDelegate(this, "DoReset"));
    }

    public void DoReset()
    {
        Scienmetic held = s_gameState.GetInvestorsSci();

        Locator.Instance.Locate<InvestorsController>().OnClick_OnClaimInvestors();
        // Max compares the pre-claim count with the post-claim count and writes the result into
        // held.
        Scienmetic.Max(held, s_gameState.GetInvestorsSci(), ref held);
        s_gameState.SetInvestors(held);
    }
}
