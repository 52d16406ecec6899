/*
 * Picks one command by the first command-line argument and hands it the whole argument array, name
 * included; an unknown or missing name becomes an UnsupportedCLArgException.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SelraTix.CLBase
{
    /// <summary>
    /// Runs the command that the first argument names (case-insensitive).
    /// </summary>
    public class CommandLineExecutor
    {
        private readonly IEnumerable<ICLCommand> _commands;

        public CommandLineExecutor(IEnumerable<ICLCommand> commands)
        {
            _commands = commands;
        }

        /// <exception cref="UnsupportedCLArgException">No command has the name.</exception>
        public void Execute(string[] args)
        {
            // With no arguments the name is empty, which matches only a command that lists an
            // empty name.
            var name = args.Length > 0 ? args[0] : string.Empty;
            // When several commands list the same name, the first one in enumeration order wins.
            var command = _commands.FirstOrDefault(c => c.Commands.Contains(name, StringComparer.OrdinalIgnoreCase));
            if (command == null)
            {
                throw new UnsupportedCLArgException($"Unsupported command \"{name}\".");
            }

            command.Execute(args);
        }
    }
}
