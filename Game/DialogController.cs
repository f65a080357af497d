using System.Collections;
using UnityEngine;

/// <summary>
/// A modal dialog ("prefab_Dialog") opened under the NGUI root of the Game scene: a message, an OK button, an optional
/// cancel button and text input. Closing calls the exit callback with the button pressed; a timeout above 0 closes it
/// by itself after that many seconds.
/// </summary>
public class DialogController : ProgressGameBase
{
    /// <summary> The first button is spelt five ways by the callers: all are one value. </summary>
    public enum Choice
    {
        ONE = 0,
        One = ONE,
        OK = ONE,
        Ok = ONE,
        YES = ONE,
        TWO = 1
    }

    public delegate void OnExitCallback(Choice choice, DialogController controller);
    public delegate void OnInputExitCallback(Choice choice, string inputText, DialogController controller);
    public delegate void OnShowCallback(DialogController controller);

    public UILabel m_messageLabel;
    public UIButton m_okButton;
    public UILabel m_okLabel;
    public UIButton m_cancelButton;
    public UILabel m_cancelLabel;
    public UIButton m_backgroundBlur;
    public UIInput m_input;

    private OnExitCallback m_onExit;

    private static DialogController Open(string prefab, string message, string okText, string cancelText, OnExitCallback onExit, float timeout)
    {
        GameObject go = NGUITools.AddChild(TypeExtensions.GetNGUIRoot(), Resources.Load(prefab) as GameObject);
        DialogController dialog = go.GetComponent<DialogController>();
        dialog.m_messageLabel.text = message;
        dialog.m_okLabel.text = okText;
        dialog.m_cancelButton.gameObject.SetActive(cancelText != null);
        dialog.m_cancelLabel.text = cancelText ?? "";
        dialog.m_input.gameObject.SetActive(false);
        dialog.m_onExit = onExit;
        if (timeout > 0)
        {
            dialog.StartCoroutine(dialog.CloseAfter(timeout));
        }
        return dialog;
    }

    private static DialogController Show(DialogController dialog, OnShowCallback onShow)
    {
        if (onShow != null)
        {
            onShow(dialog);
        }
        return dialog;
    }

    public static DialogController ShowDialog(string message, string okText, string cancelText, OnExitCallback onExit, OnShowCallback onShow = null, float timeout = 0)
    {
        return Show(Open("prefab_Dialog", message, okText, cancelText, onExit, timeout), onShow);
    }

    public static DialogController ShowDialog(string message, string okText, OnExitCallback onExit, OnShowCallback onShow, float timeout)
    {
        return ShowDialog1Btn(message, okText, onExit, onShow, timeout);
    }

    public static DialogController ShowDialog1Btn(string message, string okText, OnExitCallback onExit = null, OnShowCallback onShow = null, float timeout = 0)
    {
        return Show(Open("prefab_Dialog", message, okText, null, onExit, timeout), onShow);
    }

    /// <summary> The exit callback gets the text typed; the field starts empty, with the prompt as its default text. </summary>
    public static DialogController ShowInputDialog(string title, string prompt, string okText, string cancelText, OnInputExitCallback onExit, OnShowCallback onShow = null)
    {
        DialogController dialog = null;
        dialog = Open("prefab_Dialog", title, okText, cancelText, delegate(Choice choice, DialogController controller)
        {
            onExit(choice, dialog.m_input.value, controller);
        }, 0);
        dialog.m_input.gameObject.SetActive(true);
        dialog.m_input.defaultText = prompt;
        return Show(dialog, onShow);
    }

    private IEnumerator CloseAfter(float seconds)
    {
        yield return new WaitForSeconds(seconds);
        Dismiss();
    }

    private IEnumerator Spin(string[] frames)
    {
        for (int frame = 0; ; frame = (frame + 1) % frames.Length)
        {
            m_messageLabel.text = frames[frame];
            yield return new WaitForSeconds(0.25f);
        }
    }

    /// <summary> Cycles the message through the frames until the dialog closes. </summary>
    public void StartSpinner(string[] frames)
    {
        StartCoroutine(Spin(frames));
    }

    public virtual void OnOk()
    {
        Close(Choice.ONE);
    }

    public void OnCancel()
    {
        Close(Choice.TWO);
    }

    private void Close(Choice choice)
    {
        if (m_onExit != null)
        {
            m_onExit(choice, this);
        }
        Dismiss();
    }

    public void Dismiss()
    {
        if (this != null)
        {
            Destroy(gameObject);
        }
    }
}
