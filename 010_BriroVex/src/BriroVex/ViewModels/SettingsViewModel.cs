/*
 * Lets the user edit application settings and the file-system and registry exclusion lists,
 * keeping every edit in fields until the window closes. The constructor copies values from the
 * three configs found through DependencyManager. It marks an exclusion list as modified whenever
 * the list or one of its rows changes. Changing an exclusion path property reloads that list from
 * the chosen file. Save validates and, if nothing fails, sets IsSaveSelected and closes;
 * OnWindowClosing then writes the settings and the exclusion files, while any other close reloads
 * both exclusion configs from the stored paths.
 */
using SelraTix.Commons;
using SelraTix.Database;
using SelraTix.Package;
using SelraTix.Presentation;
using BriroVex.Config;
using BriroVex.Exclusions;
using BriroVex.Models;
using Microsoft.WindowsAPICodePack.Dialogs;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.IO;
using System.Collections.Specialized;
using System.Windows.Input;
using CompressionLevel = SelraTix.Database.CompressionLevel;

namespace BriroVex.ViewModels
{
    public class SettingsViewModel : WindowViewModel
    {
        private readonly MrpAppSettingsConfig _mrpAppSettingsConfig;
        private readonly FileSystemExclusionConfig _fileSystemExclusionConfig;
        private readonly RegistryExclusionConfig _registryExclusionConfig;

        /// <summary>
        /// Maps a stored registry value name to the text shown for it; only the empty name has a
        /// label, "(Default)". ConvertRegistryExclusionsConfigToModel uses it when loading rows,
        /// and SaveExclusions reverses it through Name and NameText.
        /// </summary>
        private static readonly IDictionary<string, string> NameSelection = new Dictionary<string, string>
        {
            { string.Empty, "(Default)" }
        };

        private string _workingDirectory;
        private string _snapshotDir;
        private string _fileSystemExclusionsPath;
        private string _registryExclusionsPath;
        private string _defaultCabName;
        private string _templatePath;
        private CabBuildMethod _defaultBuildMethod;
        private CompressionLevel _defaultCompressionLevel;
        private string _defaultInnerCabSize;
        private string _defaultOuterCabSize;
        private ObservableList<ExclusionModel> _fileSystemExclusions;
        private ObservableList<ExclusionModel> _registryExclusions;
        /// <summary>
        /// Each flag is set by a collection change or a row property change, and cleared after a
        /// reload from file. SaveExclusions writes nothing unless at least one flag is set.
        /// </summary>
        private bool _fileSystemExclusionsModified;
        private bool _registryExclusionsModified;

        public SettingsViewModel()
        {
            _mrpAppSettingsConfig = DependencyManager.Find<MrpAppSettingsConfig>();
            _fileSystemExclusionConfig = DependencyManager.Find<FileSystemExclusionConfig>();
            _registryExclusionConfig = DependencyManager.Find<RegistryExclusionConfig>();

            _workingDirectory = _mrpAppSettingsConfig.WorkingDir;
            _snapshotDir = _mrpAppSettingsConfig.SnapshotDir;
            _fileSystemExclusionsPath = _mrpAppSettingsConfig.FileSystemExclusions;
            _registryExclusionsPath = _mrpAppSettingsConfig.RegistryExclusions;
            _defaultCabName = _mrpAppSettingsConfig.DefaultCabName;
            _templatePath = _mrpAppSettingsConfig.UserTemplatePath;

            _defaultBuildMethod = _mrpAppSettingsConfig.DefaultBuildMethod;
            _defaultCompressionLevel = _mrpAppSettingsConfig.DefaultCompressionLevel;
            // The sizes are edited as strings so the numeric validators can flag bad input. They
            // are converted back with ToInt only on a confirmed save.
            _defaultInnerCabSize = _mrpAppSettingsConfig.DefaultInnerCabSize.ToString();
            _defaultOuterCabSize = _mrpAppSettingsConfig.DefaultOuterCabSize.ToString();
            _fileSystemExclusions = ConvertFileSystemExclusionsConfigToModel().ToObservableList();
            _registryExclusions = ConvertRegistryExclusionsConfigToModel().ToObservableList();

            SaveCommand = new CommandDelegate(Save);
            CancelCommand = new CommandDelegate(Cancel);

            ChangeWorkingDirCommand = new CommandDelegate(ChangeWorkingDir);
            ChangeSnapshotDirCommand = new CommandDelegate(ChangeSnapshotDir);
            ChangeTemplateDirCommand = new CommandDelegate(ChangeTemplatePath);
            ChangeFileExclusionPathCommand = new CommandDelegate(ChangeFileExclusionPath);
            ChangeRegistryExclusionPathCommand = new CommandDelegate(ChangeRegistryExclusionPath);

            // HandlePropertyChanged runs for every property change this view model raises, but it
            // acts only on the two exclusion path names.
            PropertyChanged += HandlePropertyChanged;
            _fileSystemExclusions.CollectionChanged +=
                (object o, NotifyCollectionChangedEventArgs e) => _fileSystemExclusionsModified = true;
            _registryExclusions.CollectionChanged +=
                (object o, NotifyCollectionChangedEventArgs e) => _registryExclusionsModified = true;

            // Row handlers are attached here only for the rows loaded at construction;
            // HandlePropertyChanged attaches them again after it reloads a list.
            _fileSystemExclusions.ForEach((ExclusionModel excl) =>
                excl.PropertyChanged += (object o, PropertyChangedEventArgs e) => _fileSystemExclusionsModified = true
            );
            _registryExclusions.ForEach((ExclusionModel excl) =>
                excl.PropertyChanged += (object o, PropertyChangedEventArgs e) => _registryExclusionsModified = true
            );
        }

