/*
 * Runs timed tasks once per frame. ScheduleTask queues a task, and the next Update merges the
 * queue into taskList by ID. Each Update measures the milliseconds of wall-clock time since the
 * previous one and subtracts them from every unpaused task. It invokes callbacks for expired
 * one-shot tasks and for tasks whose repeating intervals come due, then removes tasks that are
 * complete or canceled. Start or ResetTime sets the time baseline that the first Update measures
 * from.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GameUtils
{
    public class ScheduleManagerBase : MonoBehaviour
    {
        /// <summary>
        /// Keyed by task ID, so a later task scheduled with the same ID replaces the earlier one.
        /// </summary>
        public Dictionary<string, ITask> taskList = new Dictionary<string, ITask>();

        private const string TAG = "TIMER";

        /// <summary>
        /// Holds scheduled tasks until the start of the next Update.
        /// </summary>
        private readonly List<ITask> addList = new List<ITask>();
        /// <summary>
        /// Collects IDs during the Update pass and deletes them only after the loop ends.
        /// </summary>
        private readonly List<string> removeList = new List<string>();

        /// <summary>
        /// Milliseconds between the previous Update and the current one.
        /// </summary>
        private double elapsedTime = 0;
        /// <summary>
        /// Wall-clock milliseconds at the last Update or ResetTime, and 0 until one of them runs.
        /// </summary>
        private double time = 0;

        public virtual bool ScheduleTask(ITask task)
        {
            var timeRemaining = task.TimeRemaining;

            // Never-ending tasks are queued without an expiry check, even when their time is
            // negative.
            if (task.NeverEnds)
            {
                addList.Add(task);
            }
            else
            {
                // A negative time fires the callback at once and the task is never queued, but
                // zero is queued and fires on the next Update.
                if (timeRemaining < 0)
                {
                    task.Complete = true;
                    task.Callback(task.GetData());
                    return false;
                }

                task.Complete = false;
                // The next Update takes off all the time since the last one, part of which went by
                // before this task was scheduled; that part is given back here.
                if (time > 0)
                {
                    // For example, if the last Update ran at 1000 ms and scheduling happens at
                    // 1016 ms, 16 is added.
                    task.TimeRemaining += DateTime.UtcNow.Ticks / (double)TimeSpan.TicksPerMillisecond - time;
                }

                addList.Add(task);
            }
            return true;
        }

        public virtual ITask GetTimer(string id)
        {
            ITask task = null;
            // Returns null for unknown IDs, and also for tasks scheduled since the last Update
            // because they are not merged yet.
            taskList.TryGetValue(id, out task);
            return task;
        }

        public virtual void Clear()
        {
            taskList.Clear();
            addList.Clear();
        }

        public virtual void FinishTimer(string id, bool sendFinishCallback = true)
        {
            ITask task = null;

            // Only marks the task, and the next Update removes it unless the task is paused.
            if (taskList.TryGetValue(id, out task))
            {
                if (sendFinishCallback)
                {
                    task.Callback(task.GetData());
                }
                task.Complete = true;
            }
        }

        public virtual void FinishTimer(ITask task, bool sendFinishCallback = true)
        {
            FinishTimer(task.ID(), sendFinishCallback);
        }

        // Use this for initialization
        public virtual void Start()
        {
            ResetTime();
        }

        public virtual void ResetTime()
        {
            time = DateTime.UtcNow.Ticks / (double)TimeSpan.TicksPerMillisecond;
        }

        // Update is called once per frame
        public virtual void Update()
        {
            foreach (var task in addList)
            {
                if (!taskList.ContainsKey(task.ID()))
                {
                    taskList.Add(task.ID(), task);
                }
                else
                {
                    taskList[task.ID()] = task;
                    Log.Warning("task " + task.ID() + " already in the task list - replaced");
                }
            }

            addList.Clear();

            elapsedTime = DateTime.UtcNow.Ticks / (double)TimeSpan.TicksPerMillisecond - time;

            // update task timeRemaining
            var enumerator = new List<KeyValuePair<string, ITask>>(taskList).GetEnumerator();
            while (enumerator.MoveNext())
            {
                var next = enumerator.Current;
                var task = next.Value;

                // Paused tasks lose no time and stay listed even when complete or canceled.
                if (task.Pause)
                {
                    continue;
                }
                else if (task.Canceled || task.Complete)
                {
                    removeList.Add(task.ID());
                    continue;
                }

                task.TimeRemaining = Math.Max(0, task.TimeRemaining - elapsedTime);

                if (!task.NeverEnds && task.TimeRemaining <= 0)
                {
                    // if this task is a one shot task remove it from the task list
                    task.Complete = true;
                    task.Callback(task.GetData());
                    removeList.Add(task.ID());
                }
                else
                {
                    // Fires at most one interval callback per Update, however many intervals have
                    // passed.
                    if (task.IntervalDuration > 0)
                    {
                        task.IntervalTime += elapsedTime;

                        if (task.IntervalTime > task.IntervalDuration)
                        {
                            // For example, duration 100 and accumulated 130 gives 30, so the
                            // overshoot counts toward the next interval.
                            task.IntervalTime = Math.Max(0, task.IntervalTime - task.IntervalDuration);
                            task.Callback(task.GetData());
                        }
                    }
                }
            }

            // remove any cancelled/completed/expired tasks
            foreach (var taskID in removeList)
            {
                // The ID may be gone if a callback cleared the list.
                if (taskList.ContainsKey(taskID))
                {
                    var task = taskList[taskID];
                    if (task.Complete || task.Canceled)
                    {
                        taskList.Remove(taskID);
                    }
                }
            }

            removeList.Clear();

            // The new baseline is taken after the callbacks, so time spent in them is not counted
            // by the next Update.
            time = DateTime.UtcNow.Ticks / (double)TimeSpan.TicksPerMillisecond;
        }
    }
}
