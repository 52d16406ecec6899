/*
 * Activates a license from the command line. It reads the -LicenseKey and -Email values, picks a
 * per-user or all-users license file location, and has the LicenseManager validate and create the
 * license. If the result is not valid, it logs the reason.
 */
namespace BriroVexCL
{
    using SelraTix.CLBase;
    using SelraTix.Commons;
    using SelraTix.Licensing;
    using SelraTix.Logging;
    using BriroVex;

    public class ActivateLicenseCommand : CLCommand
    {
        private static readonly CommandLineArg EmailParam = new CommandLineArg("-Email");
        private static readonly CommandLineArg LicenseKeyParam = new CommandLineArg("-LicenseKey");
        private static readonly CommandLineArg AllUsersParam = new CommandLineArg("-AllUsers");

        public override string[] Commands => new[] { "activate" };

        public override void Execute(string[] args)
        {
            if (args.IsEmpty())
            {
                throw new UnsupportedCLArgException("No input parameters were provided.");
            }

            LicenseManager licenseManager = DependencyManager.Find<LicenseManager>();
            licenseManager.ValidateAndCreateLicense(GetParamValue(args, LicenseKeyParam), GetParamValue(args, EmailParam), this.GetLicensePath(args));

            // A failed activation is only logged, not thrown, so the command returns normally even
            // when no valid license was produced.
            if (licenseManager.LastValidationAttempt.License == null || licenseManager.LastValidationAttempt?.Status != LicenseStatus.VALID)
            {
                Logger.Error("License activation failed. Reason: " + licenseManager.LastValidationAttempt.ValidationMsg);
            }
        }

        private string GetLicensePath(string[] args)
        {
            // -AllUsers is a presence-only flag with no value; only its presence switches from the
            // per-user AppData path to the base license path.
            if (!ContainsParam(args, AllUsersParam))
            {
                // By default store license in user app data location
                return DependencyManager.Find<MrpFilesAndDirectories>().AppDataLicensePath;
            }

            return DependencyManager.Find<MrpFilesAndDirectories>().BaseLicenseFilePath;
        }
    }
}
