namespace GarvoMex.AppDeployToolkit.V3
{
    /// <summary>
    /// One v3 filter entry: @('Property', Value, 'MatchType').
    /// </summary>
    public class RemoveMsiUsingProductNameFilterScript
    {
        public RemoveMsiUsingProductNameFilterProperty? Property { get; set; }

        public RemoveMsiUsingProductNameFilterMatchType? MatchType { get; set; }

        /// <summary>
        /// The value; for Is64BitApplication the PowerShell literal $true or $false.
        /// </summary>
        public string Value { get; set; }

        public enum RemoveMsiUsingProductNameFilterProperty
        {
            DisplayName,
            DisplayVersion,
            Publisher,
            ProductCode,
            UninstallString,
            InstallSource,
            InstallLocation,
            InstallDate,
            Is64BitApplication
        }

        public enum RemoveMsiUsingProductNameFilterMatchType
        {
            Contains,
            Exact,
            RegEx,
            WildCard
        }
    }
}
