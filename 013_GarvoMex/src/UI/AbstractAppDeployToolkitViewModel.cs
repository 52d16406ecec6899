using System;
using System.Linq;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using GarvoMex.AppDeployToolkit;
using GarvoMex.UI.Messages;

namespace GarvoMex.UI;

/// <summary>
/// An abstract class that provides common functionality for AppDeployToolkit view models.
/// </summary>
public abstract class AbstractAppDeployToolkitViewModel : ObservableRecipient, IProjectActionProcessor
{
    private AppDeployToolkitProject? _project;
    private bool _isEditable;
    private bool _isV3Project;
    private bool _isV4Project;
    private bool _isV41Project;
    private bool _isV414Project;
    private Version? _version;
    private bool _isProjectChanging;

    /// <summary>
    /// Execute read operations on project load.
    /// </summary>
    /// <param name="project">The project instance.</param>
    /// <param name="projectAction">The action related to the load such as loading a project or reading a script.</param>
    protected abstract void DoRead(AppDeployToolkitProject project, ProjectAction projectAction);

    /// <summary>
    /// Execute write operations on project save.
    /// </summary>
    /// <param name="project">The project instance.</param>
    protected abstract void DoWrite(AppDeployToolkitProject project);

    /// <summary>
    /// Execute reset operations on project initialization or project closing.
    /// </summary>
    protected abstract void DoReset();

    /// <summary>
    /// Evaluate if the current project is editable for this module.
    /// </summary>
    /// <param name="project">The project to check.</param>
    /// <returns>A value indicating whether the project is editable.</returns>
    protected abstract bool EvaluateIfEditable(AppDeployToolkitProject project);

    /// <summary>
    /// Gets the project instance.
    /// </summary>
    public AppDeployToolkitProject? Project
    {
        get => _project;
        private set => SetProperty(ref _project, value);
    }

    /// <summary>
    /// Gets a value indicating whether the view model is editable.
    /// </summary>
    public bool IsEditable
    {
        get => _isEditable;
        private set => SetProperty(ref _isEditable, value);
    }

    /// <summary>
    /// Gets a value indicating whether the project is a version 3 project.
    /// </summary>
    public bool IsV3Project
    {
        get => _isV3Project;
        private set => SetProperty(ref _isV3Project, value);
    }

    /// <summary>
    /// Gets a value indicating whether the project is a version 4 project.
    /// </summary>
    public bool IsV4Project
    {
        get => _isV4Project;
        private set => SetProperty(ref _isV4Project, value);
    }

    /// <summary>
    /// Gets a value indicating whether the project is a version 4.1 project or greater.
    /// </summary>
    public bool IsV41Project
    {
        get => _isV41Project;
        private set => SetProperty(ref _isV41Project, value);
    }

    /// <summary>
    /// Gets a value indicating whether the project is a beta version 4.1.4 project or greater.
    /// </summary>
    public bool IsV414Project
    {
        get => _isV414Project;
        private set => SetProperty(ref _isV414Project, value);
    }

    /// <summary>
    /// Gets a value indicating whether the project is currently changing.
    /// </summary>
    public bool IsProjectChanging
    {
        get => _isProjectChanging;
        private set => SetProperty(ref _isProjectChanging, value);
    }

    /// <summary>
    /// Gets the version of the project.
    /// </summary>
    public Version? Version
    {
        get => _version;
        private set => SetProperty(ref _version, value);
    }

    /// <summary>
    /// Processes the specified project action.
    /// </summary>
    /// <param name="args">The arguments required for processing the project action.</param>
    /// <remarks>
    /// Do not forget to always call base.Process at the end of your override.
    /// </remarks>
    public virtual void Process(ProjectActionProcessorArgs args)
    {
        if (args.Action == ProjectAction.Load
            || args.Action == ProjectAction.ReadScript)
        {
            try
            {
                _isProjectChanging = true;

                // Unsubscribe from messages in case we changed the project
                UnsubscribeToProjectModifiedMessages();

                // Set the project
                Project = args.Project;

                // Evaluate if the project is editable
                IsEditable = EvaluateIfEditable(args.Project);

                // Determine if the project is v3
                IsV3Project = args.Project.MajorVersion == AdtVersion.V3;

                // Determine if the project is v4
                IsV4Project = args.Project.MajorVersion == AdtVersion.V4;

                // Determine if the project is v4.1 of greater
                IsV41Project = args.Project.Version >= new Version(4, 1);

                // Determine if the project is v4.1.4 beta of greater
                IsV414Project = args.Project.Version >= new Version(4, 1, 4);

                // Do we have to load?
                if (IsEditable)
                {
                    DoRead(args.Project, args.Action);

                    // Listen to PropertyChanged events to notify of project change
                    SubscribeToProjectModifiedMessages();
                }
                else
                {
                    DoReset();
                }
            }
            finally
            {
                _isProjectChanging = false;
            }
        }
        else if (args.Action == ProjectAction.Saving
                 || args.Action == ProjectAction.WriteScript)
        {
            // Do we have to save?
            if (IsEditable)
            {
                DoWrite(args.Project);
            }
        }
        else if (args.Action == ProjectAction.Close)
        {
            try
            {
                _isProjectChanging = true;

                // Unsubscribe from messages as we no longer have a project
                UnsubscribeToProjectModifiedMessages();

                // Reset the project
                Project = null;
                IsEditable = false;
                IsV3Project = false;
                IsV4Project = false;
                IsV41Project = false;
                IsV414Project = false;

                DoReset();
            }
            finally
            {
                _isProjectChanging = false;
            }
        }
    }

    /// <summary>
    /// Subscribe to project modified messages.
    /// </summary>
    protected virtual void SubscribeToProjectModifiedMessages()
    {
        // Listen to PropertyChanged events to notify of project change
        PropertyChanged += SendProjectModifiedMessages;
    }

    /// <summary>
    /// Unsubscribe to project modified messages.
    /// </summary>
    protected virtual void UnsubscribeToProjectModifiedMessages()
    {
        // Unsubscribe to PropertyChanged events to notify of project change
        PropertyChanged -= SendProjectModifiedMessages;
    }

    /// <summary>
    /// Handles property changed events and sends project modified messages if the project is not changing.
    /// </summary>
    /// <param name="sender">The sender of the event.</param>
    /// <param name="e">The event arguments containing property name information.</param>
    protected virtual void SendProjectModifiedMessages(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        if (!_isProjectChanging)
        {
            Messenger.Send(new ProjectModifiedMessage());
        }
    }
}
