using System;
using System.IO;
using Microsoft.Deployment.WindowsInstaller;
using SelraTix.Database.Exceptions;
using InstallerDatabase = Microsoft.Deployment.WindowsInstaller.Database;

namespace SelraTix.Database
{
    /// <summary>
    /// An MSI opened for changes (an MSP opens read-only). The changes stay in memory until Save writes them
    /// into the MSI or, once a transform was applied or created, into that transform, leaving the MSI as it is.
    /// </summary>
    public class MsiDatabase : IDisposable
    {
        private const TransformErrors AllTransformErrors = TransformErrors.AddExistingRow | TransformErrors.DelMissingRow
            | TransformErrors.AddExistingTable | TransformErrors.DelMissingTable | TransformErrors.UpdateMissingRow | TransformErrors.ChangeCodePage;

        private string transformPath;
        private bool transformErrorCondition;

        internal MsiDatabase(string filePath)
        {
            FilePath = filePath;
            IsMsp = string.Equals(Path.GetExtension(filePath), ".msp", StringComparison.OrdinalIgnoreCase);
            Database = Open();
        }

        public string FilePath { get; }

        public bool IsMsp { get; }

        /// <summary>
        /// The Windows Installer database underneath, for queries and changes.
        /// </summary>
        public InstallerDatabase Database { get; private set; }

        public MsiSummaryInfo SummaryInfo => new MsiSummaryInfo(Call("read the summary information of", () => Database.SummaryInfo));

        /// <summary>
        /// True when the tables differ from the MSI on disk: the changes that Save would write.
        /// </summary>
        public bool HasPendingChanges => Call("compare", () =>
        {
            string scratch = Path.GetTempFileName();
            try
            {
                using (InstallerDatabase saved = new InstallerDatabase(FilePath))
                {
                    return Database.GenerateTransform(saved, scratch);
                }
            }
            finally
            {
                File.Delete(scratch);
            }
        });

        /// <summary>
        /// The table of that name, or null when the database has none.
        /// </summary>
        public MsiDataTable FindTable(string tableName)
        {
            return Call("read the tables of", () => Database.Tables.Contains(tableName)) ? new MsiDataTable(Database, tableName) : null;
        }

        /// <summary>
        /// Applies a transform; Save writes the changes into it from then on. With errorCondition the transform's
        /// error conditions stand (those its summary information does not suppress); without, all are suppressed.
        /// </summary>
        public void ApplyTransform(string mstPath, bool errorCondition)
        {
            Call("apply transform \"" + mstPath + "\" to", () =>
            {
                if (errorCondition)
                {
                    Database.ApplyTransform(mstPath);
                }
                else
                {
                    Database.ApplyTransform(mstPath, AllTransformErrors);
                }
                return true;
            });
            UseTransform(mstPath, errorCondition);
        }

        /// <summary>
        /// Save writes the changes from now on into a new transform at mstPath; with errorCondition it suppresses
        /// no error condition when it is applied, without, it suppresses all.
        /// </summary>
        public void CreateNewTransform(string mstPath, bool errorCondition)
        {
            UseTransform(mstPath, errorCondition);
        }

        /// <summary>
        /// Writes the changes into the transform in use, or else commits them into the MSI. When the commit fails,
        /// the MSI is opened again as it is on disk and RecoveredDatabaseCommitException tells why.
        /// </summary>
        public void Save()
        {
            if (transformPath != null)
            {
                Call("write transform \"" + transformPath + "\" of", () =>
                {
                    using (InstallerDatabase reference = new InstallerDatabase(FilePath))
                    {
                        if (Database.GenerateTransform(reference, transformPath))
                        {
                            Database.CreateTransformSummaryInfo(reference, transformPath,
                                transformErrorCondition ? TransformErrors.None : AllTransformErrors, TransformValidations.None);
                        }
                    }
                    return true;
                });
                return;
            }
            try
            {
                Database.Commit();
            }
            catch (Exception e) when (e is InstallerException || e is IOException || e is UnauthorizedAccessException)
            {
                Database.Dispose();
                Database = Open();
                throw new RecoveredDatabaseCommitException("Failed to save database \"" + FilePath + "\".", e);
            }
        }

        public void Dispose()
        {
            Database.Dispose();
        }

        private void UseTransform(string mstPath, bool errorCondition)
        {
            transformPath = mstPath;
            transformErrorCondition = errorCondition;
        }

        private InstallerDatabase Open()
        {
            return Call("open", () => new InstallerDatabase(FilePath, IsMsp ? DatabaseOpenMode.ReadOnly : DatabaseOpenMode.Transact));
        }

        private T Call<T>(string what, Func<T> action)
        {
            try
            {
                return action();
            }
            catch (InstallerException e)
            {
                throw new DatabaseException("Failed to " + what + " database \"" + FilePath + "\": " + e.Message, e);
            }
        }
    }
}
