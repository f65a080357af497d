/*
 * Defines the job contract and a fixed pool of workers built in the constructor. Start and Stop
 * reach every worker, and QueueJob gives jobs to the workers in turn.
 */
using System;
using System.Threading;

namespace GameUtils
{
    public interface IJob
    {
        void Execute();
    }
    public delegate void WaitCallback(object threadContext);

    public class ThreadManager
    {
        private JobProcessor[] m_processes = new JobProcessor[0];
        private int m_threadCount = 0;
        private int m_enqueIndex = 0;

        public ThreadManager(int threads, ThreadPriority priority)
        {
            int maxCount = Math.Max(Environment.ProcessorCount - 1, 1);
            m_threadCount = threads;
            m_processes = new JobProcessor[threads];
            int core = 0;
            for (int i = 0; i < threads; ++i)
            {
                // With 4 processors maxCount is 3, so four workers get masks 2, 4, 8 and 2.
                int affinity = 1 << (core + 1); //1 core For main thread
                core = (core + 1) % maxCount;
                m_processes[i] = new JobProcessor(m_id++, priority, affinity);
            }
        }

        public void Start()
        {
            for (int i = 0; i < m_threadCount; ++i)
            {
                m_processes[i].Start();
            }
        }

        public void Stop()
        {
            for (int i = 0; i < m_threadCount; ++i)
            {
                m_processes[i].Stop();
            }
        }

        public void QueueJob(WaitCallback callback, object context)
        {
            m_processes[m_enqueIndex].Enqueue(new Job(callback, context));
            // With three workers, jobs go to indices 0, 1, 2, then 0 again.
            m_enqueIndex = (++m_enqueIndex) % m_threadCount;
        }

        /// <summary>
        /// Static, so worker ids stay unique across all ThreadManager instances.
        /// </summary>
        private static int m_id = 0;
    }
}
