using System;
using Firebase.Auth;
using UnityEngine;

/// <summary>
/// Sign-in (on CoreServices): the player starts anonymous and may sign in with Google; the Firebase user is the key of
/// the cloud save and of the leaderboard.
/// </summary>
public class GooglePlayLogin : MonoBehaviour
{
    public static bool s_authComplete;
    /// <summary> Told whether the player is signed in, after each sign-in or sign-out. </summary>
    public static Action<bool> s_signInCallback;

    private static readonly string[] s_nameWords = { "Lucky", "Golden", "Rusty", "Swift", "Bold", "Silver", "Dusty", "Brave" };

    public FirebaseUser User
    {
        get { return FirebaseAuth.DefaultInstance.CurrentUser; }
    }

    public FirebaseUser GetUser()
    {
        return User;
    }

    public string UserId
    {
        get { return User != null ? User.UserId : null; }
    }

    /// <summary> The account's name, or a name made from the id for an anonymous player. </summary>
    public string DisplayName
    {
        get { return User == null ? "" : User.IsAnonymous ? GenerateAnonymousName(User.UserId) : User.DisplayName; }
    }

    void Start()
    {
        Init(null);
    }

    private void Complete(FirebaseUser user, Action<bool, FirebaseUser> onComplete)
    {
        s_authComplete = user != null;
        if (onComplete != null)
        {
            onComplete(user != null, user);
        }
        if (s_signInCallback != null)
        {
            s_signInCallback(user != null && !user.IsAnonymous);
        }
    }

    /// <summary> Signs in as the player was last time: with Google if they chose it, else anonymously. </summary>
    public void Init(Action<bool, FirebaseUser> onComplete)
    {
        ProgressGameBase.State state = ProgressGameBase.s_gameState;
        Complete((state.m_didLoginToGPGS && !state.m_stayAnonymous
            ? FirebaseAuth.DefaultInstance.SignInWithCredentialAsync(GoogleAuthProvider.GetCredential(null, null))
            : FirebaseAuth.DefaultInstance.SignInAnonymouslyAsync()).Result, onComplete);
    }

    public void SignInToGoogle(Action<bool, FirebaseUser> onComplete)
    {
        Complete(FirebaseAuth.DefaultInstance.SignInWithCredentialAsync(GoogleAuthProvider.GetCredential(null, null)).Result, onComplete);
    }

    public void SignOut()
    {
        FirebaseAuth.DefaultInstance.SignOut();
        Complete(null, null);
    }

    /// <summary> The player's name on the leaderboard. </summary>
    public void ChangeDisplayName(string name)
    {
        ProgressGameBase.s_gameState.m_displayName = name;
    }

    /// <summary> The same id always gives the same name. </summary>
    public static string GenerateAnonymousName(string userId)
    {
        uint hash = 2166136261;
        foreach (char c in userId ?? "")
        {
            hash = (hash ^ c) * 16777619;
        }
        return s_nameWords[hash % s_nameWords.Length] + " Miner " + (hash / 8 % 10000);
    }
}
