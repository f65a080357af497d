/*
 * Wraps Unity Ads rewarded video behind IAdProvider. Init starts the SDK once, and FetchAd only
 * repeats Init. ShowAd clears the old result, marks the ad started and shows the "rewardedVideo"
 * placement. The SDK's result callback then sets m_adResult and ResultReady, which callers poll
 * before reading GetAdResults.
 */
using UnityEngine.Advertisements;

/// <summary> Rewarded ads from Unity Ads. </summary>
public class AdProviderUnity : IAdProvider
{
    private const string kPlacement = "rewardedVideo";
    private AdProvider.AdStates m_adResult = AdProvider.AdStates.None;

    public bool AdStarted { get; private set; }
    public bool ResultReady { get; private set; }
    public bool TestMode { get; set; }

    public void Init()
    {
        if (!Advertisement.isInitialized)
        {
            // TestMode only counts if it is set before the first initialization; later Init calls
            // skip this line.
            Advertisement.Initialize("unity-ads-game", TestMode);
        }
    }

    public void FetchAd()
    {
        Init();
    }

    public bool IsAdReady()
    {
        return Advertisement.IsReady(kPlacement);
    }

    public void ShowAd()
    {
        ClearResult();
        // Unlike an event-driven provider, AdStarted is set before the SDK reports anything.
        AdStarted = true;
        Advertisement.Show(kPlacement, new ShowOptions { resultCallback = OnShowResult });
    }

    private void OnShowResult(ShowResult result)
    {
        // Finished and Skipped map directly; every other ShowResult becomes Failed.
        m_adResult = result == ShowResult.Finished ? AdProvider.AdStates.Finished : result == ShowResult.Skipped ? AdProvider.AdStates.Skipped : AdProvider.AdStates.Failed;
        ResultReady = true;
    }

    public AdProvider.AdStates GetAdResults()
    {
        return m_adResult;
    }

    public void ClearResult()
    {
        ResultReady = false;
        AdStarted = false;
        m_adResult = AdProvider.AdStates.None;
    }
}
