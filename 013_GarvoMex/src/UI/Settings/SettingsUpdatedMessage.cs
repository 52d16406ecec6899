/*
 * Carries the settings object plus the names of changed settings in a set, so duplicates collapse
 * and IsUpdated lookups are case-sensitive.
 */
using System.Collections.Immutable;
using SelraTix.Commons;

namespace GarvoMex.UI.Settings
{
    class SettingsUpdatedMessage(
        MwAppSettings settings,
        params string[] updatedSettings
    )
    {
        public MwAppSettings Settings { get; } = settings;

        private ImmutableHashSet<string> UpdatedSettings { get; } = [.. updatedSettings];

        public bool IsUpdated(string setting)
        {
            return this.UpdatedSettings.Contains(setting);
        }
    }
}
