/*
 * Stand-in for MahApps.Metro's dialog settings and result types: the members BriroVex uses.
 */
namespace MahApps.Metro.Controls.Dialogs
{
    public enum MessageDialogStyle
    {
        Affirmative,
        AffirmativeAndNegative,
        AffirmativeAndNegativeAndSingleAuxiliary
    }

    public enum MessageDialogResult
    {
        Canceled = -1,
        Negative = 0,
        Affirmative = 1,
        FirstAuxiliary
    }

    public enum MetroDialogColorScheme
    {
        Theme
    }

    public class MetroDialogSettings
    {
        public string AffirmativeButtonText { get; set; } = "OK";

        public string NegativeButtonText { get; set; } = "Cancel";

        public string FirstAuxiliaryButtonText { get; set; }

        public MessageDialogResult DefaultButtonFocus { get; set; } = MessageDialogResult.Affirmative;

        public MetroDialogColorScheme ColorScheme { get; set; } = MetroDialogColorScheme.Theme;
    }
}
