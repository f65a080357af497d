/*
 * A debug button that asks for an earnings figure, sets both lifetime and session earnings to it,
 * and then recomputes the claimable investors from the changed state.
 */
using UnityEngine;
using GameUtils;

public class DebugSetLevel : ProgressGameBase
{
    protected override void OnLink()
    {
        base.OnLink();

        UIButton button = GetComponent<UIButton>();
        button.onClick.Clear();
        button.onClick.Add(new EventDelegate(this, "SetLevel"));
    }

    public void SetLevel()
    {
        DialogController.ShowInputDialog("Set Level", "Set earnings level (ie 1e32)", "OK", "CANCEL", (DialogController.Choice choice, string inputText, DialogController controller) =>
        {
            if (choice == DialogController.Choice.YES)
            {
                Scienmetic macro = new Scienmetic();
                macro.FromString(inputText);

                s_gameState.m_lifetimeEarningsSci.Set(macro);
                s_gameState.m_sessionEarningsSci.Set(macro);
                // This runs after both earnings fields are set, so the claimable investor count is
                // worked out from the entered level.
                s_gameState.m_investorsSci = InvestorsController.NewInvestorsClaimable(s_gameState);
            }
        });
    }
}
