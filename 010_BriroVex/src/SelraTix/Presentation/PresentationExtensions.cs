/*
 * Runs delegates on the dispatcher of the current WPF Application, which must exist when these are
 * called.
 */
using System;
using System.Windows;
using System.Windows.Threading;

namespace SelraTix.Presentation
{
    public static class PresentationExtensions
    {
        public static void RunOnUIThread(this Action action, DispatcherPriority priority = DispatcherPriority.Normal)
        {
            // On the UI thread the action runs inline; otherwise Invoke blocks the caller until it
            // finishes at the given priority.
            if (Application.Current.Dispatcher.CheckAccess())
            {
                action();
            }
            else
            {
                Application.Current.Dispatcher.Invoke(priority, new Action(() => action()));
            }
        }

        public static T RunOnUIThread<T>(this Func<T> action, DispatcherPriority priority = DispatcherPriority.Normal)
        {
            if (Application.Current.Dispatcher.CheckAccess())
            {
                return action();
            }
            // Dispatcher.Invoke returns the delegate's result as object, hence the cast.
            return (T)Application.Current.Dispatcher.Invoke(priority, action);
        }

        public static async System.Threading.Tasks.Task RunOnUIThreadAsync(this Action action, DispatcherPriority priority = DispatcherPriority.Normal)
        {
            // Always queues through BeginInvoke, even on the UI thread; awaiting the operation
            // completes after the action has run.
            await Application.Current.Dispatcher.BeginInvoke(priority, new Action(() => action()));
        }
    }
}
