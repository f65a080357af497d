/*
 * Tests ScheduleManagerBase, which the constructor builds fresh on its own GameObject for each
 * test. Task callbacks record each firing in m_fired as "id:data". Time passes through EngineLoop
 * frames, and the tests check firing, removal as seen through GetTimer, pausing, cancelling and
 * forced finishing.
 */
using System;
using System.Collections.Generic;
using GameUtils;
using UnityEngine;
using Xunit;

public class TimedTasksTests : EngineTest
{
    readonly ScheduleManagerBase m_scheduler;
    readonly List<string> m_fired = new List<string>();

    public TimedTasksTests()
    {
        m_scheduler = new GameObject("Scheduler").AddComponent<ScheduleManagerBase>();
    }

    TimerTask OneShot(string id, double dueMs)
    {
        DateTime now = DateTime.UtcNow;
        // The callback records the id joined with the data string the scheduler passes back.
        return new TimerTask(id, now.AddMilliseconds(dueMs), now, 0, (data, task) => m_fired.Add(id + ":" + data), "data");
    }

    [Fact]
    public void OneShotFiresOnceAndIntervalTaskRepeats()
    {
        Assert.True(m_scheduler.ScheduleTask(OneShot("once", 100)));
        // The 50 millisecond tick task stays registered after it fires, while the one-shot task is
        // removed once it has fired.
        var ticking = new TimerTask("tick", 0, (data, task) => m_fired.Add("tick"), null, 50);
        Assert.True(m_scheduler.ScheduleTask(ticking));

        EngineLoop.Run(0.05f);
        Assert.DoesNotContain("once:data", m_fired);
        // By 0.35 seconds the one-shot, due at 0.1, has fired exactly once and the tick task at
        // least twice.
        EngineLoop.Run(0.3f);

        Assert.Single(m_fired, "once:data");
        Assert.Null(m_scheduler.GetTimer("once"));
        Assert.True(m_fired.FindAll(f => f == "tick").Count >= 2);
        Assert.Same(ticking, m_scheduler.GetTimer("tick"));
    }

    [Fact]
    public void TaskScheduledBetweenFramesWaitsItsWholeTime()
    {
        EngineLoop.RunFrame();
        // The 100 ms sleep before scheduling falls into the next frame's time step. The empty
        // result shows it is not charged to the task, which has had only about 80 of its 150 ms.
        System.Threading.Thread.Sleep(100);
        m_scheduler.ScheduleTask(OneShot("due", 150));
        EngineLoop.RunFrame();
        System.Threading.Thread.Sleep(80);
        EngineLoop.RunFrame();
        Assert.Empty(m_fired);
    }

    [Fact]
    public void OverdueTaskFiresAtOnceAndIsNotQueued()
    {
        DateTime now = DateTime.UtcNow;
        var overdue = new TimerTask("late", now.AddSeconds(-1), now, 0, (data, task) => m_fired.Add("late"), null);

        // A task that is already due makes ScheduleTask return false; its callback runs at once
        // and it is never queued.
        Assert.False(m_scheduler.ScheduleTask(overdue));
        Assert.Equal(new[] { "late" }, m_fired);
        EngineLoop.RunFrame();
        Assert.Null(m_scheduler.GetTimer("late"));
    }

    [Fact]
    public void PausedTaskWaitsAndCancelledTaskIsDropped()
    {
        var paused = OneShot("paused", 50);
        var cancelled = OneShot("cancelled", 50);
        m_scheduler.ScheduleTask(paused);
        m_scheduler.ScheduleTask(cancelled);
        EngineLoop.RunFrame();
        // Pause and cancel are set after a frame has registered both tasks. The paused task stays
        // registered without firing, and the cancelled one is removed without firing.
        paused.Pause = true;
        cancelled.Canceled = true;

        EngineLoop.Run(0.15f);
        Assert.Empty(m_fired);
        Assert.Same(paused, m_scheduler.GetTimer("paused"));
        Assert.Null(m_scheduler.GetTimer("cancelled"));

        paused.Pause = false;
        // The 50 ms due time has already passed, so unpausing lets the task fire within 0.1
        // seconds.
        EngineLoop.Run(0.1f);
        Assert.Equal(new[] { "paused:data" }, m_fired);
    }

    [Fact]
    public void FinishTimerCallsBackAtOnce()
    {
        var task = OneShot("finish", 100);
        m_scheduler.ScheduleTask(task);
        EngineLoop.RunFrame();

        // FinishTimer runs the callback at once and marks the task Complete, and the task neither
        // fires again nor stays registered. Finishing a task that was never scheduled, with true,
        // records no firing.
        m_scheduler.FinishTimer("finish");
        Assert.Equal(new[] { "finish:data" }, m_fired);
        Assert.True(task.Complete);
        EngineLoop.Run(0.2f);
        Assert.Single(m_fired);
        Assert.Null(m_scheduler.GetTimer("finish"));

        m_scheduler.FinishTimer(OneShot("unknown", 10), true);
        Assert.Single(m_fired);
    }
}
