/*
 * Two kinds of licence: Perpetual (0) and Subscription (1).
 */
namespace SelraTix.Licensing
{
    public enum LicenseType
    {
        Perpetual,
        Subscription
    }
}
