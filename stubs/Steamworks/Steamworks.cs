// Stand-in for Steamworks.NET and its SteamManager: the Steam API counts as initialised and the player is the
// machine's user.
using System;

public class SteamManager : UnityEngine.MonoBehaviour
{
    public static bool Initialized
    {
        get { return true; }
    }
}

namespace Steamworks
{
    public static class SteamFriends
    {
        public static string GetPersonaName()
        {
            return Environment.UserName;
        }
    }
}
