namespace GameUtils
{
    using System;
    using UnityEngine;


    /// <summary> Represents a Task that can be added to the Scheduler </summary>
    public interface ITask
    {
        /// <summary> Unique id for the Task </summary>
        string ID();

        /// <summary> Should the Task be paused or unpaused. </summary>
        bool Pause { get;}

        /// <summary> Current total duration remaining for the entire task. </summary>
        double TimeRemaining { get; set; }

        /// <summary> Should this task execute forever with a timer. </summary>
        bool NeverEnds { get; }


        /// <summary> Declares the time that the task is due, usually for execution. </summary>
        DateTime DueTime();

        /// <summary> Declares the time that the task was started(added to the system). </summary>
        DateTime StartTime();


        /// <summary>
        /// Length of one execution interval, compared against IntervalTime.
        /// </summary>
        double IntervalDuration { get; }

        /// <summary> Returns the arbitrary value attached to this ITask. </summary>
        object GetData();

        /// <summary> How long this individual execution interval took. </summary>
        double IntervalTime { get; set; }

        /// <summary> Callback method to resume execution for specific tasks. </summary>
        /// <param name="data"> The parameter that would be applied to the callback. </param>
        void Callback(object data);

        /// <summary> Have all executions completed? </summary>
        bool Complete { get; set; }

        /// <summary> Has the Task been canceled? </summary>
        bool Canceled { get; set; }
    }

    /// <summary> Delegate for a single OnTaskComplete Event. </summary>
    /// <param name="data">The data associated with the ITask.</param>
    /// <param name="timer">The caller ITask instance</param>
    public delegate void OnTaskComplete(object data, ITask timer);
}
