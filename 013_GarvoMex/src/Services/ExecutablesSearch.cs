using System.IO.Compression;
using System.Xml.Linq;
using GarvoMex.Extensions;
using SelraTix.Database;

namespace GarvoMex.Services;

/// <summary>
/// Finds the programs an installer puts on the machine, as process names without ".exe" (the
/// form the toolkit's processes to close take): the .exe files of an MSI's File table, the
/// applications' executables of an MSIX/APPX manifest and of a bundle's application packages.
/// </summary>
public static class ExecutablesSearch
{
    /// <summary>
    /// The .exe files of the File table (its FileName holds "SHORT.EXE|Long Name.exe" or one name).
    /// </summary>
    public static List<string> SearchDatabase(MsiDatabase database)
    {
        return ToProcessNames(database.FindTable("File")?.FindRows().GetResults()
            .Select(row => row["FileName"].ValueAsString()?.Split('|').Last()) ?? []);
    }

    public static List<string> SearchAppx(string filePath)
    {
        using ZipArchive archive = ZipFile.OpenRead(filePath);
        return SearchAppx(archive);
    }

    public static List<string> SearchAppx(ZipArchive archive)
    {
        XDocument manifest = Load(archive, "AppxManifest.xml");
        return ToProcessNames(Descendants(manifest, "Application").Select(application => application.Attribute("Executable")?.Value));
    }

    public static List<string> SearchAppxBundle(string filePath)
    {
        using ZipArchive bundle = ZipFile.OpenRead(filePath);
        var executables = new List<string>();
        foreach (XElement package in Descendants(Load(bundle, "AppxMetadata/AppxBundleManifest.xml"), "Package")
                     .Where(package => package.Attribute("Type")?.Value == "application"))
        {
            ZipArchiveEntry entry = bundle.GetEntryIgnoreCase(package.Attribute("FileName")?.Value ?? string.Empty);
            if (entry != null)
            {
                using Stream packageStream = entry.Open();
                using ZipArchive packageArchive = new ZipArchive(packageStream, ZipArchiveMode.Read);
                executables.AddRange(SearchAppx(packageArchive));
            }
        }

        return executables.Distinct(StringComparer.OrdinalIgnoreCase).ToList();
    }

    private static XDocument Load(ZipArchive archive, string entryName)
    {
        ZipArchiveEntry entry = archive.GetEntryIgnoreCase(entryName);
        if (entry == null)
        {
            return null;
        }

        using Stream stream = entry.Open();
        return XDocument.Load(stream);
    }

    private static IEnumerable<XElement> Descendants(XDocument document, string localName)
    {
        return document?.Descendants().Where(element => element.Name.LocalName == localName) ?? [];
    }

    private static List<string> ToProcessNames(IEnumerable<string> paths)
    {
        return paths
            .Where(path => path != null && path.EndsWith(".exe", StringComparison.OrdinalIgnoreCase))
            .Select(path => Path.GetFileNameWithoutExtension(path.Replace('\\', '/')))
            .Distinct(StringComparer.OrdinalIgnoreCase)
            .ToList();
    }
}
