namespace SelraTix.WinUI.Commons.Controls;

/// <summary>
/// How a view model's value shows on a data card and in its edit dialog (DataCardEditDialog).
/// On the property or on the field behind an [ObservableProperty] (on the class: the dialog's width).
/// </summary>
[AttributeUsage(AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Field)]
public class DataCardMetadataAttribute : Attribute
{
    public string Name { get; set; }

    public string Description { get; set; }

    /// <summary>
    /// The value can be chosen with a browse button (BrowsableCommand names the view model's command).
    /// </summary>
    public bool Browsable { get; set; }

    public string BrowsableCommand { get; set; }

    public bool Password { get; set; }

    /// <summary>
    /// The name of the view model's property that lists the choices.
    /// </summary>
    public string ItemSource { get; set; }

    public string DisplayMemberPath { get; set; }

    public bool IsEditable { get; set; } = true;

    public bool Unwrap { get; set; }

    /// <summary>
    /// Characters taken off the start and end of what the user types.
    /// </summary>
    public string SanitizeInput { get; set; }

    public double EditDialogWidth { get; set; } = double.NaN;
}
