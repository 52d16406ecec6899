using System.Collections.Concurrent;
using SelraTix.Logging;

namespace GarvoMex.UI.PowerShell;

/// <summary>
/// A synchronized task scheduler that enables sequential execution of tasks on a background worker thread at a high level.
/// </summary>
public class SyncBackgroundTaskScheduler
{
    private readonly BlockingCollection<Func<Task>> _tasks;
    private readonly CancellationTokenSource _cts;
    private readonly Task _worker;

    /// <summary>
    /// Initializes a new instance of the <see cref="SyncBackgroundTaskScheduler"/> class.
    /// </summary>
    public SyncBackgroundTaskScheduler()
    {
        _tasks = [];

        _cts = new CancellationTokenSource();
        _worker = Task.Factory.StartNew(Worker, _cts.Token, TaskCreationOptions.LongRunning, TaskScheduler.Default).Unwrap();
    }

    /// <summary>
    /// Schedules a task for execution.
    /// </summary>
    /// <param name="task">The task to be scheduled.</param>
    public void Schedule(Func<Task> task)
    {
        _tasks.Add(task);
    }

    /// <summary>
    /// Stops the scheduler and prevents further tasks from being scheduled.
    /// </summary>
    public void Stop()
    {
        _cts.Cancel();

        _tasks.CompleteAdding();
        _worker.Wait();
    }

    /// <summary>
    /// Worker method that executes the scheduled tasks sequentially.
    /// </summary>
    private async Task Worker()
    {
        foreach (var task in _tasks.GetConsumingEnumerable())
        {
            try
            {
                await task();
            }
            catch (Exception e)
            {
                Logger.Error($"Scheduled task failed: {e.Message}", e);
            }
        }
    }
}
