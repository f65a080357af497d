// Stand-in for the Firebase Realtime Database: an in-process JSON tree kept in the data folder's database.json, with
// child events delivered on the next frame, children ordered by a child value.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;

namespace Firebase.Database
{
    public class DatabaseError
    {
        public string Message { get; internal set; }
    }

    /// <summary> Objects read as Dictionary&lt;string, object&gt;, whole numbers as long, other numbers as double. </summary>
    public class DataSnapshot
    {
        /// <summary>
        /// Only Key and Value exist here; the SDK's DataSnapshot also has Exists, Children, Child
        /// and GetRawJsonValue.
        /// </summary>
        public string Key { get; internal set; }
        public object Value { get; internal set; }
    }

    public class ChildChangedEventArgs : EventArgs
    {
        public DataSnapshot Snapshot { get; internal set; }
        /// <summary>
        /// Never set in this stub, so it is always null; the SDK reports failures such as a denied
        /// read here.
        /// </summary>
        public DatabaseError DatabaseError { get; internal set; }
        public string PreviousChildName { get; internal set; }
    }

    public class ValueChangedEventArgs : EventArgs
    {
        public DataSnapshot Snapshot { get; internal set; }
        public DatabaseError DatabaseError { get; internal set; }
    }

    public class Query
    {
        internal readonly FirebaseDatabase m_db;
        internal readonly string m_path;
        internal readonly string m_orderBy;

        internal Query(FirebaseDatabase db, string path, string orderBy)
        {
            m_db = db;
            m_path = path;
            m_orderBy = orderBy;
        }

        /// <summary>
        /// Ordering by child is the only query offered; the SDK's limits and range filters, such as
        /// LimitToFirst and StartAt, are absent.
        /// </summary>
        public Query OrderByChild(string path)
        {
            return new Query(m_db, m_path, path);
        }

        public Task<DataSnapshot> GetValueAsync()
        {
            // The task is already complete on return and reads the local tree, while the SDK's
            // fetch finishes later.
            return Task.FromResult(new DataSnapshot { Key = m_path.Split('/').Last(), Value = m_db.Read(m_path) });
        }

        public event EventHandler<ChildChangedEventArgs> ChildAdded
        {
            add { m_db.Listen(this, "added", value); }
            remove { m_db.Unlisten(this, "added", value); }
        }

        public event EventHandler<ChildChangedEventArgs> ChildChanged
        {
            add { m_db.Listen(this, "changed", value); }
            remove { m_db.Unlisten(this, "changed", value); }
        }

        public event EventHandler<ChildChangedEventArgs> ChildRemoved
        {
            add { m_db.Listen(this, "removed", value); }
            remove { m_db.Unlisten(this, "removed", value); }
        }

        public event EventHandler<ChildChangedEventArgs> ChildMoved
        {
            add { m_db.Listen(this, "moved", value); }
            remove { m_db.Unlisten(this, "moved", value); }
        }
    }

    public class DatabaseReference : Query
    {
        internal DatabaseReference(FirebaseDatabase db, string path) : base(db, path, null)
        {
        }

        /// <summary> A null path is refused, as the real database refuses it. </summary>
        public DatabaseReference Child(string pathString)
        {
            if (pathString == null)
            {
                throw new ArgumentNullException("pathString");
            }
            return new DatabaseReference(m_db, m_path.Length == 0 ? pathString : m_path + "/" + pathString);
        }

        /// <summary> null removes the node; parents left empty go with it. </summary>
        public Task SetValueAsync(object value)
        {
            m_db.Write(m_path, value);
            return Task.CompletedTask;
        }
    }

    public class FirebaseDatabase
    {
        static FirebaseDatabase s_instance;

        class Listener
        {
            public Query m_query;
            public string m_kind;
            public EventHandler<ChildChangedEventArgs> m_handler;
            public List<KeyValuePair<string, string>> m_seen = new List<KeyValuePair<string, string>>();
        }

        readonly string m_file;
        readonly Dictionary<string, object> m_root;
        readonly List<Listener> m_listeners = new List<Listener>();
        bool m_dispatchDue;

        FirebaseDatabase(string file)
        {
            m_file = file;
            m_root = (File.Exists(file) ? Normalize(JsonDocument.Parse(File.ReadAllText(file)).RootElement) : null) as Dictionary<string, object> ?? new Dictionary<string, object>();
        }

        /// <summary> The database of the current data folder. </summary>
        public static FirebaseDatabase DefaultInstance
        {
            get
            {
                string file = Path.Combine(UnityEngine.Application.persistentDataPath, "database.json");
                if (s_instance == null || s_instance.m_file != file)
                {
                    s_instance = new FirebaseDatabase(file);
                }
                return s_instance;
            }
        }

        public DatabaseReference RootReference
        {
            get { return new DatabaseReference(this, ""); }
        }

        public DatabaseReference GetReference(string path)
        {
            return RootReference.Child(path);
        }

        static object Normalize(JsonElement element)
        {
            switch (element.ValueKind)
            {
                case JsonValueKind.Object:
                    var dict = element.EnumerateObject().Select(p => new KeyValuePair<string, object>(p.Name, Normalize(p.Value))).Where(p => p.Value != null).ToDictionary(p => p.Key, p => p.Value);
                    return dict.Count > 0 ? dict : null;
                case JsonValueKind.Number:
                    long whole;
                    return element.TryGetInt64(out whole) ? (object)whole : element.GetDouble();
                case JsonValueKind.String:
                    return element.GetString();
                case JsonValueKind.True:
                case JsonValueKind.False:
                    return element.GetBoolean();
                // Arrays, like null, come out as null and so vanish from the tree; Firebase stores
                // an array as children keyed by index.
                default:
                    return null;
            }
        }

