/*
 * A concrete timer task that adds nothing to its base; it offers a parameterless constructor and
 * two constructors that pass every argument unchanged to the base.
 */
using System;
using GameUtils;

public class TimerTask : TimerTaskBase
{
    public TimerTask()
    {

    }


    public TimerTask(string id, DateTime due, DateTime start, double startTimeMillesecondOffset, OnTaskComplete callback, object data, double interval = -1.0)
        : base(id, due, start, startTimeMillesecondOffset, callback, data, interval)
    {

    }

    public TimerTask(string id, double startTimeMillesecondOffset, OnTaskComplete callback, object data, double interval = -1.0)
        : base(id, startTimeMillesecondOffset, callback, data, interval)
    {

    }
}
