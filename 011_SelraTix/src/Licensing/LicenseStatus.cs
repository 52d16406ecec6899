/*
 * The outcome of a licence validator's check: INVALID (0) or VALID (1).
 */
namespace SelraTix.Licensing
{
    public enum LicenseStatus
    {
        INVALID,
        VALID
    }
}
