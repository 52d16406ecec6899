/*
 * Finds a zip entry by name, first with the archive's own exact lookup and then by a scan that
 * ignores case and slash direction.
 */
using System;
using System.IO.Compression;

namespace GarvoMex.Extensions
{
    public static class ZipArchiveExtensions
    {
        public static ZipArchiveEntry? GetEntryIgnoreCase(this ZipArchive archive, string entryName)
        {
            ArgumentNullException.ThrowIfNull(archive);
            // A null or empty name throws before any lookup.
            ArgumentException.ThrowIfNullOrEmpty(entryName);

            var entry = archive.GetEntry(entryName);

            if (entry is not null)
            {
                return entry;
            }

            // Each stored name is tried with backslashes turned into slashes and then the other
            // way round, so "Dir\File.txt" matches a stored "dir/file.txt"; the first match in
            // archive order wins.
            foreach (var archiveEntry in archive.Entries)
            {
                if (string.Equals(archiveEntry.FullName.Replace('\\', '/'), entryName, StringComparison.OrdinalIgnoreCase))
                    return archiveEntry;

                if (string.Equals(archiveEntry.FullName.Replace('/', '\\'), entryName, StringComparison.OrdinalIgnoreCase))
                    return archiveEntry;
            }

            return null;
        }
    }
}
