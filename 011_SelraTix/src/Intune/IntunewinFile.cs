/*
 * Reads a .intunewin package and unpacks its setup files in three calls: Open, Extract, then
 * Cleanup. Open checks that the file is a zip and loads its metadata. Extract streams the
 * encrypted contents through decryption into a temporary content.zip, checking the HMAC and the
 * SHA-256 digest against the metadata, then unzips it into OutputDir while reporting progress.
 * Cleanup closes the package and deletes the temporary folder that Extract recorded in _tempDir.
 */
using SelraTix.Commons;
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Xml.Linq;

namespace SelraTix.Intune
{
    /// <summary>
    /// A .intunewin package: a zip holding IntuneWinPackage/Metadata/Detection.xml (the metadata with its
    /// EncryptionInfo) and IntuneWinPackage/Contents/&lt;FileName&gt;, the zipped setup folder encrypted with
    /// AES-256-CBC and laid out as HMAC-SHA256(IV || ciphertext) || IV || ciphertext.
    /// Extract writes the setup files to the folder beside the package that is named after it
    /// (MyApp.intunewin → MyApp/).
    /// </summary>
    public class IntunewinFile
    {
        private const string MetadataEntryName = "IntuneWinPackage/Metadata/Detection.xml";
        private const string ContentsEntryPrefix = "IntuneWinPackage/Contents/";

        private readonly string _path;
        private readonly ZipArchive _package;
        private readonly XElement _metadata;
        private string _tempDir;

        private IntunewinFile(string path, ZipArchive package, XElement metadata)
        {
            _path = path;
            _package = package;
            _metadata = metadata;
        }

        /// <summary>
        /// For C:\pkg\MyApp.intunewin this is C:\pkg\MyApp.
        /// </summary>
        private string OutputDir => Path.Combine(Path.GetDirectoryName(_path), Path.GetFileNameWithoutExtension(_path));

        public static IntunewinFile Open(string path)
        {
            path = Path.GetFullPath(path);
            // The stream is not in a using block because the ZipArchive keeps reading from it
            // until Cleanup disposes the archive. Here it is closed only when Open fails.
            var stream = File.OpenRead(path);
            try
            {
                var package = new ZipArchive(stream, ZipArchiveMode.Read);
                // A missing metadata entry raises the same exception as a broken zip, so the catch
                // below reports both as "not an .intunewin package".
                var metadataEntry = package.GetEntry(MetadataEntryName) ?? throw new InvalidDataException();
                using (var metadataStream = metadataEntry.Open())
                {
                    return new IntunewinFile(path, package, XDocument.Load(metadataStream).Root);
                }
            }
            catch (Exception e) when (e is InvalidDataException || e is System.Xml.XmlException)
            {
                stream.Dispose();
                throw new AppRuntimeException($"File is not an .intunewin package - '{path}'.", e);
            }
        }

        public void Extract(IntuneProgressCallback progressCallback)
        {
            var encryptionInfo = _metadata.Element("EncryptionInfo");
            // Decodes the base64 text of a child of EncryptionInfo: MacKey, EncryptionKey or
            // FileDigest.
            byte[] Info(string name) => Convert.FromBase64String(encryptionInfo.Element(name).Value);

            var contentsEntry = _package.GetEntry(ContentsEntryPrefix + _metadata.Element("FileName").Value);
            // A new GUID-named folder under the app's temp directory, so each Extract call writes
            // its content.zip apart from the others.
            _tempDir = Directory.CreateDirectory(Path.Combine(AppTempDirManager.GetTempFileDirPath(), Guid.NewGuid().ToString("N"))).FullName;
            var contentZipPath = Path.Combine(_tempDir, "content.zip");

            progressCallback.SetStage("Starting", $"Extracting '{_path}' to '{OutputDir}'.");
            progressCallback.SetStage("Decoding", "Decoding the content.");
            using (var input = contentsEntry.Open())
            using (var hmac = new HMACSHA256(Info("MacKey")))
            using (var aes = Aes.Create())
            using (var sha = SHA256.Create())
            {
                var reader = new BinaryReader(input);
                // The stream starts with the 32-byte MAC and then the 16-byte IV. The HMAC covers
                // the IV and then the ciphertext, so the IV is fed to it first.
                var mac = reader.ReadBytes(32);
                aes.Key = Info("EncryptionKey");
                aes.IV = reader.ReadBytes(16);
                hmac.TransformBlock(aes.IV, 0, aes.IV.Length, null, 0);

                // Decrypted bytes pass through the SHA-256 stream into the file, so sha.Hash
                // becomes the digest of the plain content.zip. The ciphertext reaches the HMAC
                // through the Copy callback.
                using (var output = File.Create(contentZipPath))
                using (var hashing = new CryptoStream(output, sha, CryptoStreamMode.Write))
                using (var decrypting = new CryptoStream(hashing, aes.CreateDecryptor(), CryptoStreamMode.Write))
                {
                    long done = 0;
                    Copy(input, decrypting, (buffer, count) =>
                    {
                        hmac.TransformBlock(buffer, 0, count, null, 0);
                        // The divisor is the ciphertext length, which is the entry length minus
                        // the 48 header bytes. For a 1,048,624-byte entry that is 1,048,576, and
                        // the first 81,920-byte read reports about 0.078.
                        progressCallback.SetProgress((double)(done += count) / (contentsEntry.Length - 48));
                    });
                }

                // This runs after the stream chain is disposed, because only then is the final
                // block flushed and sha.Hash set.
                hmac.TransformFinalBlock(new byte[0], 0, 0);
                if (!hmac.Hash.SequenceEqual(mac) || !sha.Hash.SequenceEqual(Info("FileDigest")))
                {
                    throw new AppRuntimeException($"Content of the .intunewin package is corrupted - '{_path}'.");
                }
            }

            progressCallback.SetStage("Extracting", "Extracting the setup files.");
            using (var content = new ZipArchive(File.OpenRead(contentZipPath), ZipArchiveMode.Read))
            {
                // The progress total is the sum of the uncompressed entry sizes.
                var total = content.Entries.Sum(e => e.Length);
                long done = 0;
                foreach (var entry in content.Entries)
                {
                    var target = Path.Combine(OutputDir, entry.FullName.Replace('\\', '/'));
                    // A name that ends in a separator is a folder: it is created, and no data is
                    // copied.
                    if (entry.FullName.EndsWith("/") || entry.FullName.EndsWith("\\"))
                    {
                        Directory.CreateDirectory(target);
                        continue;
                    }

                    Directory.CreateDirectory(Path.GetDirectoryName(target));
                    using (var input = entry.Open())
                    using (var output = File.Create(target))
                    {
                        Copy(input, output, (buffer, count) => progressCallback.SetProgress((double)(done += count) / total));
                    }
                }
            }
        }

        public void Cleanup()
        {
            _package.Dispose();
            // Before Extract runs, _tempDir is null, and only the package is closed.
            if (_tempDir != null && Directory.Exists(_tempDir))
            {
                Directory.Delete(_tempDir, true);
            }
        }

        private static void Copy(Stream input, Stream output, Action<byte[], int> onRead)
        {
            // After each write, onRead receives this same buffer, in which only the first count
            // bytes are valid.
            var buffer = new byte[81920];
            int read;
            while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
            {
                output.Write(buffer, 0, read);
                onRead(buffer, read);
            }
        }
    }
}
