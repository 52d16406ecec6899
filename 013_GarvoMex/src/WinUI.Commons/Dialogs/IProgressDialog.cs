using SelraTix.Commons;

namespace SelraTix.WinUI.Commons.Dialogs;

/// <summary>
/// A dialog's view model that shows the progress of a background task.
/// </summary>
public interface IProgressDialog
{
    ProgressCallback ProgressCallback { get; }

    Task BackgroundTask { get; }
}
