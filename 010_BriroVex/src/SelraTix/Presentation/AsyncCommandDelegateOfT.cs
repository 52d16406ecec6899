/*
 * An async command over a delegate that returns a Task. Execute, as WPF calls it, does not wait:
 * an exception thrown by the delegate goes to the dispatcher, where the application's exception
 * handler gets it. ExecuteAsync lets view models run the command and wait for it.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace SelraTix.Presentation
{
    public class AsyncCommandDelegate<T> : IAsyncCommand
    {
        private readonly Func<T, Task> _executeMethod;
        private readonly Func<T, bool> _canExecuteMethod;

        public AsyncCommandDelegate(Func<T, Task> executeMethod)
            : this(executeMethod, null)
        { }

        public AsyncCommandDelegate(Func<T, Task> executeMethod, Func<T, bool> canExecuteMethod)
        {
            _executeMethod = executeMethod;
            _canExecuteMethod = canExecuteMethod;
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter)
        {
            return _canExecuteMethod == null || _canExecuteMethod(CommandDelegate<T>.ToParameter(parameter));
        }

        public async void Execute(object parameter)
        {
            await _executeMethod(CommandDelegate<T>.ToParameter(parameter));
        }

        public Task ExecuteAsync()
        {
            return _executeMethod(default(T));
        }
    }
}
