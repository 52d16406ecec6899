using SelraTix.Commons;

namespace GarvoMex.UI.Helpers;

internal static class PSADTHelpers
{
    private static readonly string RootDrive = Path.GetPathRoot(Environment.GetFolderPath(Environment.SpecialFolder.Windows))!.TrimEnd(Path.DirectorySeparatorChar);

    // Important: Do NOT add trailing back slash in keys of VariableMapping.
    private static readonly IDictionary<string, string> VariableMapping = new OrderedDictionary<string, string>(StringComparer.OrdinalIgnoreCase)
    {
        { @"%COMMONPROGRAMFILES(x86)%", @"$envCommonProgramFilesX86" },         // absolute token
        { @"%COMMONPROGRAMFILES%", @"$envCommonProgramFiles" },                 // absolute token (x64 OS) / relative token (x86 OS)
        { Path.Combine(RootDrive, "Program Files", "Common Files"), @"$envCommonProgramFiles" }, // this covers x64 OS, where C:\Program Files is not used with %COMMONPROGRAMFILES% env var
        { @"%PROGRAMDATA%", @"$envProgramData" },                               // absolute token
        { @"%WINDIR%", @"$envWinDir" },                                         // absolute token
        { @"%APPDATA%", @"$envAppData" },                                       // relative token
        { @"%LOCALAPPDATA%", @"$envLocalAppData" },                             // relative token
        { @"%PROGRAMFILES(x86)%", @"$envProgramFilesX86" },                     // absolute token
        { @"%PROGRAMFILES%", @"$envProgramFiles" },                             // absolute token (x64 OS) / relative token (x86 OS)
        { Path.Combine(RootDrive, "Program Files"), @"$envProgramFiles" },      // this covers x64 OS, where C:\Program Files is not used with %PROGRAMFILES% env var
        { @"%PUBLIC%", @"$envPublic" },                                         // absolute token
        { @"%SYSTEMDRIVE%", @"$envSystemDrive" },                               // absolute token
        { @"%COMPUTERNAME%", @"$envComputerName" },                              // absolute token
    };

    internal static string ReplacePathVariables(string command)
    {
        if (command.IsEmpty())
        {
            return command;
        }

        foreach (var variable in VariableMapping)
        {
            command = command.Replace(variable.Key, variable.Value, StringComparison.OrdinalIgnoreCase);
            command = command.Replace(Environment.ExpandEnvironmentVariables(variable.Key), variable.Value, StringComparison.OrdinalIgnoreCase);
        }

        return command;
    }

    /// <summary>
    /// Converts a hex string to a Windows.UI.Color.
    /// </summary>
    /// <param name="hexColor">The hex color string.</param>
    /// <returns>The Windows.UI.Color.</returns>
    internal static Windows.UI.Color HexColorToColor(string hexColor)
    {
        if (!string.IsNullOrEmpty(hexColor))
        {
            var hex = hexColor.TrimStart('#');

            if (hex.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
            {
                hex = hex[2..];
            }

            if (hex.Length == 6)
            {
                var r = Convert.ToByte(hex[0..2], 16);
                var g = Convert.ToByte(hex[2..4], 16);
                var b = Convert.ToByte(hex[4..6], 16);

                return Windows.UI.Color.FromArgb(0xff, r, g, b);
            }

            if (hex.Length == 8)
            {
                var a = Convert.ToByte(hex[0..2], 16);
                var r = Convert.ToByte(hex[2..4], 16);
                var g = Convert.ToByte(hex[4..6], 16);
                var b = Convert.ToByte(hex[6..8], 16);

                return Windows.UI.Color.FromArgb(a, r, g, b);
            }
        }

        return Windows.UI.Color.FromArgb(0xff, 0xff, 0xff, 0xff);
    }

    /// <summary>
    /// Converts a Windows.UI.Color to a hex string.
    /// </summary>
    /// <param name="color">The Windows.UI.Color.</param>
    /// <returns>The hex color string (i.e: 0xFFFFFFFF for pure white).</returns>
    internal static string ColorToHexColor(Windows.UI.Color color)
    {
        return $"#{color.A:X2}{color.R:X2}{color.G:X2}{color.B:X2}".Replace("#", "0x", StringComparison.OrdinalIgnoreCase);
    }
}
