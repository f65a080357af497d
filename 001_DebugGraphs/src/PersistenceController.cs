using System;
using System.Collections.Generic;
using System.IO;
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
        m_sinceSave = 0f;
        ProgressGameBase.s_gameState.m_lastSaved = DateTime.UtcNow;
        Directory.CreateDirectory(Path.GetDirectoryName(SavePath));
        File.WriteAllBytes(SavePath, Binarizer.ToBinaryBytes(ProgressGameBase.s_gameState));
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
