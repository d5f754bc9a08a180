/*
 * Runs queued work one item at a time in enqueue order by chaining each new task onto the last
 * one.
 */
using System;
using System.Threading.Tasks;

namespace OrbiterApp.Helpers
{
    public class SerialQueue
    {
        private readonly object _locker = new object();
        /// <summary>
        /// Only a weak reference is kept; once the last task is collected, the next item starts on
        /// its own with Task.Run.
        /// </summary>
        private WeakReference<Task> _lastTask;

        public Task Enqueue(Action action)
        {
            return Enqueue<object>(() =>
            {
                action();
                return null;
            });
        }

        public Task<T> Enqueue<T>(Func<T> function)
        {
            // The lock makes reading and replacing the last task one step, so two callers cannot
            // chain onto the same predecessor.
            lock (_locker)
            {
                Task previousTask = null;
                Task<T> task = null;
                if (_lastTask != null && _lastTask.TryGetTarget(out previousTask))
                {
                    // ContinueWith runs the function whether the previous task succeeded, failed
                    // or was cancelled.
                    task = previousTask.ContinueWith(_ => function());
                }
                else
                {
                    task = Task.Run(function);
                }
                _lastTask = new WeakReference<Task>(task);
                return task;
            }
        }
    }
}
