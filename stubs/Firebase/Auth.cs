// Stand-in for Firebase Authentication: a local user, anonymous (one id per data folder) until signed in with the
// machine's own account; no server is asked.
using System;
using System.IO;
using System.Threading.Tasks;

namespace Firebase.Auth
{
    public class FirebaseUser
    {
        public string UserId { get; internal set; }
        public string DisplayName { get; internal set; }
        public string Email { get; internal set; }
        public bool IsAnonymous { get; internal set; }
    }

    public class Credential
    {
    }

    public class GoogleAuthProvider
    {
        public static Credential GetCredential(string idToken, string accessToken)
        {
            return new Credential();
        }
    }

    public class FirebaseAuth
    {
        static readonly FirebaseAuth s_instance = new FirebaseAuth();

        public static FirebaseAuth DefaultInstance
        {
            get { return s_instance; }
        }

        public FirebaseUser CurrentUser { get; private set; }

        public event EventHandler StateChanged;

        void SetUser(FirebaseUser user)
        {
            CurrentUser = user;
            if (StateChanged != null)
            {
                StateChanged(this, EventArgs.Empty);
            }
        }

        /// <summary> The anonymous id is kept in the data folder, so it is the same on every start. </summary>
        public Task<FirebaseUser> SignInAnonymouslyAsync()
        {
            string file = Path.Combine(UnityEngine.Application.persistentDataPath, "anonymous-user");
            if (!File.Exists(file))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(file));
                File.WriteAllText(file, Guid.NewGuid().ToString("N"));
            }
            SetUser(new FirebaseUser { UserId = File.ReadAllText(file), DisplayName = "", Email = "", IsAnonymous = true });
            return Task.FromResult(CurrentUser);
        }

        /// <summary> Signs in as the machine's user. </summary>
        public Task<FirebaseUser> SignInWithCredentialAsync(Credential credential)
        {
            string name = Environment.UserName;
            SetUser(new FirebaseUser { UserId = "local-" + name, DisplayName = name, Email = name + "@localhost", IsAnonymous = false });
            return Task.FromResult(CurrentUser);
        }

        public void SignOut()
        {
            SetUser(null);
        }
    }
}
