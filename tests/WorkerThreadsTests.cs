/*
 * Checks that ThreadManager runs queued jobs on its two named workers and stops running new jobs
 * after Stop.
 */
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;
using GameUtils;
using Xunit;

public class WorkerThreadsTests
{
    [Fact]
    public void QueuedJobsRunOnTheWorkersUntilStopped()
    {
        var manager = new ThreadManager(2, ThreadPriority.Normal);
        var threads = new ConcurrentDictionary<string, int>();
        int done = 0;
        manager.Start();
        for (int i = 0; i < 10; i++)
        {
            // Each job records its worker's name and adds its context, and contexts 0 to 9 sum to
            // 45.
            manager.QueueJob(context => { threads[Thread.CurrentThread.Name] = 1; Interlocked.Add(ref done, (int)context); }, i);
        }
        var watch = Stopwatch.StartNew();
        // Polls for up to 5 seconds rather than assuming when the workers finish.
        while (Volatile.Read(ref done) < 45 && watch.ElapsedMilliseconds < 5000)
        {
            Thread.Sleep(5);
        }
        Assert.Equal(45, done);
        Assert.Equal(2, threads.Count);
        Assert.All(threads.Keys, name => Assert.StartsWith("JALDALIX Thread ", name));

        manager.Stop();
        Thread.Sleep(50);
        // A job queued after Stop must not run, so done stays at 45.
        manager.QueueJob(context => Interlocked.Increment(ref done), null);
        Thread.Sleep(100);
        Assert.Equal(45, done);
    }
}
