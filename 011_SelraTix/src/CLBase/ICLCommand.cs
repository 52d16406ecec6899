namespace SelraTix.CLBase
{
    /// <summary>
    /// A command of a command-line program.
    /// </summary>
    public interface ICLCommand
    {
        /// <summary>
        /// The names (first argument) that start this command.
        /// </summary>
        string[] Commands { get; }

        /// <summary>
        /// Runs the command; args holds the whole command line, the command's name first.
        /// </summary>
        void Execute(string[] args);
    }
}