        public ICommand SaveCommand { get; }
        public ICommand CancelCommand { get; }
        public ICommand ChangeWorkingDirCommand { get; }
        public ICommand ChangeSnapshotDirCommand { get; }
        public ICommand ChangeTemplateDirCommand { get; }
        public ICommand ChangeFileExclusionPathCommand { get; }
        public ICommand ChangeRegistryExclusionPathCommand { get; }

        /// <summary>
        /// Only Save sets this, after validation passes. OnWindowClosing reads it to choose between
        /// persisting and reloading.
        /// </summary>
        public bool IsSaveSelected { get; private set; }

        [PropertyValidator("WorkingDirectory",
            Validator = typeof(FieldRequiredValidator),
            Error = "Field is required", UpdateSourceOnError = true)]
        public string WorkingDirectory
        {
            get { return _workingDirectory; }
            set { SetPropertyWithValidation(ref _workingDirectory, value); }
        }

        [PropertyValidator("SnapshotDir",
            Validator = typeof(FieldRequiredValidator),
            Error = "Field is required", UpdateSourceOnError = true)]
        public string SnapshotDir
        {
            get { return _snapshotDir; }
            set { SetPropertyWithValidation(ref _snapshotDir, value); }
        }

        [PropertyValidator("FileSystemExclusionsPath",
            Validator = typeof(FieldRequiredValidator),
            Error = "Field is required", UpdateSourceOnError = true)]
        public string FileSystemExclusionsPath
        {
            get { return _fileSystemExclusionsPath; }
            set { SetPropertyWithValidation(ref _fileSystemExclusionsPath, value); }
        }

        [PropertyValidator("RegistryExclusionsPath",
            Validator = typeof(FieldRequiredValidator),
            Error = "Field is required", UpdateSourceOnError = true)]
        public string RegistryExclusionsPath
        {
            get { return _registryExclusionsPath; }
            set { SetPropertyWithValidation(ref _registryExclusionsPath, value); }
        }

        [PropertyValidator("DefaultCabName",
            Validator = typeof(FieldRequiredValidator),
            Error = "Field is required", UpdateSourceOnError = true)]
        public string DefaultCabName
        {
            get { return _defaultCabName; }
            set { SetPropertyWithValidation(ref _defaultCabName, value); }
        }

        [PropertyValidator("TemplatePath",
            Validator = typeof(FieldRequiredValidator),
            Error = "Field is required", UpdateSourceOnError = true)]
        public string TemplatePath
        {
            get { return _templatePath; }
            set { SetPropertyWithValidation(ref _templatePath, value); }
        }

        public CabBuildMethod DefaultBuildMethod
        {
            get { return _defaultBuildMethod; }
            set { SetProperty(ref _defaultBuildMethod, value); }
        }

        public CompressionLevel DefaultCompressionLevel
        {
            get { return _defaultCompressionLevel; }
            set { SetProperty(ref _defaultCompressionLevel, value); }
        }

        [PropertyValidator("DefaultInnerCabSize",
            Validator = typeof(FieldRequiredValidator),
            Error = "Field is required", UpdateSourceOnError = true)]
        [PropertyValidator("DefaultInnerCabSize", Validator = typeof(NumbersOnlyValidator),
            Error = "Field allows numeric characters only", UpdateSourceOnError = true)]
        public string DefaultInnerCabSize
        {
            get { return _defaultInnerCabSize; }
            set { SetPropertyWithValidation(ref _defaultInnerCabSize, value); }
        }

