/*
 * Loads a toolkit project folder into memory and writes it back. The constructor works out the
 * major version from which deployment script exists and reads the toolkit version from the
 * toolkit's own files. It then picks the matching file layout, script parser and configuration,
 * and loads the detection script and the JSON metadata. New first copies a template into a fresh
 * temporary folder, while Open uses the folder in place. Save copies the whole folder when the
 * target differs, then overwrites the script, configuration, detection script and metadata there.
 */
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using SelraTix.Commons;
using IOPath = System.IO.Path;

namespace GarvoMex.AppDeployToolkit;

/// <summary>
/// A toolkit project folder: the deployment script, the toolkit configuration, the detection
/// script (a support file) and the app's own details (description, logo, Intune categories,
/// detection key, notes, information URL), which are kept in GarvoMex.json in the folder.
/// A new project is a draft: a copy of its template in a temporary folder until it is saved.
/// </summary>
public class AppDeployToolkitProject
{
    public const string MetadataFileName = "GarvoMex.json";

    /// <summary>
    /// Captures the digits and dots of the v3 version assignment, with or without a [version] cast
    /// and in either quote style; for $appDeployMainScriptVersion = [version]'3.10.2', group 1 is
    /// 3.10.2.
    /// </summary>
    private static readonly Regex V3VersionMatcher = new(@"\$appDeployMainScriptVersion\s*=\s*(?:\[version\])?\s*['""]([\d.]+)['""]", RegexOptions.IgnoreCase);
    private static readonly Regex V4VersionMatcher = new(@"ModuleVersion\s*=\s*['""]([\d.]+)['""]", RegexOptions.IgnoreCase);

    private AppDeployToolkitProject(string path, bool isDraft)
    {
        // The major version comes first because the file layout, script parser and configuration
        // below all depend on it.
        MajorVersion = FindMajorVersion(path) ?? throw new InvalidADTProjectException($"The folder \"{path}\" holds no Deploy-Application.ps1 or Invoke-AppDeployToolkit.ps1.");
        Version = ReadVersion(path, MajorVersion) ?? throw new InvalidADTProjectException($"The toolkit version of the project in \"{path}\" can't be read.");
        Path = path;
        IsDraft = isDraft;
        FilesAndFolders = MajorVersion == AdtVersion.V3 ? new AdtV3FilesAndFolders() : new AdtV4FilesAndFolders();

        string script = File.ReadAllText(IOPath.Combine(path, FilesAndFolders.ADTScriptRelativePath));
        // Any v3 project gets the V3 parser, 4.1 or later gets the V41 one, and an earlier v4 such
        // as 4.0.6 gets the V4 one.
        DeployApplicationPs1File = MajorVersion == AdtVersion.V3 ? new V3.DeployApplicationPs1File(script)
            : Version >= new Version(4, 1) ? new V41.DeployApplicationPs1File(script)
            : new V4.DeployApplicationPs1File(script);
        Config = MajorVersion == AdtVersion.V3 ? new V3.AdtConfig(path) : new V4.AdtMultiSourceConfig(path);

        string detectionScriptPath = IOPath.Combine(path, FilesAndFolders.DetectionScriptSupportFileRelativePath);
        DetectionScript = File.Exists(detectionScriptPath) ? File.ReadAllText(detectionScriptPath) : null;

        string metadataPath = IOPath.Combine(path, MetadataFileName);
        // A missing GarvoMex.json gives empty metadata, so every detail starts as null and the
        // categories as an empty list.
        var metadata = File.Exists(metadataPath) ? JsonSerializer.Deserialize<Metadata>(File.ReadAllText(metadataPath)) : new Metadata();
        Description = metadata.Description;
        AppLogo = metadata.AppLogo == null ? null : new LogoSource(metadata.AppLogo);
        IntuneAppCategories = metadata.IntuneAppCategories ?? [];
        DetectionKey = metadata.DetectionKey;
        Notes = metadata.Notes;
        InformationUrl = metadata.InformationUrl;
    }

    public string Path { get; private set; }

    public bool IsDraft { get; private set; }

    public AdtVersion MajorVersion { get; }

    public Version Version { get; }

    public IAdtCommonConfig Config { get; }

    public IAdtFilesAndFolders FilesAndFolders { get; }

    public DeployApplicationPs1File DeployApplicationPs1File { get; }

    public string Description { get; set; }

    public LogoSource AppLogo { get; set; }

    public List<string> IntuneAppCategories { get; set; }

    public string DetectionKey { get; set; }

    public string DetectionScript { get; set; }

    public string Notes { get; set; }

    public string InformationUrl { get; set; }

    /// <summary>
    /// A draft project copied from the template folder.
    /// </summary>
    public static AppDeployToolkitProject New(string template)
    {
        // A relative template path is resolved against the application's folder, not the working
        // directory.
        template = IOPath.GetFullPath(template, AppContext.BaseDirectory);
        if (!IsValidProject(template))
            throw new InvalidADTProjectException($"The template \"{template}\" is not a valid toolkit project.");

        // Each draft gets its own folder, named by a new GUID under the temp folder, so drafts do
        // not share files.
        string draft = IOPath.Combine(IOPath.GetTempPath(), "GarvoMex", "Drafts", Guid.NewGuid().ToString("N"));
        CopyDirectory(template, draft);
        return new AppDeployToolkitProject(draft, true);
    }

