using System.Collections.Immutable;
using System.IO;
using GarvoMex.Base;
using GarvoMex.Templates;
using GarvoMex.UI;
using SelraTix.Commons.Config;

namespace GarvoMex;

/// <summary>
/// GarvoMex's settings: the defaults embedded from Resources/mw.config, an mw.config beside the
/// program over them, and the user's mw.config in <see cref="UserDataDirectory"/> over both.
/// </summary>
public class MwAppSettings : AppSettingsConfig, IWindowStartupPositionSettings
{
    public const string DetectionMethodNone = "None";
    public const string DetectionMethodRegistry = "Registry";
    public const string DetectionMethodScript = "Script";

    public static readonly ImmutableList<string> DetectionMethodsCollection =
        [DetectionMethodNone, DetectionMethodRegistry, DetectionMethodScript];

    public MwAppSettings(TemplatesSettings templatesSettings)
        : base(ReadDefaults(), "mw.config", Path.Combine(UserDataDirectory, "mw.config"), typeof(LinkedList<string>), typeof(WindowState))
    {
        TemplatesSettings = templatesSettings;
    }

    /// <summary>
    /// The user's data: settings, snippets, the script editor's cache (%AppData%\SelraTix).
    /// </summary>
    public static string UserDataDirectory => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "SelraTix");

    public TemplatesSettings TemplatesSettings { get; }

    public string BaseDirectory => AppContext.BaseDirectory;

    public string UserLicenseFile => new MwFilesAndDirectories().AppDataLicensePath;

    /// <summary>
    /// The built-in snippets shipped beside the program.
    /// </summary>
    public string AppSnippetsFile => Path.Combine(BaseDirectory, "Snippets", "psadt.code-snippets");

    /// <summary>
    /// The user's snippets (may hold %VARIABLES%); by default the file the snippets migration writes.
    /// </summary>
    public string UserSnippetsFile
    {
        get => Get<string>() ?? Path.Combine(UserDataDirectory, "psadt.code-snippets");
        set => Set(value);
    }

    public string DefaultDetectionMethod
    {
        get => Get<string>();
        set => Set(value);
    }

    public string DetectionRegistryKeyPath
    {
        get => Get<string>();
        set => Set(value);
    }

    /// <summary>
    /// Process names (comma-separated) never offered as processes to close.
    /// </summary>
    public string ProcessesToCloseExclusion
    {
        get => Get<string>();
        set => Set(value);
    }

    public bool EnablePSES
    {
        get => Get<bool>();
        set => Set(value);
    }

    public bool CheckIfSaveDirectoryIsEmpty
    {
        get => Get<bool>();
        set => Set(value);
    }

    public bool PromptToOpenFilesDirectory
    {
        get => Get<bool>();
        set => Set(value);
    }

    /// <summary>
    /// Project folders, the last opened first.
    /// </summary>
    public LinkedList<string> RecentlyOpenedProjects
    {
        get
        {
            var projects = Get<LinkedList<string>>();
            if (projects == null)
            {
                projects = new LinkedList<string>();
                Set(projects);
            }

            return projects;
        }
    }

    public int? WindowHeight
    {
        get => Get<int?>();
        set => Set(value);
    }

    public int? WindowWidth
    {
        get => Get<int?>();
        set => Set(value);
    }

    public int? WindowTop
    {
        get => Get<int?>();
        set => Set(value);
    }

    public int? WindowLeft
    {
        get => Get<int?>();
        set => Set(value);
    }

    public WindowState WindowState
    {
        get => Get<WindowState>();
        set => Set(value);
    }

    public ulong? DisplayId
    {
        get => Get<ulong?>();
        set => Set(value);
    }

    private static byte[] ReadDefaults()
    {
        using var stream = typeof(MwAppSettings).Assembly.GetManifestResourceStream("GarvoMex.Resources.mw.config")!;
        using var bytes = new MemoryStream();
        stream.CopyTo(bytes);
        return bytes.ToArray();
    }
}
