/// <summary> One ad network: loads a rewarded ad, shows it and reports how it went. </summary>
public interface IAdProvider
{
    bool AdStarted { get; }
    bool ResultReady { get; }
    bool TestMode { get; set; }
    void Init();
    void FetchAd();
    bool IsAdReady();
    void ShowAd();
    AdProvider.AdStates GetAdResults();
    void ClearResult();
}
