/*
 * Empty message sent through the messenger once a license has been activated.
 */
namespace GarvoMex.UI.Settings;

internal class LicenseActivatedMessage
{
}
