using System;

namespace SelraTix.CLBase
{
    /// <summary>
    /// A named command-line argument, with a value supplier for when it is not given.
    /// </summary>
    public class CommandLineArg
    {
        public CommandLineArg(string argName)
            : this(argName, null)
        {
        }

        public CommandLineArg(string argName, Func<string> defaultValueSupplier)
        {
            ArgName = argName;
            DefaultValueSupplier = defaultValueSupplier;
        }

        public string ArgName { get; }

        public Func<string> DefaultValueSupplier { get; }
    }
}
