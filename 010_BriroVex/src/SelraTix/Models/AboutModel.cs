/*
 * Exposes license details for display alongside a product name and version. Each license-based
 * property looks up the LicenseManager through DependencyManager and calls GetLicense on every
 * read, so nothing is cached here. A null license means no license: text properties fall back to
 * "Community", nullable ones return null, and the flags return false.
 */
using SelraTix.Commons;
using SelraTix.Licensing;

namespace SelraTix.Models;

public class AboutModel
{
    public AboutModel(string product, string version)
    {
        Product = product;
        Version = version;
    }

    public string Product { get; }
    public string Version { get; }

    /// <summary>
    /// Trial maps to "Trial"; Pro, Standard and Floating all map to "Professional"; SP maps to
    /// "Service Provider"; any other edition, or no license, falls through to "Community".
    /// </summary>
    public string LicenseEdition
    {
        get
        {
            License? license = DependencyManager.Find<LicenseManager>().GetLicense();
            if (license is not null)
            {
                switch (license.Edition)
                {
                    case Licensing.LicenseEdition.Trial:
                        return "Trial";
                    case Licensing.LicenseEdition.Pro:
                    case Licensing.LicenseEdition.Standard:
                    case Licensing.LicenseEdition.Floating:
                        return "Professional";
                    case Licensing.LicenseEdition.SP:
                        return "Service Provider";
                    default:
                        break;
                }
            }

            return "Community";
        }
    }

    public string LicenseType
    {
        get
        {
            License? license = DependencyManager.Find<LicenseManager>().GetLicense();
            if (license is null)
            {
                return "Community";
            }

            // Edition is checked before Type, so a trial license reports "Trial | Per-user"
            // whatever its Type is.
            switch (license.Edition)
            {
                case Licensing.LicenseEdition.Trial:
                    return "Trial | Per-user";
                default:
                    break;
            }

            switch (license.Type)
            {
                case Licensing.LicenseType.Perpetual:
                    return "Perpetual | Per-user";
                case Licensing.LicenseType.Subscription:
                    return "Subscription | Per-user";
                default:
                    break;
            }

            // Reached when Type is neither Perpetual nor Subscription, so a licensed user can
            // still read "Community" here.
            return "Community";
        }
    }

    public int? LicenseCount => DependencyManager.Find<LicenseManager>().GetLicense()?.LicenseCount;
    public string Company => DependencyManager.Find<LicenseManager>().GetLicense()?.Company ?? "Community";
    public string RegisteredTo => DependencyManager.Find<LicenseManager>().GetLicense()?.Email ?? "Community";
    public DateTime? ExpirationDate => DependencyManager.Find<LicenseManager>().GetLicense()?.ExpirationDate;

    public bool ShowSupportExpirationDate
    {
        get
        {
            License? license = DependencyManager.Find<LicenseManager>().GetLicense();
            if (license is null)
            {
                return false;
            }

            // Non-trial licenses show their expiration as a support date; for example, a Pro
            // license with no ExpirationDate shows neither date.
            if (license.Edition != Licensing.LicenseEdition.Trial && license.ExpirationDate.HasValue)
            {
                return true;
            }

            return false;
        }
    }

    public bool ShowTrialExpirationDate
    {
        get
        {
            License? license = DependencyManager.Find<LicenseManager>().GetLicense();
            if (license is null)
            {
                return false;
            }

            // Requires the Trial edition where the support flag excludes it, so at most one of the
            // two flags is true for a given license.
            return license.Edition == Licensing.LicenseEdition.Trial && license.ExpirationDate.HasValue;
        }
    }

    public bool IsLicensed => DependencyManager.Find<LicenseManager>().GetLicense() is not null;
}
