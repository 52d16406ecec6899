namespace GarvoMex.AppDeployToolkit.V4
{
    /// <summary>
    /// One condition of a v4 filter script: $_.Property -operator Value.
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
            Equals,
            NotEquals,
            Like,
            NotLike,
            Match,
            NotMatch
        }
    }
}
