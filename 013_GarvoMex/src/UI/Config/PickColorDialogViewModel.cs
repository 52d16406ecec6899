// The colour the accent colour dialog (PickColorDialog) edits; the configuration page reads it back.
using CommunityToolkit.Mvvm.ComponentModel;
using Windows.UI;

namespace GarvoMex.UI.Config;

internal partial class PickColorDialogViewModel(Color color) : ObservableObject
{
    [ObservableProperty]
    private Color _color = color;
}
