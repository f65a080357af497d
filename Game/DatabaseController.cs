using System;
using System.Collections.Generic;
using Firebase.Database;
using UnityEngine;

/// <summary>
/// The leaderboard's database (on CoreServices): the board of each bucket and week ("leaderboard/BUCKET/WEEK/USER", a
/// BoardEntry), and each player's rank history ("ranks/USER") and trophies ("trophies/USER").
/// </summary>
public class DatabaseController : MonoBehaviour
{
    /// <summary> What a command answers: its data (null when there is none), or m_error when it failed. </summary>
    public class CommandFinishedEvent<T> : EventArgs
    {
        public bool m_error;
        public T m_data;
    }

    private static DatabaseReference Board(string path, int bucket, int week)
    {
        return FirebaseDatabase.DefaultInstance.GetReference(path ?? "leaderboard").Child(bucket.ToString()).Child(week.ToString());
    }

    /// <summary> The board of the bucket and week, ordered by score; the handlers hear of every entry as added first. </summary>
    public void SetScoreListeners(string path, double score, int bucket, int week, EventHandler<ChildChangedEventArgs> onAdded,
        EventHandler<ChildChangedEventArgs> onChanged, EventHandler<ChildChangedEventArgs> onRemoved, EventHandler<ChildChangedEventArgs> onMoved)
    {
        Query board = Board(path, bucket, week).OrderByChild("m_score");
        board.ChildAdded += onAdded;
        board.ChildChanged += onChanged;
        board.ChildRemoved += onRemoved;
        board.ChildMoved += onMoved;
    }

    public void SetUnsbuscribeListeners(string path, double score, int bucket, int week, EventHandler<ChildChangedEventArgs> onAdded,
        EventHandler<ChildChangedEventArgs> onChanged, EventHandler<ChildChangedEventArgs> onRemoved, EventHandler<ChildChangedEventArgs> onMoved)
    {
        Query board = Board(path, bucket, week).OrderByChild("m_score");
        board.ChildAdded -= onAdded;
        board.ChildChanged -= onChanged;
        board.ChildRemoved -= onRemoved;
        board.ChildMoved -= onMoved;
    }

    public void SetBoardEntry(int bucket, int week, BoardEntry entry)
    {
        Board(null, bucket, week).Child(entry.m_userId).SetValueAsync(entry.ToDictionary());
    }

    public void GetUserRanks(string userId, EventHandler onComplete)
    {
        Get<UserRanks>("ranks", userId, onComplete, delegate(UserRanks ranks, Dictionary<string, object> dict) { ranks.FromDictionary(dict); });
    }

    public void SetUserRanks(string userId, UserRanks ranks)
    {
        FirebaseDatabase.DefaultInstance.GetReference("ranks").Child(userId).SetValueAsync(ranks.ToDictionary());
    }

    public void GetUserTrophies(string userId, EventHandler onComplete)
    {
        Get<UserTrophies>("trophies", userId, onComplete, delegate(UserTrophies trophies, Dictionary<string, object> dict) { trophies.FromDictionary(dict); });
    }

    private void Get<T>(string node, string userId, EventHandler onComplete, Action<T, Dictionary<string, object>> read) where T : class, new()
    {
        CommandFinishedEvent<T> evt = new CommandFinishedEvent<T>();
        try
        {
            Dictionary<string, object> dict = FirebaseDatabase.DefaultInstance.GetReference(node).Child(userId).GetValueAsync().Result.Value as Dictionary<string, object>;
            if (dict != null)
            {
                evt.m_data = new T();
                read(evt.m_data, dict);
            }
        }
        catch (Exception e)
        {
            Debug.LogError(e.Message);
            evt.m_error = true;
        }
        onComplete(this, evt);
    }
}
