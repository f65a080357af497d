using System;

namespace GameUtils
{
    /// <summary>
    /// The game's scheduler: one ScheduleManagerBase for the whole game (the one on CoreServices, else one made
    /// on first use), with helpers that create a TimerTask, add it and return it.
    /// </summary>
    public class Scheduler : ScheduleManagerBase
    {
        private static Scheduler s_instance;
        private static int s_taskCount = 0;

        void Awake()
        {
            if (s_instance == null)
            {
                s_instance = this;
            }
        }

        public static Scheduler Instance()
        {
            if (s_instance == null)
            {
                var go = new UnityEngine.GameObject("Scheduler");
                UnityEngine.Object.DontDestroyOnLoad(go);
                s_instance = go.AddComponent<Scheduler>();
            }
            return s_instance;
        }

        private static string TaskId(string id)
        {
            return id ?? "SchedulerTask_" + (++s_taskCount);
        }

        private static TimerTask Add(TimerTask task)
        {
            Instance().ScheduleTask(task);
            return task;
        }

        /// <summary> Calls back once at due (local time). </summary>
        public static TimerTask ScheduleTask(DateTime due, object data, OnTaskComplete callback, string id = null)
        {
            return Add(new TimerTask(TaskId(id), due, DateTime.Now, 0, callback, data));
        }

        public static TimerTask ScheduleTask(DateTime due, DateTime start, double startTimeMillesecondOffset, object data = null, OnTaskComplete callback = null)
        {
            return Add(new TimerTask(TaskId(null), due, start, startTimeMillesecondOffset, callback, data));
        }

        /// <summary> Calls back every interval milliseconds and once more at due. </summary>
        public static TimerTask ScheduleIntervalTask(DateTime due, DateTime start, double startTimeMillesecondOffset, double interval, object data, OnTaskComplete callback, string id = null)
        {
            return Add(new TimerTask(TaskId(id), due, start, startTimeMillesecondOffset, callback, data, interval));
        }

        /// <summary> Calls back every interval milliseconds until the task is cancelled. </summary>
        public static TimerTask ScheduleNeverEndingTask(double startTimeMillesecondOffset, double interval, object data, OnTaskComplete callback, string id = null)
        {
            return Add(new TimerTask(TaskId(id), startTimeMillesecondOffset, callback, data, interval));
        }
    }
}
