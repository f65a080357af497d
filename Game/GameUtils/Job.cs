/*
 * Wraps a callback and its context object so that a worker thread can run them later through
 * IJob.Execute.
 */
using System.Threading;

namespace GameUtils
{
    public class Job : IJob
    {
        private object m_context;
        private WaitCallback m_callback;
        public Job(WaitCallback callback, object context)
        {
            m_callback = callback;
            m_context = context;
        }
        public void Execute()
        {
            m_callback.Invoke(m_context);
        }
    }
}
