/*
 * Runs every queued task on a single background thread in the STA apartment, in the order the
 * tasks were queued. Instance creates the scheduler lazily and keeps only a weak reference to it.
 * After the scheduler is collected, the finalizer closes the queue, and the worker finishes the
 * remaining items, exits and disposes the collection. The next read of Instance then builds a new
 * scheduler with a new thread.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace CloudStorageService.DesktopExtension
{
    /// <summary>
    ///  STATaskScheduler
    /// </summary>
    internal class STATaskScheduler : TaskScheduler
    {
        /// <summary>
        ///  Use a WeakReference to store the TaskScheduler instance
        /// </summary>
        private static readonly WeakReference _weakInstance = new WeakReference(null);
        private readonly BlockingCollection<Action> _tasks = new BlockingCollection<Action>();
        private readonly Thread _workerThread;

        /// <summary>
        ///  Singleton TaskScheduler
        /// </summary>
        public static TaskScheduler Instance
        {
            get
            {
                TaskScheduler instance = _weakInstance.Target as TaskScheduler;
                if (null == instance)
                {
                    // The second check inside the lock means two racing threads still create only
                    // one scheduler.
                    lock (_weakInstance)
                    {
                        instance = _weakInstance.Target as TaskScheduler;
                        if (null == instance)
                        {
                            _weakInstance.Target = instance = new STATaskScheduler();
                        }
                    }
                }
                return instance;
            }
        }

        private STATaskScheduler()
        {
            _workerThread = new Thread(ThreadWorker);
            _workerThread.Name = "STATaskScheduler";
            _workerThread.IsBackground = true;
            _workerThread.SetApartmentState(ApartmentState.STA);
            // The thread receives only the collection, not the scheduler, so the running worker
            // does not by itself keep the scheduler reachable.
            _workerThread.Start(_tasks);
        }

        ~STATaskScheduler()
        {
            _tasks.CompleteAdding();
        }

        protected override IEnumerable<Task> GetScheduledTasks()
        {
            return null;
        }

        protected override void QueueTask(Task task)
        {
            _tasks.Add(() => TryExecuteTask(task));
        }


        protected override bool TryExecuteTaskInline(Task task, bool taskWasPreviouslyQueued)
        {
            // Inlining is refused on any other thread, so a task waited on elsewhere still runs on
            // the STA thread.
            return Thread.CurrentThread == _workerThread ? TryExecuteTask(task) : false;
        }

        private static void ThreadWorker(object state)
        {
            var tasks = (BlockingCollection<Action>) state;

            // This blocks while the queue is empty. The loop ends only after CompleteAdding has
            // been called and every queued item has run.
            foreach (var item in tasks.GetConsumingEnumerable())
            {
                item();
            }

            tasks.Dispose();
        }
    }
}
