using UnityEngine;

/// <summary> Sends the player's feedback by e-mail, through the device's mail handler. </summary>
public class SendData : MonoBehaviour
{
    public void SendDataEmail(string message)
    {
        Application.OpenURL("mailto:?subject=" + System.Uri.EscapeDataString("Feedback") + "&body=" + System.Uri.EscapeDataString(message));
    }
}
