using System;
using System.Collections.Generic;
using System.IO;
using Firebase.Auth;
using Firebase.Storage;
using GameUtils;
using UnityEngine;

/// <summary>
/// Saves and restores the game state (on CoreServices). The local save is read as the services wake, before
/// anything restored is told; the mines are then run for the time away (the offline earnings). The state is saved
/// every few seconds and when the game quits.
/// </summary>
public class PersistenceController : MonoBehaviour
{
    public enum SaveType
    {
        Local,
        Firebase
    }

    private const float kAutoSaveSeconds = 10f;
    private const string kCloudBucket = "gs://game-saves";
    private const long kMaxSaveBytes = 16 * 1024 * 1024;

    private readonly List<Action> m_onPostDeserialize = new List<Action>();
    private readonly List<Action> m_onRestored = new List<Action>();
    private readonly List<Action> m_onCloudRestored = new List<Action>();
    private bool m_restored;
    private float m_sinceSave;

    /// <summary> A save was found: the player is coming back. </summary>
    public bool m_returning;
    public double m_secondsAway;
    public double m_offlineEarnings;

    public static PersistenceController Instance
    {
        get { return Locator.Instance.Locate<PersistenceController>(); }
    }

    private static string SavePath
    {
        get { return Path.Combine(Application.persistentDataPath, "gamestate.sav"); }
    }

    void Awake()
    {
        ProgressGameBase.State saved = File.Exists(SavePath) ? Binarizer.FromBinaryBytes<ProgressGameBase.State>(File.ReadAllBytes(SavePath)) : null;
        m_returning = saved != null;
        ProgressGameBase.s_gameState = saved ?? new ProgressGameBase.State();
        DoOnPostDeserialize();
        RunOfflineTime();
        m_restored = true;
        DoOnRestored();
    }

    void Update()
    {
        m_sinceSave += Time.deltaTime;
        if (m_sinceSave >= kAutoSaveSeconds)
        {
            SaveLocal();
        }
    }

    void OnApplicationQuit()
    {
        SaveLocal();
    }

    public void SaveLocal()
    {
        if (ProgressGameBase.s_testEndOfWeek)
        {
            return;
        }
        m_sinceSave = 0f;
        ProgressGameBase.s_gameState.m_lastSaved = DateTime.UtcNow;
        Directory.CreateDirectory(Path.GetDirectoryName(SavePath));
        File.WriteAllBytes(SavePath, Binarizer.ToBinaryBytes(ProgressGameBase.s_gameState));
    }

    private static StorageReference CloudSave(FirebaseUser user)
    {
        return FirebaseStorage.DefaultInstance.GetReferenceFromUrl(kCloudBucket).Child("saves").Child(user.UserId).Child("gamestate.sav");
    }

    /// <summary> Saves the game state (data, when given) to the user's cloud file; refused without a user. </summary>
    public static void DoSave(SaveType type, object data, FirebaseUser user, Action<bool, StorageMetadata> onComplete, object extra)
    {
        if (user == null)
        {
            onComplete(false, null);
            return;
        }
        var state = (ProgressGameBase.State)(data ?? ProgressGameBase.s_gameState);
        state.m_lastSaved = DateTime.UtcNow;
        onComplete(true, CloudSave(user).PutBytesAsync(Binarizer.ToBinaryBytes(state)).Result);
    }

    /// <summary>
    /// Loads the user's cloud file into the game state and runs the mines for the time since it was saved (unless told
    /// to skip that once); the caller then runs the restore callbacks. Fails without a user or a file.
    /// </summary>
    public static void DoLoad(SaveType type, Action<bool> onComplete, FirebaseUser user)
    {
        byte[] bytes = null;
        try
        {
            bytes = user != null ? CloudSave(user).GetBytesAsync(kMaxSaveBytes).Result : null;
        }
        catch (AggregateException e)
        {
            Log.Warning(e.InnerException.Message);
        }
        ProgressGameBase.State loaded = bytes != null ? Binarizer.FromBinaryBytes<ProgressGameBase.State>(bytes) : null;
        if (loaded != null)
        {
            ProgressGameBase.s_gameState = loaded;
            Instance.m_returning = true;
            Instance.RunOfflineTime();
        }
        onComplete(loaded != null);
    }

    public static void UploadBytes(byte[] bytes, StorageReference reference)
    {
        reference.PutBytesAsync(bytes);
    }

    /// <summary> Deletes the local save, and the cloud one of the user given. </summary>
    public static void DeleteSaves(FirebaseUser user)
    {
        File.Delete(SavePath);
        if (user != null)
        {
            CloudSave(user).DeleteAsync();
        }
    }

    /// <summary> Runs every mine of the restored state for the time since it was saved, unless told to skip it once. </summary>
    private void RunOfflineTime()
    {
        ProgressGameBase.State state = ProgressGameBase.s_gameState;
        m_secondsAway = m_returning ? Math.Max(0, (DateTime.UtcNow - state.m_lastSaved).TotalSeconds) : 0;
        m_offlineEarnings = 0;
        foreach (ProgressController.PCState mine in state.m_progressControllerState.Values)
        {
            ProgressGameBase.SetupMine(mine);
            if (!ProgressGameBase.DisableNextOfflnFundsCalc)
            {
                m_offlineEarnings += mine.Advance(m_secondsAway);
            }
        }
        ProgressGameBase.DisableNextOfflnFundsCalc = false;
    }

    /// <summary> A callback added once the state is restored (as by a popup opened later) runs at once as well. </summary>
    public void AddOnPostDeserializeCallback(Action callback)
    {
        m_onPostDeserialize.Add(callback);
        if (m_restored)
        {
            callback();
        }
    }

    /// <summary> A callback added once the state is restored runs at once as well. </summary>
    public void AddOnRestoredCallback(Action callback)
    {
        m_onRestored.Add(callback);
        if (m_restored)
        {
            callback();
        }
    }

    public void AddOnCloudRestoredCallback(Action callback)
    {
        m_onCloudRestored.Add(callback);
    }

    public void DoOnPostDeserialize()
    {
        m_onPostDeserialize.ForEach(callback => callback());
    }

    public void DoOnRestored()
    {
        m_onRestored.ForEach(callback => callback());
    }

    public void DoOnCloudRestored()
    {
        m_onCloudRestored.ForEach(callback => callback());
    }
}
