using System;

namespace SelraTix.CLBase
{
    /// <summary>
    /// A command whose arguments are named: "-Name value" pairs and "-Flag" switches, names
    /// matched case-insensitively.
    /// </summary>
    public abstract class CLCommand : ICLCommand
    {
        public abstract string[] Commands { get; }

        public abstract void Execute(string[] args);

        /// <summary>
        /// The value after the argument's name; without the name, the argument's default value.
        /// </summary>
        /// <exception cref="UnsupportedCLArgException">The name is missing and there is no default, or the value is missing.</exception>
        protected string GetParamValue(string[] args, CommandLineArg param)
        {
            var index = Array.FindIndex(args, arg => IsParam(arg, param));
            if (index < 0)
            {
                if (param.DefaultValueSupplier == null)
                {
                    throw new UnsupportedCLArgException(param.ArgName + " argument is missing");
                }

                return param.DefaultValueSupplier();
            }

            if (index + 1 >= args.Length || string.IsNullOrEmpty(args[index + 1]))
            {
                throw new UnsupportedCLArgException(param.ArgName + " argument value is missing");
            }

            return args[index + 1];
        }

        protected bool ContainsParam(string[] args, CommandLineArg param)
        {
            return Array.Exists(args, arg => IsParam(arg, param));
        }

        private static bool IsParam(string arg, CommandLineArg param)
        {
            return string.Equals(arg, param.ArgName, StringComparison.OrdinalIgnoreCase);
        }
    }
}
