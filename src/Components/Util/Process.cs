using System.Threading;

namespace QuariNex.Components.Util
{
    /// <summary>
    /// Synchronisation helpers for work queued on other threads.
    /// </summary>
    public static class Process
    {
        /// <summary>
        /// Puts an unsignalled event into events[index] (resetting the one already there) and
        /// returns it; the worker sets it when done.
        /// </summary>
        public static ManualResetEvent CreateSyncEvent(ManualResetEvent[] events, int index)
        {
            lock (events)
            {
                if (events[index] == null)
                {
                    events[index] = new ManualResetEvent(false);
                }
                else
                {
                    events[index].Reset();
                }
                return events[index];
            }
        }

        /// <summary>
        /// Blocks until every event in events is set; empty slots are skipped.
        /// </summary>
        public static void SynchronizeEvents(ManualResetEvent[] events)
        {
            if (events == null)
            {
                return;
            }
            foreach (ManualResetEvent e in events)
            {
                if (e != null)
                {
                    e.WaitOne();
                }
            }
        }
    }
}
