/// <summary> The ad networks and the states of an ad. </summary>
public static class AdProvider
{
    public enum AdStates
    {
        None,
        Loaded,
        Started,
        Finished,
        Skipped,
        Closed,
        Failed,
        FailedLoad
    }

    public enum AdProviders
    {
        AdMob,
        Unity,
        AppLovin,
        Count
    }

    public delegate void AdStateChange(AdStates state);

    /// <summary> A new adapter for the network (an AdProviders value); Init readies it. </summary>
    public static IAdProvider InstantiateAdProvider(int provider)
    {
        switch ((AdProviders)provider)
        {
            case AdProviders.Unity:
                return new AdProviderUnity();
            case AdProviders.AppLovin:
                return new AdProviderAppLovin();
            default:
                return new AdProviderAdMob();
        }
    }
}
