namespace SelraTix.Database
{
    /// <summary>
    /// The summary information of a database.
    /// </summary>
    public class MsiSummaryInfo
    {
        private readonly Microsoft.Deployment.WindowsInstaller.SummaryInfo summaryInfo;

        internal MsiSummaryInfo(Microsoft.Deployment.WindowsInstaller.SummaryInfo summaryInfo)
        {
            this.summaryInfo = summaryInfo;
        }

        /// <summary>
        /// The platform of an MSI ("Intel", "x64", "Arm64"...): the Template property up to its ';'.
        /// </summary>
        public string Platform => (summaryInfo.Template ?? string.Empty).Split(';')[0];
    }
}
