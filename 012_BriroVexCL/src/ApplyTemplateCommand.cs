/*
 * Applies one or more named templates to an MSI database. Execute first resolves every template
 * name given right after the command word, so an unknown name fails before anything is opened. It
 * then opens the database at -MsiPath and either applies the transform at -MstPath or starts a new
 * one there. Next it applies the templates in the order given and saves. The database is closed in
 * a finally block, so it is released both after a save and after any failure once it has been
 * opened.
 */
namespace BriroVexCL
{
    using SelraTix.CLBase;
    using SelraTix.Commons;
    using SelraTix.Database;
    using SelraTix.Logging;
    using SelraTix.Shared;
    using SelraTix.Templates;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;

    public class ApplyTemplateCommand : ICLCommand
    {
        private const string MsiPathArgName = "-MsiPath";
        private const string MstPathArgName = "-MstPath";

        public string[] Commands { get => new string[] { "applyTemplate" }; }

        public void Execute(string[] args)
        {
            // args[0] is the command word itself, as the Skip(1) below shows, so an array holding
            // only "applyTemplate" has no template name and fails here.
            if (args.Length < 2)
            {
                throw new UnsupportedCLArgException("At least one template name must be provided to excute this command");
            }

            TemplateManager templateManager = DependencyManager.Find<TemplateManager>();
            TemplateService templateService = DependencyManager.Find<TemplateService>();

            // Find and validate templates
            List<Template> templates = new List<Template>();
            // Template names are the positional arguments after the command word, and collection
            // stops at the first one starting with '-'. For example, applyTemplate A B -MsiPath
            // x.msi yields A and B. If the first argument after the command is a flag, the list
            // stays empty and no template is applied.
            foreach (string arg in args.ToList().Skip(1))
            {
                if (arg.StartsWith("-"))
                {
                    break;
                }

                // Names are compared with ==, so matching is exact and case-sensitive; if several
                // configured templates share a name, the first one is used.
                Template template = templateManager.Templates.Where(templateConfig => templateConfig.TemplateName == arg).FirstOrDefault();
                if (template == null)
                {
                    throw new UnsupportedCLArgException("Failed to locate template with name \"" + arg + "\"");
                }
                templates.Add(template);
            }

            // Open database
            string msiPath = this.GetMsiPath(args);
            Logger.Info("Opening database: " + msiPath);
            // This call sits before the try, so an exception thrown while opening skips the
            // finally and CloseDatabase.
            MsiDatabaseManager.OpenDatabase(msiPath);

            try
            {
                string mstPath = this.GetMstPath(args);
                // Set only when the transform file does not exist yet; it turns an empty result
                // into an error after the templates run.
                bool createTransformIfMissing = false;
                if (StringExtensions.IsNotEmpty(mstPath))
                {
                    // An existing transform is applied before any template runs, so the templates
                    // act on the database with that transform in place.
                    if (File.Exists(mstPath))
                    {
                        Logger.Info("Applying transform: " + mstPath);
                        MsiDatabaseManager.GetDatabase().ApplyTransform(mstPath, true);
                    }
                    else
                    {
                        createTransformIfMissing = true;
                        Logger.Info("Creating new transform: " + mstPath);
                        MsiDatabaseManager.GetDatabase().CreateNewTransform(mstPath, true);
                    }
                }

                // Apply templates
                foreach (Template templateConfig in templates)
                {
                    Logger.Info("Applying template: " + templateConfig.TemplateName);
                    templateService.ApplyTemplate(templateConfig);
                    Logger.Info("Template applied successfuly: " + templateConfig.TemplateName);
                }

                // Only a newly created transform with no pending changes is rejected. With no
                // -MstPath, or with an existing transform, Save still runs even if nothing
                // changed. The throw skips Save, but the finally block still closes the database.
                if (!MsiDatabaseManager.GetDatabase().HasPendingChanges && createTransformIfMissing)
                {
                    throw new Exception("Failed to generate transform. No changes identified after applying templates");
                }

                // Save and close transaction
                Logger.Info("Closing database: " + msiPath);
                MsiDatabaseManager.GetDatabase().Save();
            }
            finally
            {
                MsiDatabaseManager.CloseDatabase();
            }
        }

        /// <summary>
        /// -MsiPath is required: a missing flag and a flag with no following value both throw
        /// UnsupportedCLArgException.
        /// </summary>
        private string GetMsiPath(string[] args)
        {
            // Verify that msi path exists
            if (!args.Where(arg => MsiPathArgName.Equals(arg, StringComparison.OrdinalIgnoreCase)).Any())
            {
                throw new UnsupportedCLArgException("-MsiPath argument is missing");
            }

            // Validate that the following argument exists
            int msiPathArgIndex = args.Select(arg => arg.ToLower()).ToList().IndexOf(MsiPathArgName.ToLower());
            int msiPathValueIndex = msiPathArgIndex + 1;
            string msiPath = string.Empty;
            if (msiPathArgIndex >= 0 && args.Length > msiPathValueIndex)
            {
                msiPath = args.ElementAt(msiPathValueIndex);
            }

            if (StringExtensions.IsEmpty(msiPath))
            {
                throw new UnsupportedCLArgException("-MsiPath argument value is missing");
            }

            return msiPath;
        }

        /// <summary>
        /// -MstPath is optional: an absent flag returns null, which Execute's IsNotEmpty check
        /// treats as "no transform". A flag with no value after it throws, just as for -MsiPath.
        /// </summary>
        private string GetMstPath(string[] args)
        {
            // Verify that mst path exists
            if (args.Where(arg => MstPathArgName.Equals(arg, StringComparison.OrdinalIgnoreCase)).Any())
            {
                // Validate that the following argument exists
                int mstPathArgIndex = args.Select(arg => arg.ToLower()).ToList().IndexOf(MstPathArgName.ToLower());
                int mstPathValueIndex = mstPathArgIndex + 1;
                string mstPath = string.Empty;
                if (mstPathArgIndex >= 0 && args.Length > mstPathValueIndex)
                {
                    mstPath = args.ElementAt(mstPathValueIndex);
                }

                if (StringExtensions.IsEmpty(mstPath))
                {
                    throw new UnsupportedCLArgException("-MstPath argument value is missing");
                }
                return mstPath;
            }

            // -MstPath argument is not provided.
            return null;
        }
    }
}
