/*
 * A command over an execute delegate and an optional can-execute delegate that take the command
 * parameter as T (null, or a value of another type such as XAML's "True", is converted first).
 * CanExecuteChanged follows WPF's CommandManager, so bound controls requery on input.
 */
using System;
using System.ComponentModel;
using System.Windows.Input;

namespace SelraTix.Presentation
{
    public class CommandDelegate<T> : ICommand
    {
        private readonly Action<T> _executeMethod;
        private readonly Func<T, bool> _canExecuteMethod;

        public CommandDelegate(Action<T> executeMethod)
            : this(executeMethod, null)
        { }

        public CommandDelegate(Action<T> executeMethod, Func<T, bool> canExecuteMethod)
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
            return _canExecuteMethod == null || _canExecuteMethod(ToParameter(parameter));
        }

        public void Execute(object parameter)
        {
            _executeMethod(ToParameter(parameter));
        }

        internal static T ToParameter(object parameter)
        {
            if (parameter == null)
            {
                return default(T);
            }

            return parameter is T value ? value : (T)TypeDescriptor.GetConverter(typeof(T)).ConvertFrom(parameter);
        }
    }
}
