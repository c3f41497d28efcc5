/*
 * Lock blocks until UnLock signals the auto-reset event. The event frees one wait per signal and
 * keeps an early signal for the next Lock.
 */
using System.Threading;

namespace GALMENIX
{
    public class ClsLock
    {
        internal readonly AutoResetEvent @lock;

        internal ClsLock()
        {
            @lock = new AutoResetEvent(false);
        }

        internal virtual void Lock()
        {
            @lock.WaitOne();
        }

        internal virtual void UnLock()
        {
            @lock.Set();
        }
    }
}
