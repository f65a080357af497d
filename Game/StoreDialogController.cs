/*
 * Confirmation dialog for a store purchase that also plays a counter animation.
 * ShowMultiplierConfirmation instantiates the prefab for the given index under the NGUI root,
 * configures its CounterFX from a source counter and fills the message and OK labels. Pressing OK
 * reports the Ok choice at once and counts from 0 to the amount; the base OK handling runs only
 * after the counter has started and stopped running.
 */
using UnityEngine;

public class StoreDialogController : DialogController
{
    public static StoreDialogController ShowMultiplierConfirmation(CounterFX counterFxSource, int counterAmount, int dialogIndex, string message, string ok, DialogController.OnExitCallback onExit, DialogController.OnShowCallback onShow = null, CounterFX.OnCounterDeactivate counterDeactivate = null)
    {
        GameObject ngui = NGUITools.GetRoot(ProgressGameBase.GetProgressControllerList()[0].gameObject);
        // Prefab names are one-based: dialogIndex 0 loads StoreConfirm_Dialog 1.
        GameObject dialogGO = NGUITools.AddChild(ngui, Resources.Load("StoreConfirm_Dialog " + (dialogIndex + 1)) as GameObject);

        StoreDialogController dialogController = dialogGO.GetComponentInChildren<StoreDialogController>();

        dialogController.m_counterStarted = false;
        dialogController.m_counterFx = dialogGO.GetComponent<CounterFX>();
        dialogController.m_counterAmount = counterAmount;
        dialogController.m_counterFx.ConfigureCounter(counterFxSource);
        dialogController.m_counterFx.m_onDeactivating = counterDeactivate;
        dialogController.m_counterDoneCallback = onExit;
        dialogController.m_counterFx.m_spawnLocation = dialogGO.FindChild("ParticleSpawnLoc");
        dialogController.m_okButton.isEnabled = true;
        dialogController.m_cancelButton.isEnabled = true;
        dialogController.m_messageLabel.text = message;
        dialogController.m_okLabel.text = ok;

        dialogGO.SetActive(true);

        GameUtils.JALDALIXUtil.SetLayerRecursive(dialogGO, LayerMask.NameToLayer("UIAndLighting"));

        if (onShow != null)
        {
            onShow(dialogController);
        }

        return dialogController;
    }

    public override void OnOk()
    {
        m_okButton.isEnabled = false;
        m_counterStarted = true;
        m_counterFx.StartCounter(0, m_counterAmount);
        // The exit callback runs before the counter finishes, so the purchase is applied while the
        // animation plays.
        m_counterDoneCallback(Choice.Ok, this);
    }

    public override void ChildUpdate()
    {
        if (m_counterStarted && m_counterFx != null && m_counterFx.m_started && !m_counterFx.m_running)
        {
            base.OnOk();
        }
    }

    public CounterFX m_counterFx = null;
    private bool m_counterStarted = false;
    private DialogController.OnExitCallback m_counterDoneCallback = null;
    private int m_counterAmount = 0;
}
