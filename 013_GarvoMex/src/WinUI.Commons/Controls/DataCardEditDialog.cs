/*
 * Builds a form by reflection each time its DataContext changes. It walks the view model's public
 * instance properties, finds each one's DataCardMetadata on the property or on its generated
 * backing field, and adds one two-way bound editor chosen by type and metadata. It binds the
 * dialog's keep-open flag to HasErrors, which DialogManager checks on the primary button, so Save
 * stays blocked while errors remain. A property marked Unwrap is followed by a nested dialog bound
 * to its value.
 */
using System.Reflection;
using GarvoMex.UI.Dialogs;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Data;

namespace SelraTix.WinUI.Commons.Controls;

/// <summary>
/// Edits the values of a view model that carry [DataCardMetadata]: a text box per value (a check
/// box for a bool, a password box, a combo box for ItemSource; a Browse button for a Browsable
/// one), bound two-way, in a dialog with Save and Cancel that stays open while the view model has
/// errors. Built in code: it has no XAML.
/// </summary>
public sealed class DataCardEditDialog : UserControl
{
    /// <summary>
    /// The panel is reused: each Build clears it first.
    /// </summary>
    private readonly StackPanel _panel = new() { Spacing = 12, MinWidth = 400 };

    public DataCardEditDialog()
    {
        Content = new ScrollViewer { Content = _panel };
        DialogHelper.SetPrimaryButtonText(this, "Save");
        DialogHelper.SetCloseButtonText(this, "Cancel");
        // Rebuilds on every DataContext change, including DialogManager setting it after creating
        // this view.
        DataContextChanged += (_, _) => Build();
    }

    private void Build()
    {
        _panel.Children.Clear();
        // A null DataContext leaves the form empty.
        if (DataContext is not { } viewModel)
        {
            return;
        }

        if (viewModel is System.ComponentModel.INotifyDataErrorInfo errors)
        {
            // The binding tracks HasErrors as it changes, so clearing the last error lets Save
            // close the dialog.
            SetBinding(DialogHelper.DoNotCloseOnPrimaryButtonClickProperty,
                new Binding { Source = viewModel, Path = new PropertyPath(nameof(errors.HasErrors)) });
        }

        // NaN is the attribute's unset value; a property's width read later in the loop overrides
        // this one.
        if (viewModel.GetType().GetCustomAttribute<DataCardMetadataAttribute>() is { } classMetadata && !double.IsNaN(classMetadata.EditDialogWidth))
        {
            DialogHelper.SetWidth(this, classMetadata.EditDialogWidth);
        }

        // NonPublic is needed because generated backing fields are private.
        const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        foreach (var property in viewModel.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public))
        {
            // Example: a property named LogoPath is looked up as the field _logoPath; an attribute
            // on the property itself wins.
            var metadata = property.GetCustomAttribute<DataCardMetadataAttribute>()
                ?? viewModel.GetType().GetField("_" + char.ToLowerInvariant(property.Name[0]) + property.Name[1..], flags)
                    ?.GetCustomAttribute<DataCardMetadataAttribute>();
            // Skipped when there is no metadata, when it is not editable and has no choices, or
            // when there is no setter. A read-only choice list (IsEditable false with ItemSource)
            // still gets a combo box.
            if (metadata == null || (!metadata.IsEditable && metadata.ItemSource == null) || !property.CanWrite)
            {
                continue;
            }

            if (!double.IsNaN(metadata.EditDialogWidth))
            {
                DialogHelper.SetWidth(this, metadata.EditDialogWidth);
            }

            var binding = new Binding { Source = viewModel, Path = new PropertyPath(property.Name), Mode = BindingMode.TwoWay };
            FrameworkElement editor;
            // Checked first, so a bool with an ItemSource still gets a check box.
            if (property.PropertyType == typeof(bool) || property.PropertyType == typeof(bool?))
            {
                var checkBox = new CheckBox { Content = metadata.Name };
                checkBox.SetBinding(Microsoft.UI.Xaml.Controls.Primitives.ToggleButton.IsCheckedProperty, binding);
                editor = checkBox;
            }
            else if (metadata.ItemSource != null)
            {
                var comboBox = new ComboBox { Header = metadata.Name, DisplayMemberPath = metadata.DisplayMemberPath, HorizontalAlignment = HorizontalAlignment.Stretch, IsEditable = metadata.IsEditable };
                // ItemSource names a property of the view model that holds the choices.
                comboBox.SetBinding(ItemsControl.ItemsSourceProperty, new Binding { Source = viewModel, Path = new PropertyPath(metadata.ItemSource) });
                comboBox.SetBinding(Microsoft.UI.Xaml.Controls.Primitives.Selector.SelectedItemProperty, binding);
                editor = comboBox;
            }
            else if (metadata.Password)
            {
                var passwordBox = new PasswordBox { Header = metadata.Name };
                passwordBox.SetBinding(PasswordBox.PasswordProperty, binding);
                editor = passwordBox;
            }
            else
            {
                // Pushes each keystroke to the view model, so its errors and the Save hold update
                // while the user types.
                binding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
                var textBox = new TextBox { Header = metadata.Name, PlaceholderText = metadata.Description, TextWrapping = TextWrapping.Wrap };
                textBox.SetBinding(TextBox.TextProperty, binding);
                if (metadata.SanitizeInput != null)
                {
                    // Trimming on lost focus writes back through the binding; e.g. with
                    // SanitizeInput set to a double quote, "C:\Apps" typed with quotes becomes
                    // C:\Apps.
                    textBox.LostFocus += (_, _) => textBox.Text = textBox.Text.Trim(metadata.SanitizeInput.ToCharArray());
                }

                editor = textBox;
            }

            ToolTipService.SetToolTip(editor, metadata.Description);
            // Needs both the flag and a command name; otherwise no Browse button is added.
            if (metadata.Browsable && metadata.BrowsableCommand != null)
            {
                // A Browse button beside the value runs the view model's command that picks it.
                var browse = new Button { Content = "Browse...", VerticalAlignment = VerticalAlignment.Bottom };
                browse.SetBinding(Microsoft.UI.Xaml.Controls.Primitives.ButtonBase.CommandProperty, new Binding { Source = viewModel, Path = new PropertyPath(metadata.BrowsableCommand) });
                var row = new Grid { ColumnSpacing = 8 };
                row.ColumnDefinitions.Add(new ColumnDefinition());
                row.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                Grid.SetColumn(browse, 1);
                row.Children.Add(editor);
                row.Children.Add(browse);
                editor = row;
            }

            _panel.Children.Add(editor);

            // The nested dialog rebuilds itself when the property's value changes, because its own
            // DataContextChanged runs Build.
            if (metadata.Unwrap)
            {
                // The chosen value's own fields follow it (a signing method's settings).
                var inner = new DataCardEditDialog();
                inner.SetBinding(DataContextProperty, new Binding { Source = viewModel, Path = new PropertyPath(property.Name) });
                _panel.Children.Add(inner);
            }
        }
    }
}
