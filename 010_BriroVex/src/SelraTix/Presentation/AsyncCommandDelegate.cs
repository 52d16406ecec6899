/*
 * Parameterless async command: both delegates are wrapped to ignore the base's object argument.
 */
using System;
using System.Threading.Tasks;

namespace SelraTix.Presentation
{
    public class AsyncCommandDelegate : AsyncCommandDelegate<object>
    {
        public AsyncCommandDelegate(Func<Task> executeMethod) : base(o => executeMethod()) { }
        public AsyncCommandDelegate(Func<Task> executeMethod, Func<bool> canExecuteMethod) : base(o => executeMethod(), o => canExecuteMethod()) { }
    }
}
