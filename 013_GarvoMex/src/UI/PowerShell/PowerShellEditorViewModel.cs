/*
 * Holds the state a PowerShell script editor view binds to: the open project's folder, the edited
 * file, the text of the workspace's .vscode settings file, the toolkit reference script paths, the
 * snippets JSON and whether PSES is used. Project open, save and close actions arrive through
 * Process, and snippet or settings changes arrive as messenger messages. Each of these recomputes
 * the properties it affects. Settings, snippets and reference scripts are withheld while no
 * license is present, so a license change only shows after one of these triggers.
 */
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using SelraTix.Commons;
using SelraTix.Licensing;
using GarvoMex.Snippets;
using GarvoMex.UI.General;
using GarvoMex.UI.ScriptExplorer;
using GarvoMex.UI.Settings;

namespace GarvoMex.UI.PowerShell;

internal partial class PowerShellEditorViewModel : ObservableRecipient, IProjectActionProcessor
{
	private readonly LicenseManager _licenseManager;
	private readonly SnippetsManager _snippetsManager;

	[ObservableProperty]
	private string? _workspace;
	[ObservableProperty]
	private string? _editedFile;
	[ObservableProperty]
	private string? _configuredEditedFileName;
	[ObservableProperty]
	private List<string>? _referenceFiles;
	[ObservableProperty]
	private string? _snippets;
	[ObservableProperty]
	private string? _settings;
	[ObservableProperty]
	private bool _usePSES;

	public PowerShellEditorViewModel(LicenseManager licenseManager, SnippetsManager snippetsManager, MwAppSettings settings)
	{
		_licenseManager = licenseManager;
		_snippetsManager = snippetsManager;
		// Only UsePSES and Snippets are filled at construction; the values that depend on the
		// workspace stay null until a project is opened.
		UsePSES = IsPSESEnabled(settings);
		Snippets = GetSnippets();

		Messenger.Register<PowerShellEditorViewModel, SnippetsUpdatedMessage>(this, (r, m) =>
		{
			Receive(m);
		});

		Messenger.Register<PowerShellEditorViewModel, SettingsUpdatedMessage>(this, (r, m) =>
		{
			Receive(m);
		});
	}

	[RequiresUnreferencedCode("The type of the current instance cannot be statically discovered.")]
	public void Process(ProjectActionProcessorArgs args)
	{
		if (args.Action == ProjectAction.Open)
		{
			Workspace = args.Project.Path;
			// Workspace must be assigned first because GetSettings and GetReferenceFiles read it.
			// ConfiguredEditedFileName must already be set, since Path.Combine throws on a null
			// part.
			EditedFile = Path.Combine(Workspace, ConfiguredEditedFileName);
			Settings = GetSettings();
			ReferenceFiles = GetReferenceFiles();
		}
		else if (args.Action == ProjectAction.Saved)
		{
			// A save to the same path changes nothing; a save under another path reloads
			// everything just as Open does.
			if (!args.Project.Path.Equals(Workspace))
			{
				Workspace = args.Project.Path;
				EditedFile = Path.Combine(Workspace, ConfiguredEditedFileName);
				Settings = GetSettings();
				ReferenceFiles = GetReferenceFiles();
			}
		}
		else if (args.Action == ProjectAction.Close)
		{
			// Closing clears every workspace-bound value but keeps Snippets and UsePSES, which do
			// not depend on a project.
			Workspace = null;
			EditedFile = null;
			Settings = null;
			ReferenceFiles = null;
		}
	}

	private string? GetSettings()
	{
		// Returns null when there is no project or no license, and also when the project has no
		// .vscode/settings.json, so the editor receives either the raw file text or nothing.
		if (Workspace.IsEmpty() || _licenseManager.GetLicense() == null)
		{
			return null;
		}

		string settingsFile = Path.Combine(Workspace, ".vscode", "settings.json");
		if (!File.Exists(settingsFile))
		{
			return null;
		}

		return File.ReadAllText(settingsFile);
	}

	private string? GetSnippets()
	{
		if (_licenseManager.GetLicense() == null)
		{
			return null;
		}

		return _snippetsManager.ReadJson();
	}

	private bool IsPSESEnabled(MwAppSettings settings)
	{
		return settings.EnablePSES;
	}

	private List<string> GetReferenceFiles()
	{
		List<string> files = new List<string>();

		// Always returns a list, never null. With no workspace or no license it is empty, and the
		// three toolkit scripts are listed without checking that they exist.
		if (Workspace.IsEmpty())
		{
			return files;
		}

		if (_licenseManager.GetLicense() != null)
		{
			files.Add(Path.Combine(Workspace, "AppDeployToolkit", "AppDeployToolkitExtensions.ps1"));
			files.Add(Path.Combine(Workspace, "AppDeployToolkit", "AppDeployToolkitHelp.ps1"));
			files.Add(Path.Combine(Workspace, "AppDeployToolkit", "AppDeployToolkitMain.ps1"));
		}

		return files;
	}

	private void Receive(SnippetsUpdatedMessage message)
	{
		Snippets = GetSnippets();
	}

	private void Receive(SettingsUpdatedMessage message)
	{
		// A snippets-file change only reloads snippets. An EnablePSES change updates the flag and
		// refreshes every license-gated value.
		if (message.IsUpdated(nameof(message.Settings.UserSnippetsFile)))
		{
			Snippets = GetSnippets();
		}
		else if (message.IsUpdated(nameof(message.Settings.EnablePSES)))
		{
			UsePSES = IsPSESEnabled(message.Settings);
			Settings = GetSettings();
			ReferenceFiles = GetReferenceFiles();
			Snippets = GetSnippets();
		}
	}
}
