// Stand-in for the AppLovin SDK: its events reach the listener object by name, as the message onAppLovinEventReceived
// with the event's name; a rewarded ad loads on the next frame and, shown, is watched to its end at once.
public class AppLovin
{
    static string s_listener;
    static bool s_loaded;

    public static void SetUnityAdListener(string gameObjectName)
    {
        s_listener = gameObjectName;
    }

    static void Send(string ev)
    {
        UnityEngine.GameObject listener = UnityEngine.GameObject.Find(s_listener ?? "");
        if (listener != null)
        {
            listener.SendMessage("onAppLovinEventReceived", ev, UnityEngine.SendMessageOptions.DontRequireReceiver);
        }
    }

    public static void LoadRewardedInterstitial()
    {
        UnityEngine.EngineLoop.NextFrame(delegate
        {
            s_loaded = true;
            Send("LOADEDREWARDED");
        });
    }

    public static bool IsIncentInterstitialReady()
    {
        return s_loaded;
    }

    public static void ShowRewardedInterstitial()
    {
        if (!s_loaded)
        {
            Send("DISPLAYFAILEDREWARDED");
            return;
        }
        s_loaded = false;
        Send("DISPLAYEDREWARDED");
        Send("REWARDAPPROVEDINFO");
        Send("HIDDENREWARDED");
    }
}
