/*
 * Holds a product name and version, with a three-part display string built once in the
 * constructor.
 */
using System;

namespace GarvoMex.Base
{
    public class MwAppInfo
    {
        public MwAppInfo(string productName, Version version)
        {
            ProductName = productName;
            Version = version;
            VersionDisplay = $"{version.Major}.{version.Minor}.{version.Build}";
        }

        public string ProductName { get; }

        public Version Version { get; }

        public string VersionDisplay { get; }
    }
}
