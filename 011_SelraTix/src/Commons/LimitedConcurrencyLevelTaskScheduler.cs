/*
 * Runs queued tasks on the thread pool with at most the given number of pool work items at a time.
 * QueueTask appends to a linked list and, while fewer workers than the limit are running, starts
 * another, and each worker then takes tasks from the front until the list is empty. The list and
 * the worker count are shared state, and every access to either holds the lock on _tasks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace SelraTix.Commons
{
    /// <summary>
    /// Task scheduler that runs at most the given number of tasks at once on the thread pool.
    /// </summary>
    public class LimitedConcurrencyLevelTaskScheduler : TaskScheduler
    {
        /// <summary>
        /// First in, first out; also the lock that guards _runningWorkers.
        /// </summary>
        private readonly LinkedList<Task> _tasks = new LinkedList<Task>();
        private readonly int _maxDegreeOfParallelism;
        /// <summary>
        /// Pool work items currently draining the queue; never above the limit.
        /// </summary>
        private int _runningWorkers;

        public LimitedConcurrencyLevelTaskScheduler(int maxDegreeOfParallelism)
        {
            // With a limit below 1, no worker could ever start.
            if (maxDegreeOfParallelism < 1)
            {
                throw new ArgumentOutOfRangeException(nameof(maxDegreeOfParallelism));
            }

            _maxDegreeOfParallelism = maxDegreeOfParallelism;
        }

        /// <summary>
        /// True while tasks are queued or running.
        /// </summary>
        public bool IsProcessing
        {
            get
            {
                lock (_tasks)
                {
                    // A worker counts while it runs a task, even when the list is already empty.
                    return _runningWorkers > 0 || _tasks.Count > 0;
                }
            }
        }

        public override int MaximumConcurrencyLevel => _maxDegreeOfParallelism;

        protected override void QueueTask(Task task)
        {
            lock (_tasks)
            {
                _tasks.AddLast(task);
                // At the limit, a running worker picks the task up in its loop.
                if (_runningWorkers < _maxDegreeOfParallelism)
                {
                    _runningWorkers++;
                    ThreadPool.UnsafeQueueUserWorkItem(_ => RunQueuedTasks(), null);
                }
            }
        }

        protected override bool TryExecuteTaskInline(Task task, bool taskWasPreviouslyQueued)
        {
            // A queued task runs inline only if it can still be taken out of the list, so no
            // worker runs it as well.
            if (taskWasPreviouslyQueued && !TryDequeue(task))
            {
                return false;
            }

            // Inline runs use the caller's thread and are not counted in _runningWorkers.
            return TryExecuteTask(task);
        }

        protected override bool TryDequeue(Task task)
        {
            lock (_tasks)
            {
                return _tasks.Remove(task);
            }
        }

        protected override IEnumerable<Task> GetScheduledTasks()
        {
            lock (_tasks)
            {
                return _tasks.ToArray();
            }
        }

        private void RunQueuedTasks()
        {
            while (true)
            {
                Task task;
                lock (_tasks)
                {
                    if (_tasks.Count == 0)
                    {
                        // The count drops under the same lock as the emptiness check, so a task
                        // queued just after this starts a new worker.
                        _runningWorkers--;
                        return;
                    }

                    task = _tasks.First.Value;
                    _tasks.RemoveFirst();
                }

                // Runs outside the lock so other tasks can be queued meanwhile.
                TryExecuteTask(task);
            }
        }
    }
}
