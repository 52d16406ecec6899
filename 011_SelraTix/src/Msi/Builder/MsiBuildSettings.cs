using System;
using System.Collections.Generic;
using SelraTix.Commons;

namespace SelraTix.Msi.Builder
{
    /// <summary>
    /// How an MSI build reports and what it asks: HandleFileImportErrorsCallback gets the files
    /// that could not be read and answers whether the build goes on without them (true) or stops
    /// before the cabinets (false). SkipCabBuild writes the MSI without building its cabinets.
    /// </summary>
    public class MsiBuildSettings
    {
        public ProgressCallback ProgressCallback { get; set; }

        public Func<IReadOnlyCollection<FileImportError>, bool> HandleFileImportErrorsCallback { get; set; }

        public bool SkipCabBuild { get; set; }
    }
}
