using Microsoft.UI.Dispatching;

namespace SelraTix.WinUI.Commons;

/// <summary>
/// The UI thread's synchronization context: continuations after an await go back to the window's
/// dispatcher queue, also where WinUI left no context (after a dialog or a picker returned).
/// </summary>
public class SynchronizationContextFixup : SynchronizationContext
{
    private readonly DispatcherQueue _dispatcherQueue;

    public SynchronizationContextFixup(DispatcherQueue dispatcherQueue)
    {
        _dispatcherQueue = dispatcherQueue;
    }

    public override void Post(SendOrPostCallback d, object state)
    {
        _dispatcherQueue.TryEnqueue(() => d(state));
    }

    public override void Send(SendOrPostCallback d, object state)
    {
        if (_dispatcherQueue.HasThreadAccess)
        {
            d(state);
            return;
        }

        using var done = new ManualResetEventSlim();
        Exception error = null;
        _dispatcherQueue.TryEnqueue(() =>
        {
            try { d(state); }
            catch (Exception e) { error = e; }
            finally { done.Set(); }
        });
        done.Wait();
        if (error != null) throw error;
    }

    public override SynchronizationContext CreateCopy() => new SynchronizationContextFixup(_dispatcherQueue);
}