        [PropertyValidator("DefaultOuterCabSize",
            Validator = typeof(FieldRequiredValidator),
            Error = "Field is required", UpdateSourceOnError = true)]
        [PropertyValidator("DefaultOuterCabSize", Validator = typeof(NumbersOnlyValidator),
            Error = "Field allows numeric characters only", UpdateSourceOnError = true)]
        public string DefaultOuterCabSize
        {
            get { return _defaultOuterCabSize; }
            set { SetPropertyWithValidation(ref _defaultOuterCabSize, value); }
        }

        public ObservableList<ExclusionModel> FileSystemExclusions
        {
            get { return _fileSystemExclusions; }
            set { SetProperty(ref _fileSystemExclusions, value); }
        }

        public ObservableList<ExclusionModel> RegistryExclusions
        {
            get { return _registryExclusions; }
            set { SetProperty(ref _registryExclusions, value); }
        }

        /// <summary>
        /// These three lists are read from the BuildMsiViewModel instance on every get, so this
        /// window offers the same options as that view model.
        /// </summary>
        public IDictionary<Platform, string> AvailablePlatforms
        {
            get { return DependencyManager.Find<BuildMsiViewModel>().AvailablePlatforms; }
        }

        public IEnumerable<CompressionLevel> AvailableCompressionLevels
        {
            get { return DependencyManager.Find<BuildMsiViewModel>().AvailableCompressionLevels; }
        }

        public IEnumerable<BuildMsiViewModel.BuildMethod> AvailableBuildMethods
        {
            get { return DependencyManager.Find<BuildMsiViewModel>().AvailableBuildMethods; }
        }

        public IDictionary<string, string> Names
        {
            get { return NameSelection; }
        }

        /// <summary>
        /// On save, every edited field is written back to the app settings config and saved before
        /// SaveExclusions runs; SaveExclusions may change the exclusion paths and save again. On
        /// any other close, the shared exclusion configs are reloaded from the stored paths. This
        /// undoes lists that HandlePropertyChanged loaded from a newly chosen file that was never
        /// saved.
        /// </summary>
        public override void OnWindowClosing()
        {
            if (IsSaveSelected)
            {
                _mrpAppSettingsConfig.WorkingDir = _workingDirectory;
                _mrpAppSettingsConfig.SnapshotDir = _snapshotDir;
                _mrpAppSettingsConfig.FileSystemExclusions = _fileSystemExclusionsPath;
                _mrpAppSettingsConfig.RegistryExclusions = _registryExclusionsPath;
                _mrpAppSettingsConfig.DefaultCabName = _defaultCabName;
                _mrpAppSettingsConfig.UserTemplatePath = _templatePath;
                _mrpAppSettingsConfig.DefaultBuildMethod = _defaultBuildMethod;
                _mrpAppSettingsConfig.DefaultCompressionLevel = _defaultCompressionLevel;
                // IsSaveSelected is only set when CheckErrors finds no errors, and these fields
                // carry required and numbers-only validators.
                _mrpAppSettingsConfig.DefaultInnerCabSize = _defaultInnerCabSize.ToInt();
                _mrpAppSettingsConfig.DefaultOuterCabSize = _defaultOuterCabSize.ToInt();

                _mrpAppSettingsConfig.Save(false, false, string.Empty);

                SaveExclusions();
            }
            else
            {
                _fileSystemExclusionConfig.ReloadFromSource(_mrpAppSettingsConfig.FileSystemExclusions.ExpandEnvVars());
                _registryExclusionConfig.ReloadFromSource(_mrpAppSettingsConfig.RegistryExclusions.ExpandEnvVars());
            }
        }

        private void Save()
        {
            ReNotifyErrors();

            // An error on this view model, or on any row in either exclusion list, blocks the save
            // and keeps the window open.
            if (!CheckErrors())
            {
                IsSaveSelected = true;
                CloseWindow();
            }
        }

        private void Cancel()
        {
            // IsSaveSelected stays false here, so OnWindowClosing reloads the exclusion configs
            // instead of saving.
            ClearErrors();

            CloseWindow();
        }

        private bool CheckErrors()
        {
            if (HasErrors)
                return true;

            return _fileSystemExclusions.Any(exc => exc.HasErrors) || _registryExclusions.Any(exc => exc.HasErrors);
        }

        private void ChangeWorkingDir()
        {
            // The current value is expanded so that a path stored with environment variables still
            // opens the picker in the right folder. The folder picked is stored exactly as the
            // dialog returns it.
            ChangeDir(path => { WorkingDirectory = path; }, WorkingDirectory.ExpandEnvVars());
        }

