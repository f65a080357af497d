/*
 * Shows a dialog whose message gains 0 to 3 trailing dots every 250 ms, driven by a scheduled task
 * that never ends by itself. The task is created after the dialog, so the exit callback reaches it
 * through a captured variable. The task cancels itself once the dialog is destroyed, and callers
 * can cancel it sooner through the handle they receive.
 */
using System;
using GameUtils;

/// <summary> A dialog whose message cycles with dots on a TimerTask, handed to its callbacks so they can stop it. </summary>
public static class DialogSpinner
{
    public delegate void OnExitSpinnerCallback(DialogController.Choice choice, DialogController controller, TimerTask spinTimer);
    public delegate void OnShowSpinnerCallback(DialogController controller, TimerTask spinTimer);

    public static DialogController ShowDialog(string message, string cancelText, string okText, OnExitSpinnerCallback onExit, OnShowSpinnerCallback onShow)
    {
        TimerTask spinTimer = null;
        // This method takes cancelText before okText and passes them on in DialogController's
        // okText, cancelText order.
        DialogController dialog = DialogController.ShowDialog(message, okText, cancelText, delegate(DialogController.Choice choice, DialogController controller)
        {
            if (onExit != null)
            {
                onExit(choice, controller, spinTimer);
            }
        });
        int dots = 0;
        spinTimer = Scheduler.ScheduleNeverEndingTask(0, 250, null, delegate(object data, ITask timer)
        {
            // Once Dismiss destroys the dialog, Unity's null check is true, which cancels the
            // task.
            if (dialog == null)
            {
                timer.Canceled = true;
                return;
            }
            // Example: dots counts 0, 1, 2, 3, 4…, so the label shows "Wait", "Wait.", "Wait..",
            // "Wait...", then "Wait" again.
            dialog.m_messageLabel.text = message + new string('.', dots++ % 4);
        });
        if (onShow != null)
        {
            onShow(dialog, spinTimer);
        }
        return dialog;
    }
}
