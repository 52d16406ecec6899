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
}