        private void ChangeSnapshotDir()
        {
            ChangeDir(path => { SnapshotDir = path; }, SnapshotDir.ExpandEnvVars());
        }

        private void ChangeTemplatePath()
        {
            ChangeDir(path => { TemplatePath = path; }, TemplatePath.ExpandEnvVars());
        }

        private void ChangeFileExclusionPath()
        {
            string expandedPath = FileSystemExclusionsPath.ExpandEnvVars();
            // An empty path gives a null start folder; otherwise the dialog opens in the folder
            // holding the current file, e.g. C:\cfg\fs.xml gives C:\cfg.
            string initialDir = expandedPath.IsNotEmpty() ? Path.GetDirectoryName(expandedPath) : null;
            
            ChangeExclusionPath(path => { FileSystemExclusionsPath = path; }, initialDir);
        }

        private void ChangeRegistryExclusionPath()
        {
            string expandedPath = RegistryExclusionsPath.ExpandEnvVars();
            string initialDir = expandedPath.IsNotEmpty() ? Path.GetDirectoryName(expandedPath) : null;
            
            ChangeExclusionPath(path => { RegistryExclusionsPath = path; }, initialDir);
        }

        /// <summary>
        /// Shows a folder picker seeded with the given directory and passes the chosen folder to
        /// updateAction only on Ok. The using block disposes the dialog either way. Assigning
        /// through the action goes through the property setter and its validators.
        /// </summary>
        private void ChangeDir(Action<string> updateAction, string initialDirectory)
        {
            using (var dialog = new CommonOpenFileDialog
            {
                InitialDirectory = initialDirectory,
                IsFolderPicker = true,
                Title = "Select Folder"
            })
            {
                if (dialog.ShowDialog() == CommonFileDialogResult.Ok)
                {
                    updateAction(dialog.FileName);
                }
            }
        }

        /// <summary>
        /// Shows an XML file picker. ShowDialog returns a nullable bool, so GetValueOrDefault
        /// treats a missing result as a cancel, and an empty file name is ignored as well. The
        /// action sets one of the path properties, whose name HandlePropertyChanged reacts to.
        /// </summary>
        private void ChangeExclusionPath(Action<string> updateAction, string initialDirectory)
        {
            var dialog = new OpenFileDialog
            {
                InitialDirectory = initialDirectory,
                DefaultExt = ".xml",
                Filter = "Exclusion XML file|*.xml"
            };

            if (dialog.ShowDialog().GetValueOrDefault() && dialog.FileName.IsNotEmpty())
            {
                updateAction(dialog.FileName);
            }
        }

        /// <summary>
        /// Writes both exclusion files whenever either list was modified. First, a path that points
        /// at the application's default exclusion file is redirected to the per-user default, both
        /// here and in the app settings config, keeping its unexpanded form. Then both configs get
        /// their lists replaced and their folders created if missing, and both are saved. Finally
        /// the app settings are saved again to keep any redirected path.
        /// </summary>
        private void SaveExclusions()
        {
            if (!_fileSystemExclusionsModified && !_registryExclusionsModified)
                return;

            string fsExclPath = _fileSystemExclusionsPath.ExpandEnvVars();
            string regExclPath = _registryExclusionsPath.ExpandEnvVars();

            // Both sides are expanded before comparing, so a path written with environment
            // variables matches its expanded form.
            if (FileSystemExclusionConfig.DefaultAppPath.ExpandEnvVars().PathEquals(fsExclPath))
            {
                _fileSystemExclusionsPath = _mrpAppSettingsConfig.FileSystemExclusions =
                    FileSystemExclusionConfig.DefaultUserPath;
                fsExclPath = FileSystemExclusionConfig.DefaultUserPath.ExpandEnvVars();
            }
            if (RegistryExclusionConfig.DefaultAppPath.ExpandEnvVars().PathEquals(regExclPath))
            {
                _registryExclusionsPath = _mrpAppSettingsConfig.RegistryExclusions =
                    RegistryExclusionConfig.DefaultUserPath;
                regExclPath = RegistryExclusionConfig.DefaultUserPath.ExpandEnvVars();
            }

            // Each row becomes a new exclusion object; ExpandedPath is computed here from Path,
            // since the row model keeps only Path.
            _fileSystemExclusionConfig.ReplaceExclusions(_fileSystemExclusions.Select(exc => new FileSystemExclusion
            {
                Path = exc.Path,
                IsRegex = exc.IsRegex,
                ExcludeAtCapture = exc.ExcludeAtCapture,
                ExcludeOnlyIfEmpty = exc.ExcludeOnlyIfEmpty,
                ExpandedPath = exc.Path.ExpandEnvVars()
            }).ToList());
            // The name is mapped back from the row: a set Name wins, otherwise NameText unless it
            // is empty, otherwise null. E.g. Name "" gives "", Name null with NameText "Run" gives
            // "Run", and NameText "" or null gives null.
            _registryExclusionConfig.ReplaceExclusions(_registryExclusions.Select(exc => new RegistryExclusion
            {
                Path = exc.Path,
                IsRegex = exc.IsRegex,
                Name = exc.Name ?? (exc.NameText != string.Empty ? exc.NameText : null),
                ExcludeAtCapture = exc.ExcludeAtCapture,
                ExpandedPath = exc.Path.ExpandEnvVars()
            }).ToList());

            // Each file's folder is created if it does not exist, before the config Save calls
            // write into it.
            var fsExclDir = Path.GetDirectoryName(fsExclPath);
            if (!Directory.Exists(fsExclDir))
            {
                Directory.CreateDirectory(fsExclDir);
            }
            var regExclDir = Path.GetDirectoryName(regExclPath);
            if (!Directory.Exists(regExclDir))
            {
                Directory.CreateDirectory(regExclDir);
            }

            _fileSystemExclusionConfig.Save(fsExclPath);
            _registryExclusionConfig.Save(regExclPath);

            // Saved again because the redirect above may have changed the exclusion paths stored
            // in the app settings.
            _mrpAppSettingsConfig.Save(false, false, string.Empty);
        }

