namespace SelraTix.Licensing
{
    /// <summary>
    /// One rule that a licence read from a valid key must pass.
    /// </summary>
    public interface ILicenseValidator
    {
        LicenseStatus Validate(License license, LicenseValidationParams validationParams, out string validationMsg);
    }
}
