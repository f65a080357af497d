using Firebase;
using Firebase.Analytics;

/// <summary> The game's analytics, sent only while Firebase's dependencies are available; and who is a tester. </summary>
public static class FirebaseWrapper
{
    public static DependencyStatus s_firebaseDepStatus = DependencyStatus.Available;
    public static bool s_tester = false;

    public static void LogEvent(string name, params Parameter[] parameters)
    {
        if (s_firebaseDepStatus == DependencyStatus.Available)
        {
            FirebaseAnalytics.LogEvent(name, parameters);
        }
    }
}