        /// <summary> A fresh copy, so what a caller holds never changes with the tree. </summary>
        static object Copy(object value)
        {
            return value == null ? null : Normalize(JsonSerializer.SerializeToElement(value));
        }

        internal object Read(string path)
        {
            if (path == ".info/serverTimeOffset")
            {
                // A fixed 0, where the SDK gives the estimated gap between the local and server
                // clocks in milliseconds.
                return 0L;
            }
            object node = m_root;
            foreach (string key in path.Split('/').Where(k => k.Length > 0))
            {
                var dict = node as Dictionary<string, object>;
                if (dict == null || !dict.TryGetValue(key, out node))
                {
                    return null;
                }
            }
            return Copy(node);
        }

        internal void Write(string path, object value)
        {
            string[] keys = path.Split('/').Where(k => k.Length > 0).ToArray();
            var parents = new List<Dictionary<string, object>> { m_root };
            for (int i = 0; i < keys.Length - 1; i++)
            {
                object child;
                if (!parents[i].TryGetValue(keys[i], out child) || !(child is Dictionary<string, object>))
                {
                    parents[i][keys[i]] = child = new Dictionary<string, object>();
                }
                parents.Add((Dictionary<string, object>)child);
            }
            object copy = Copy(value);
            if (copy != null)
            {
                parents[keys.Length - 1][keys[keys.Length - 1]] = copy;
            }
            else
            {
                parents[keys.Length - 1].Remove(keys[keys.Length - 1]);
                for (int i = keys.Length - 2; i >= 0 && parents[i + 1].Count == 0; i--)
                {
                    parents[i].Remove(keys[i]);
                }
            }
            File.WriteAllText(m_file, JsonSerializer.Serialize(m_root));
            ScheduleDispatch();
        }

        internal void Listen(Query query, string kind, EventHandler<ChildChangedEventArgs> handler)
        {
            var listener = new Listener { m_query = query, m_kind = kind, m_handler = handler };
            // A new listener hears of every child there is as added; the other kinds start from what is there now.
            if (kind != "added")
            {
                listener.m_seen = Children(query);
            }
            m_listeners.Add(listener);
            ScheduleDispatch();
        }

        internal void Unlisten(Query query, string kind, EventHandler<ChildChangedEventArgs> handler)
        {
            m_listeners.RemoveAll(l => l.m_query.m_path == query.m_path && l.m_query.m_orderBy == query.m_orderBy && l.m_kind == kind && l.m_handler == handler);
        }

        /// <summary> The children as (key, JSON), ordered by the child value (absent first, then numbers, then text), then by key. </summary>
        List<KeyValuePair<string, string>> Children(Query query)
        {
            var children = Read(query.m_path) as Dictionary<string, object> ?? new Dictionary<string, object>();
            var ordered = children.Select(c =>
            {
                var dict = c.Value as Dictionary<string, object>;
                object value = null;
                return new { c.Key, c.Value, Order = query.m_orderBy != null && dict != null && dict.TryGetValue(query.m_orderBy, out value) ? value : null };
            });
            // Booleans and objects fall in the number group and sort as 0; Firebase instead orders
            // null, false, true, numbers, strings, then objects.
            return ordered.OrderBy(c => c.Order == null ? 0 : c.Order is string ? 2 : 1)
                .ThenBy(c => c.Order is long || c.Order is double ? Convert.ToDouble(c.Order) : 0)
                .ThenBy(c => c.Order as string, StringComparer.Ordinal)
                .ThenBy(c => c.Key, StringComparer.Ordinal)
                .Select(c => new KeyValuePair<string, string>(c.Key, JsonSerializer.Serialize(c.Value))).ToList();
        }

        void ScheduleDispatch()
        {
            if (!m_dispatchDue)
            {
                m_dispatchDue = true;
                UnityEngine.EngineLoop.NextFrame(Dispatch);
            }
        }

        /// <summary> Tells each listener how the children of its node changed since it was last told. </summary>
        void Dispatch()
        {
            m_dispatchDue = false;
            foreach (Listener listener in m_listeners.ToArray())
            {
                List<KeyValuePair<string, string>> now = Children(listener.m_query);
                List<KeyValuePair<string, string>> seen = listener.m_seen;
                listener.m_seen = now;
                var seenKeys = seen.Select(c => c.Key).ToList();
                var nowKeys = now.Select(c => c.Key).ToList();
                var events = new List<KeyValuePair<string, string>>();
                if (listener.m_kind == "removed")
                {
                    events = seen.Where(c => !nowKeys.Contains(c.Key)).ToList();
                }
                else if (listener.m_kind == "added")
                {
                    events = now.Where(c => !seenKeys.Contains(c.Key)).ToList();
                }
                else if (listener.m_kind == "changed")
                {
                    events = now.Where(c => seen.Any(s => s.Key == c.Key && s.Value != c.Value)).ToList();
                }
                else
                {
                    var keptBefore = seenKeys.Where(nowKeys.Contains).ToList();
                    var keptNow = nowKeys.Where(seenKeys.Contains).ToList();
                    events = now.Where(c => keptNow.Contains(c.Key) && keptNow.IndexOf(c.Key) != keptBefore.IndexOf(c.Key)).ToList();
                }
                foreach (KeyValuePair<string, string> child in events)
                {
                    int index = nowKeys.IndexOf(child.Key);
                    listener.m_handler(this, new ChildChangedEventArgs
                    {
                        Snapshot = new DataSnapshot { Key = child.Key, Value = Normalize(JsonDocument.Parse(child.Value).RootElement) },
                        PreviousChildName = index > 0 ? nowKeys[index - 1] : null
                    });
                }
            }
        }
    }
}
