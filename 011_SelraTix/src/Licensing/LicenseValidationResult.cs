/*
 * Immutable outcome of a validation. The validator and manager here set License only when Status
 * is VALID, and LicenseKey carries the key as given, before spaces and line breaks are stripped.
 */
namespace SelraTix.Licensing
{
    public class LicenseValidationResult
    {
        public LicenseValidationResult(License license, LicenseStatus status, string validationMsg, string licenseKey)
        {
            License = license;
            Status = status;
            ValidationMsg = validationMsg;
            LicenseKey = licenseKey;
        }

        public License License { get; }

        public LicenseStatus Status { get; }

        public string ValidationMsg { get; }

        public string LicenseKey { get; }
    }
}
