/*
 * Checks that CommandLineExecutor routes a split command line to its one registered command, whose
 * Execute reads named values through GetParamValue and ContainsParam. The cases show that command
 * words and argument names match without regard to case and that a default fills an absent value.
 * They also show that a missing argument, a missing value or an unknown command each raise
 * UnsupportedCLArgException with a fixed message.
 */
using System;
using SelraTix.CLBase;
using Xunit;

namespace Tests.SelraTix
{
    public class CLBaseTests
    {
        private class ParamCommand : CLCommand
        {
            public static readonly CommandLineArg Email = new CommandLineArg("-Email");
            /// <summary>
            /// The factory supplies "300" when -CabSize is absent, which is what the first
            /// ParsesNamedArguments case expects.
            /// </summary>
            public static readonly CommandLineArg Size = new CommandLineArg("-CabSize", () => "300");
            public string Result;

            public override string[] Commands => new[] { "activate" };

            public override void Execute(string[] args)
            {
                // Joining the three readings with | lets one string assertion cover the given
                // value, the default and the flag at once.
                Result = GetParamValue(args, Email) + "|" + GetParamValue(args, Size) + "|" + ContainsParam(args, new CommandLineArg("-AllUsers"));
            }
        }

        [Theory]
        [InlineData("activate -email a@b.c", "a@b.c|300|False")]
        [InlineData("ACTIVATE -Email a@b.c -cabsize 10 -allusers", "a@b.c|10|True")]
        public void ParsesNamedArguments(string commandLine, string expected)
        {
            var command = new ParamCommand();
            new CommandLineExecutor(new ICLCommand[] { command }).Execute(commandLine.Split(' '));
            Assert.Equal(expected, command.Result);
        }

        [Theory]
        [InlineData("activate", "-Email argument is missing")]
        [InlineData("activate -Email", "-Email argument value is missing")]
        [InlineData("capture x", "Unsupported command \"capture\".")]
        public void RefusesWrongCommandLines(string commandLine, string message)
        {
            var executor = new CommandLineExecutor(new ICLCommand[] { new ParamCommand() });
            var ex = Assert.Throws<UnsupportedCLArgException>(() => executor.Execute(commandLine.Split(' ')));
            Assert.Equal(message, ex.Message);
        }
    }
}
