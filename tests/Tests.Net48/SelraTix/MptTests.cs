/*
 * Runs Program.Main of mpt with the console redirected to a StringWriter. It checks that no
 * arguments print usage, that help lists the commands, and that an unknown command prints an error
 * pointing to help.
 */
using System;
using System.IO;
using SelraTix.Toolbox.CL;
using Xunit;

namespace Tests.SelraTix
{
    public class MptTests
    {
        [Theory]
        [InlineData("", "   mpt intunewin-extract [path] -waitOnError")]
        [InlineData("help", "Available commands:")]
        [InlineData("bogus", "ERROR Unsupported command \"bogus\". See \"mpt help\".")]
        public void AnswersTheCommandLine(string commandLine, string expected)
        {
            var output = new StringWriter();
            var console = Console.Out;
            Console.SetOut(output);
            try
            {
                Program.Main(commandLine.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries));
            }
            finally
            {
                // The console is restored in finally so that a throwing Main does not leave later
                // tests writing into this writer.
                Console.SetOut(console);
            }

            Assert.Contains(expected, output.ToString());
        }
    }
}
