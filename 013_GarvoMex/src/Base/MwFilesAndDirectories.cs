/*
 * Gives two places to look for a license file, one beside the application and one in the roaming
 * AppData SelraTix folder; both paths are built once, when the class is first used.
 */
using System;
using System.IO;

namespace GarvoMex.Base
{
    public class MwFilesAndDirectories
    {
        private static readonly string BaseLicenseFilePathConst = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "license.lic");

        private static readonly string AppDataLicensePathConst = Path.Combine(Environment.ExpandEnvironmentVariables(@"%AppData%\SelraTix"), "license.lic");

        public string BaseLicenseFilePath => BaseLicenseFilePathConst;

        public string AppDataLicensePath => AppDataLicensePathConst;
    }
}
