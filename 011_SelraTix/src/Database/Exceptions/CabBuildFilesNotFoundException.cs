using System;
using System.Collections.Generic;

namespace SelraTix.Database.Exceptions
{
    /// <summary>
    /// A cabinet could not be built because files it should hold are missing.
    /// </summary>
    public class CabBuildFilesNotFoundException : Exception
    {
        public CabBuildFilesNotFoundException(IReadOnlyCollection<string> missingFiles)
            : base("Files to put into the cabinet were not found.")
        {
            MissingFiles = missingFiles;
        }

        public IReadOnlyCollection<string> MissingFiles { get; }
    }
}
