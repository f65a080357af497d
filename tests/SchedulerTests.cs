using System;
using System.Collections.Generic;
using GameUtils;
using Xunit;

public class SchedulerTests : EngineTest
{
    [Fact]
    public void ScheduledTaskCallsBackOnceAtDueTime()
    {
        var calls = new List<object>();
        TimerTask task = Scheduler.ScheduleTask(DateTime.Now.AddMilliseconds(150), "data", (data, timer) => calls.Add(data));

        UnityEngine.EngineLoop.Run(0.05f);
        Assert.Empty(calls);
        UnityEngine.EngineLoop.Run(0.3f);
        Assert.Equal(new object[] { "data" }, calls);
        Assert.True(task.Complete);
        Assert.Null(Scheduler.Instance().GetTimer(task.ID()));
    }

    [Fact]
    public void NeverEndingTaskRepeatsUntilCancelled()
    {
        int calls = 0;
        Scheduler.ScheduleNeverEndingTask(0, 30, null, (data, timer) => { if (++calls == 3) { timer.Canceled = true; } });
        UnityEngine.EngineLoop.Run(0.5f);
        Assert.Equal(3, calls);
    }
}
