/*
 * Collects, once at construction, what a script-editing dialog binds to: the project folder as
 * workspace, the full path of the detection script support file, the project's
 * .vscode/settings.json text if present, snippet JSON and the EnablePSES setting. Each is an
 * observable property, so later changes notify bindings.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using GarvoMex.Snippets;
using System.IO;

namespace GarvoMex.UI.General
{
    internal partial class EditDetectionScriptDialogViewModel : ObservableObject
    {
        [ObservableProperty]
        private string _detectionScript;

        [ObservableProperty]
        private string _workspace;

        [ObservableProperty]
        private string _editedFile;

        [ObservableProperty]
        private string _settings;

        [ObservableProperty]
        private string _snippets;
        
        [ObservableProperty]
        private bool _usePSES;

        public EditDetectionScriptDialogViewModel(MwAppSettings settings, SnippetsManager snippetsManager, IAppDeployToolkitProjectManager projectManager)
        {
            Workspace = projectManager.GetProject().Path;
            EditedFile = Path.Combine(Workspace, projectManager.GetProject().FilesAndFolders.DetectionScriptSupportFileRelativePath);

            var settingsPath = Path.Combine(projectManager.GetProject().Path, ".vscode", "settings.json");

            // Settings stays null when the project has no .vscode settings file.
            if (File.Exists(settingsPath))
            {
                Settings = File.ReadAllText(settingsPath);
            }

            Snippets = snippetsManager.ReadJson();

            UsePSES = settings.EnablePSES;
        }
    }
}
