using System.Collections.Generic;

namespace SelraTix.Database
{
    public static class MsiDatabaseConstants
    {
        /// <summary>
        /// The Root column values of the MSI Registry table and the registry roots they name.
        /// </summary>
        public static readonly IReadOnlyDictionary<int, string> MsiRegRootToRegRoot = new Dictionary<int, string>
        {
            { 0, "HKEY_CLASSES_ROOT" },
            { 1, "HKEY_CURRENT_USER" },
            { 2, "HKEY_LOCAL_MACHINE" },
            { 3, "HKEY_USERS" }
        };
    }
}
