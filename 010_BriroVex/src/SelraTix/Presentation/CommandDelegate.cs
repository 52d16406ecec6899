/*
 * Adapts parameterless execute and can-execute delegates to the object-parameter base command by
 * wrapping them in lambdas that ignore the parameter.
 */
using System;

namespace SelraTix.Presentation
{
    public class CommandDelegate : CommandDelegate<object>
    {
        public CommandDelegate(Action executeMethod)
            : base(o => executeMethod())
        { }

        public CommandDelegate(Action executeMethod, Func<bool> canExecuteMethod)
            : base(o => executeMethod(), o => canExecuteMethod())
        { }
    }
}