    public static AppDeployToolkitProject Open(string path)
    {
        return new AppDeployToolkitProject(IOPath.GetFullPath(path), false);
    }

    public static bool IsValidProject(string path)
    {
        return path.IsNotEmpty() && FindMajorVersion(path) is AdtVersion version && ReadVersion(path, version) != null;
    }

    /// <summary>
    /// Writes the project into path (its own folder when null), copying the other files of the
    /// project there first. A soft save (as a template) writes the copy but the project stays where it is.
    /// </summary>
    public void Save(string path, bool softSave)
    {
        string target = path.IsEmpty() ? Path : IOPath.GetFullPath(path);
        // Paths are compared ignoring case and a trailing separator, so saving to C:\Apps\P\ over
        // C:\apps\p writes in place without copying; any other target first receives a full copy
        // of the folder.
        if (!string.Equals(target.TrimEnd(IOPath.DirectorySeparatorChar), Path.TrimEnd(IOPath.DirectorySeparatorChar), StringComparison.OrdinalIgnoreCase))
            CopyDirectory(Path, target);

        // Write folds the edits into Text, which has to happen before Text is saved.
        DeployApplicationPs1File.Write();
        File.WriteAllText(IOPath.Combine(target, FilesAndFolders.ADTScriptRelativePath), DeployApplicationPs1File.Text, new UTF8Encoding(true));
        Config.Save(target, softSave);

        string detectionScriptPath = IOPath.Combine(target, FilesAndFolders.DetectionScriptSupportFileRelativePath);
        // An empty or null detection script removes any such file left over from the copy or an
        // earlier save.
        if (DetectionScript.IsNotEmpty())
        {
            Directory.CreateDirectory(IOPath.GetDirectoryName(detectionScriptPath)!);
            File.WriteAllText(detectionScriptPath, DetectionScript, new UTF8Encoding(true));
        }
        else if (File.Exists(detectionScriptPath))
        {
            File.Delete(detectionScriptPath);
        }

        var metadata = new Metadata
        {
            Description = Description,
            AppLogo = AppLogo?.Data,
            IntuneAppCategories = IntuneAppCategories,
            DetectionKey = DetectionKey,
            Notes = Notes,
            InformationUrl = InformationUrl
        };
        File.WriteAllText(IOPath.Combine(target, MetadataFileName), JsonSerializer.Serialize(metadata, new JsonSerializerOptions { WriteIndented = true }));

        // Only a full save moves the project to the target and ends its draft state; a soft save
        // leaves Path and IsDraft as they were.
        if (!softSave)
        {
            Path = target;
            IsDraft = false;
        }
    }

    /// <summary>
    /// The toolkit version of a project folder: v3 reads $appDeployMainScriptVersion in
    /// AppDeployToolkit\AppDeployToolkitMain.ps1, v4 the ModuleVersion of the module manifest.
    /// </summary>
    internal static Version ReadVersion(string path, AdtVersion version)
    {
        // The v4 manifest path is stored with backslashes, so they are turned into the platform's
        // separator before combining.
        string file = version == AdtVersion.V3
            ? IOPath.Combine(path, "AppDeployToolkit", "AppDeployToolkitMain.ps1")
            : IOPath.Combine(path, new AdtV4FilesAndFolders().ModuleManifest.Replace('\\', IOPath.DirectorySeparatorChar));
        if (!File.Exists(file))
            return null;

        Match match = (version == AdtVersion.V3 ? V3VersionMatcher : V4VersionMatcher).Match(File.ReadAllText(file));
        // Returns null when the pattern is absent or its capture is not a valid version.
        return match.Success && Version.TryParse(match.Groups[1].Value, out Version result) ? result : null;
    }

    private static AdtVersion? FindMajorVersion(string path)
    {
        // The v4 script is tested first, so a folder holding both scripts counts as v4.
        if (File.Exists(IOPath.Combine(path, new AdtV4FilesAndFolders().ADTScriptRelativePath)))
            return AdtVersion.V4;
        if (File.Exists(IOPath.Combine(path, new AdtV3FilesAndFolders().ADTScriptRelativePath)))
            return AdtVersion.V3;
        return null;
    }

    private static void CopyDirectory(string source, string target)
    {
        // Directories are created before files so empty subfolders are copied too; files overwrite
        // any already at the target.
        foreach (string directory in Directory.EnumerateDirectories(source, "*", SearchOption.AllDirectories))
            Directory.CreateDirectory(IOPath.Combine(target, IOPath.GetRelativePath(source, directory)));
        // Creates the target even when the source has no subfolders, so the file copies below have
        // a folder to go into.
        Directory.CreateDirectory(target);
        foreach (string file in Directory.EnumerateFiles(source, "*", SearchOption.AllDirectories))
            File.Copy(file, IOPath.Combine(target, IOPath.GetRelativePath(source, file)), true);
    }

    private class Metadata
    {
        public string Description { get; set; }
        public byte[] AppLogo { get; set; }
        public List<string> IntuneAppCategories { get; set; }
        public string DetectionKey { get; set; }
        public string Notes { get; set; }
        public string InformationUrl { get; set; }
    }
}