        /// <summary>
        /// When an exclusion path property changes to a file that exists, the matching shared
        /// config is reloaded from that file. The list is then refilled with new rows, and handlers
        /// are attached to them. A path to a file that does not exist leaves the current list as it
        /// is. Both paths are expanded on every call, whichever property changed.
        /// </summary>
        private void HandlePropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            string fsExclPath = _fileSystemExclusionsPath.ExpandEnvVars();
            if ("FileSystemExclusionsPath".Equals(args.PropertyName) && File.Exists(fsExclPath))
            {
                _fileSystemExclusionConfig.ReloadFromSource(fsExclPath);
                _fileSystemExclusions.Reset(ConvertFileSystemExclusionsConfigToModel());
                _fileSystemExclusions.ForEach(excl => excl.PropertyChanged += (o, e) => _fileSystemExclusionsModified = true);
                // The flag is cleared last, so the freshly loaded list counts as unmodified even
                // if Reset raised CollectionChanged.
                _fileSystemExclusionsModified = false;
            }

            string regExclPath = _registryExclusionsPath.ExpandEnvVars();
            if ("RegistryExclusionsPath".Equals(args.PropertyName) && File.Exists(regExclPath))
            {
                _registryExclusionConfig.ReloadFromSource(regExclPath);
                _registryExclusions.Reset(ConvertRegistryExclusionsConfigToModel());
                _registryExclusions.ForEach(excl => excl.PropertyChanged += (o, e) => _registryExclusionsModified = true);
                _registryExclusionsModified = false;
            }
        }

        /// <summary>
        /// Builds rows from the shared config's current exclusions. Select is lazy, so the rows are
        /// created when the caller enumerates the result.
        /// </summary>
        private IEnumerable<ExclusionModel> ConvertFileSystemExclusionsConfigToModel()
        {
            return _fileSystemExclusionConfig.Exclusions.Select(exc => new ExclusionModel
            {
                Path = exc.Path,
                IsRegex = exc.IsRegex,
                ExcludeAtCapture = exc.ExcludeAtCapture,
                ExcludeOnlyIfEmpty = exc.ExcludeOnlyIfEmpty
            });
        }

        private IEnumerable<ExclusionModel> ConvertRegistryExclusionsConfigToModel()
        {
            // Only a name found in Names keeps a Name value, with its label in NameText; any other
            // name goes into NameText as it is, with Name null. E.g. "" gives Name "" and NameText
            // "(Default)", "Run" gives Name null and NameText "Run", and null gives null for both.
            return _registryExclusionConfig.Exclusions.Select(exc => new ExclusionModel
            {
                Path = exc.Path,
                IsRegex = exc.IsRegex,
                Name = exc.Name != null && Names.ContainsKey(exc.Name) ? exc.Name : null,
                NameText = exc.Name != null && Names.ContainsKey(exc.Name) ? Names[exc.Name] : exc.Name,
                ExcludeAtCapture = exc.ExcludeAtCapture
            });
        }
    }
}
