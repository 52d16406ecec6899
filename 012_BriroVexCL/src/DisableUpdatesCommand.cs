/*
 * Handles the DisableUpdates command by parsing a true/false value and storing it in the
 * application settings config.
 */
namespace BriroVexCL
{
    using SelraTix.CLBase;
    using SelraTix.Commons;
    using BriroVex.Config;

    public class DisableUpdatesCommand : CLCommand
    {
        private static readonly CommandLineArg AllUsersParam = new CommandLineArg("-allUsers");

        public override string[] Commands => new[] { "DisableUpdates" };

        public override void Execute(string[] args)
        {
            // The value is the second argument; bool.TryParse accepts true or false in any letter
            // case, and anything else, or a missing value, raises the usage error.
            if (args.Length < 2 || !bool.TryParse(args[1], out bool disableUpdates))
            {
                throw new UnsupportedCLArgException("DisableUpdates takes true or false.");
            }

            // The user's settings, or with -allUsers the application's (every user's)
            DependencyManager.Find<MrpAppSettingsConfig>().SetDisableUpdates(disableUpdates, ContainsParam(args, AllUsersParam));
        }
    }
}
