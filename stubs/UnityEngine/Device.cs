// Stand-in for the Unity engine's device services: Android's Java bridge (no Android here: calls answer defaults),
// the platform's social user (never signed in) and opening URLs (logged).
namespace UnityEngine
{
    public class AndroidJavaObject
    {
        public void CallStatic(string methodName, params object[] args)
        {
        }

        public ReturnType CallStatic<ReturnType>(string methodName, params object[] args)
        {
            return default(ReturnType);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className)
        {
        }
    }

    public class Social
    {
        class LocalUser : SocialPlatforms.ILocalUser
        {
            public bool authenticated
            {
                get { return false; }
            }
        }

        public static SocialPlatforms.ILocalUser localUser { get; } = new LocalUser();
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }
    }
}
