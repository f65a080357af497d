/// <summary> Rewarded ads from AppLovin, whose events reach the ad popup by name and are handed on here. </summary>
public class AdProviderAppLovin : IAdProvider
{
    private AdProvider.AdStates m_adResult = AdProvider.AdStates.None;
    /// <summary>
    /// Set by the reward-approval event and read when the ad hides, so an ad that hides without
    /// approval counts as Skipped.
    /// </summary>
    private bool m_rewarded;

    public bool AdStarted { get; private set; }
    public bool ResultReady { get; private set; }
    public bool TestMode { get; set; }

    public void Init()
    {
        // Results never come back as return values; load failures, display, reward approval and
        // hiding all arrive only as events on the listener named here.
        AppLovin.SetUnityAdListener("popup_ads");
    }

    public void FetchAd()
    {
        AppLovin.LoadRewardedInterstitial();
    }

    public bool IsAdReady()
    {
        return AppLovin.IsIncentInterstitialReady();
    }

    public void ShowAd()
    {
        // Clearing first stops the previous ad's reward flag and result from carrying into this
        // one.
        ClearResult();
        AppLovin.ShowRewardedInterstitial();
    }

    public void onAppLovinEventReceived(string ev)
    {
        // Unknown event strings are ignored; only hiding and the two failure events set
        // ResultReady, which callers poll before reading GetAdResults.
        switch (ev)
        {
            case "DISPLAYEDREWARDED":
                AdStarted = true;
                break;
            case "REWARDAPPROVEDINFO":
                m_rewarded = true;
                break;
            case "HIDDENREWARDED":
                // Example: DISPLAYEDREWARDED then HIDDENREWARDED, with no REWARDAPPROVEDINFO
                // between them, yields Skipped.
                m_adResult = m_rewarded ? AdProvider.AdStates.Finished : AdProvider.AdStates.Skipped;
                ResultReady = true;
                break;
            case "LOADREWARDEDFAILED":
                m_adResult = AdProvider.AdStates.FailedLoad;
                ResultReady = true;
                break;
            case "DISPLAYFAILEDREWARDED":
                m_adResult = AdProvider.AdStates.Failed;
                ResultReady = true;
                break;
        }
    }

    public AdProvider.AdStates GetAdResults()
    {
        return m_adResult;
    }

    public void ClearResult()
    {
        ResultReady = false;
        AdStarted = false;
        m_rewarded = false;
        m_adResult = AdProvider.AdStates.None;
    }
}
