using System;
using System.Collections.Generic;

namespace SelraTix.Database.Exceptions
{
    /// <summary>
    /// Files that a cabinet of the package was to hold were not found.
    /// </summary>
    public class CabBuildFilesNotFoundException : Exception
    {
        public CabBuildFilesNotFoundException(List<string> missingFiles)
            : base("Files to build the cabinet from were not found: " + string.Join(", ", missingFiles))
        {
            MissingFiles = missingFiles;
        }

        public List<string> MissingFiles { get; }
    }
}
