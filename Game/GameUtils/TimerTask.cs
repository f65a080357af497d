using System;
using System.Collections.Generic;


namespace GameUtils
{
    /// TimerTaskBase is used as a base class that can be extended to create a
    /// custom timer task.
    public class TimerTaskBase : ITask
    {
        public string id;
        private DateTime due;
        private DateTime start;
        private double timeRemaining;
        private double duration;
        public object data;
        /// <summary>
        /// −1 is the value used when no interval is given.
        /// </summary>
        private double intervalDuration = -1;
        private double interval = 0;

        private bool completed = false;
		private bool canceled = false;
        private bool paused = false;
        private bool neverEnds = false;

        public Dictionary<string, OnTaskComplete> callback = new Dictionary<string, OnTaskComplete>();

        public TimerTaskBase()
		{
			// The default id uses the hash code, and the callback dictionary stays empty.
			id = "AnnonymousTimer_"+GetHashCode();
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="TimerTaskBase"/> class.
		/// </summary>
		/// <param name="id">Identifier.</param>
		/// <param name="due">Due.</param>
		/// <param name="start">Start.</param>
		/// <param name="startTimeMillesecondOffset">Start time millesecond offset.</param>
		/// <param name="callback">Callback.</param>
		/// <param name="data">Data.</param>
		/// <param name="intervalDuration">Interval duration.</param>
        public TimerTaskBase(string id, DateTime due, DateTime start, double startTimeMillesecondOffset, OnTaskComplete callback,
                             object data, double intervalDuration = -1)
        {
            this.id = id;
            this.due = due;
            this.start = start;
            this.intervalDuration = intervalDuration;
			if(callback != null)
			{
				// Callbacks are keyed by id. Dictionary.Add throws on a duplicate key, so further
				// handlers need keys other than this id. A null callback is skipped.
				this.callback.Add(id, callback);
			}
            this.data = data;

            // Duration is due − start in milliseconds, and zero is logged but still accepted.
            duration = this.due.Subtract(this.start).TotalMilliseconds;
			if(duration == 0)
			{
				Log.Warning("Duration is 0");
			}

            // The offset counts as time already elapsed, e.g. due − start of 10000 ms with offset
            // 2500 leaves 7500 ms.
            timeRemaining = this.due.Subtract(this.start + TimeSpan.FromMilliseconds( startTimeMillesecondOffset ) ).TotalMilliseconds;
			if(double.IsInfinity(timeRemaining))
			{
				Log.Error("Time remaining is infinite");
			}
        }

        /// <summary>
        /// For an endless task, due stays default(DateTime), duration and timeRemaining stay 0, and
        /// the offset is kept as IntervalTime rather than as time remaining.
        /// </summary>
        public TimerTaskBase(string id, double startTimeMillesecondOffset, OnTaskComplete callback, object data, double intervalDuration = -1)
        {
            this.id = id;
            neverEnds = true;
            start = DateTime.UtcNow;
            this.intervalDuration = intervalDuration;
			if(callback != null)
			{
            	this.callback.Add(id, callback);
			}
            this.data = data;
            interval = startTimeMillesecondOffset;
        }

		/// <summary>
		/// Gets the identifier.
		/// </summary>
		/// <returns>The identifier.</returns>
        public virtual string ID()
        {
            return id;
        }
		/// <summary>
		/// Gets or sets a value indicating whether this <see cref="TimerTaskBase"/> pause.
		/// </summary>
		/// <value><c>true</c> if pause; otherwise, <c>false</c>.</value>
        public virtual bool Pause
        {
            get
            {
                return paused;
            }
            // Only the flag is stored, and no time is adjusted here.
            set
            {
                paused = value;
            }
        }
		/// <summary>
		/// Gets or sets the time remaining.
		/// </summary>
		/// <value>The time remaining.</value>
        public virtual double TimeRemaining
        {
            get
            {
                return timeRemaining;
            }
            set
            {
				// NaN or infinity is logged and stored as 0, so timeRemaining stays finite.
				if(double.IsNaN(value) || double.IsInfinity(value))
				{
					Log.Error("NAN or INF");
					timeRemaining = 0;
				}
				else
				{
	                timeRemaining = value;
				}
            }
        }
		/// <summary>
		/// Gets a value indicating whether this <see cref="TimerTaskBase"/> never ends.
		/// </summary>
		/// <value><c>true</c> if never ends; otherwise, <c>false</c>.</value>
        public virtual bool NeverEnds
        {
            get
            {
                return neverEnds;
            }
        }
		/// <summary>
		/// Gets or sets the duration.
		/// </summary>
		/// <value>The duration.</value>
        public virtual double Duration
        {
            get
            {
                return duration;
            }
            // Setting Duration moves neither due nor timeRemaining.
            set
            {
                duration = value;
            }
        }
		/// <summary>
		/// Gets the due time.
		/// </summary>
		/// <returns>The time.</returns>
        public virtual DateTime DueTime()
        {
            return due;
        }
		/// <summary>
		/// Gets the start time.
		/// </summary>
		/// <returns>The time.</returns>
        public virtual DateTime StartTime()
        {
            return start;
        }
		/// <summary>
		/// Gets the duration of the interval.
		/// </summary>
		/// <value>The duration of the interval.</value>
        public virtual double IntervalDuration
        {
            get
            {
                return intervalDuration;
            }
        }
		/// <summary>
		/// Gets or sets the time of the interval.
		/// </summary>
		/// <value>The time of the interval.</value>
        public double IntervalTime
        {
            get
            {
                return interval;
            }
            set
            {
                interval = value;
            }
        }
        /// <summary>
        /// Gets the task data set upon creation
        /// </summary>
        public virtual object GetData()
        {
            return data;
        }

        /// <summary>
        /// Callback
        /// </summary>
		/// <param name="data">Data.</param>
		public virtual void Callback(object data)
        {
			if( callback != null )
			{
				// Handlers get the argument data, not the stored field. Dictionary order is not
				// guaranteed, and a handler that adds or removes entries in callback during this
				// loop makes the enumeration throw.
				foreach( OnTaskComplete c in callback.Values )
				{
					c.Invoke(data, this);
				}
			}
        }
		/// <summary>
		/// Gets or sets a value indicating whether <see cref="TimerTaskBase"/> is complete.
		/// </summary>
		/// <value><c>true</c> if complete; otherwise, <c>false</c>.</value>
        public bool Complete
        {
            get
            {
                return completed;
            }
            set
            {
                completed = value;
            }
        }
		/// <summary>
		/// Gets or sets a value indicating whether <see cref="TimerTaskBase"/> is canceled.
		/// </summary>
		/// <value><c>true</c> if canceled; otherwise, <c>false</c>.</value>
		public bool Canceled
		{
			get
			{
				return canceled;
			}
			set
			{
				canceled = value;
			}
		}
    }
}
