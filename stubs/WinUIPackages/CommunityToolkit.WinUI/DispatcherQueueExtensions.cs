// Stand-in for CommunityToolkit.WinUI.Extensions (not served here; the check build off Windows only).
using Microsoft.UI.Dispatching;

namespace CommunityToolkit.WinUI;

public static class DispatcherQueueExtensions
{
    /// <summary>
    /// Runs the action on the queue's thread; the task ends when it has run (or failed).
    /// </summary>
    public static Task EnqueueAsync(this DispatcherQueue dispatcher, Action function, DispatcherQueuePriority priority = DispatcherQueuePriority.Normal)
    {
        var done = new TaskCompletionSource();
        if (!dispatcher.TryEnqueue(priority, () =>
            {
                try
                {
                    function();
                    done.SetResult();
                }
                catch (Exception e)
                {
                    done.SetException(e);
                }
            }))
        {
            done.SetException(new InvalidOperationException("The dispatcher queue is shut down."));
        }

        return done.Task;
    }

    /// <summary>
    /// Runs the asynchronous function on the queue's thread; the task ends when its task ends.
    /// </summary>
    public static Task EnqueueAsync(this DispatcherQueue dispatcher, Func<Task> function, DispatcherQueuePriority priority = DispatcherQueuePriority.Normal)
    {
        var done = new TaskCompletionSource();
        if (!dispatcher.TryEnqueue(priority, async () =>
            {
                try
                {
                    await function();
                    done.SetResult();
                }
                catch (Exception e)
                {
                    done.SetException(e);
                }
            }))
        {
            done.SetException(new InvalidOperationException("The dispatcher queue is shut down."));
        }

        return done.Task;
    }

    /// <summary>
    /// Runs the action once the timer has not been restarted for the interval (a restart drops the earlier action).
    /// </summary>
    public static void Debounce(this DispatcherQueueTimer timer, Action action, TimeSpan interval)
    {
        timer.Stop();
        timer.IsRepeating = false;
        timer.Interval = interval;
        timer.Tick -= OnTick;
        timer.Tick += OnTick;
        PendingActions.AddOrUpdate(timer, action);
        timer.Start();
    }

    private static readonly System.Runtime.CompilerServices.ConditionalWeakTable<DispatcherQueueTimer, Action> PendingActions = new();

    private static void OnTick(DispatcherQueueTimer timer, object args)
    {
        timer.Stop();
        if (PendingActions.TryGetValue(timer, out Action action))
        {
            PendingActions.Remove(timer);
            action();
        }
    }
}
