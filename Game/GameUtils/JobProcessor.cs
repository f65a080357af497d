/*
 * Runs queued jobs one at a time on a dedicated thread. Enqueue adds a job under a lock, then
 * raises a counter. Run polls that counter, dequeues under the same lock, and runs the job outside
 * the lock. Start must be called before any job runs.
 */
using System.Collections.Generic;
using System.Threading;

namespace GameUtils
{
    public class JobProcessor
    {
        /// <summary>
        /// Volatile so the worker thread sees the write from Stop without taking a lock.
        /// </summary>
        private volatile bool m_run = true;
        private bool m_running;
        private Queue<IJob> m_jobQueue = new Queue<IJob>();
        private int m_enquedJobs;
        private System.Threading.Thread m_thread;
        private object m_lock = new object();

        private ThreadPriority m_threadPriority = ThreadPriority.Lowest;
        private int m_affinity = 1; //core 0 on cpu

        private int m_id = 0;

        public JobProcessor(int id, ThreadPriority priority, int affinity)
        {
            m_threadPriority = priority;
            m_affinity = affinity;
            m_id = id;
        }

        public void Start()
        {
            m_running = true;
            m_run = true;
            m_thread = new System.Threading.Thread(Run);
            m_thread.Name = "JALDALIX Thread " + m_id;
            m_thread.Priority = m_threadPriority;
            m_thread.TrySetApartmentState(ApartmentState.MTA);
            m_thread.Start();
        }
        public void Stop()
        {
            m_run = false;
            m_running = false;
        }

        public void Enqueue(IJob job)
        {
            lock (m_lock)
            {
                m_jobQueue.Enqueue(job);
            }
            // The count rises only after the job is in the queue, so a nonzero count means Dequeue
            // has an item.
            System.Threading.Interlocked.Increment(ref m_enquedJobs);
        }

        public void Run()
        {
            while (m_run)
            {
                // Reads the pending count atomically; nonzero means a job is waiting.
                if (System.Threading.Interlocked.CompareExchange(ref m_enquedJobs, m_enquedJobs, 0) != 0)
                {
                    IJob job = null;
                    lock (m_lock)
                    {
                        job = m_jobQueue.Dequeue();
                    }

                    if (job != null)
                    {
                        job.Execute();
                    }

                    System.Threading.Interlocked.Decrement(ref m_enquedJobs);
                }
                // Sleeps after every pass, so each loop iteration runs at most one job even when
                // many are waiting.
                System.Threading.Thread.Sleep(1);
            }

            Log.Info("Thread " + m_id + " done");
        }
    }
}
