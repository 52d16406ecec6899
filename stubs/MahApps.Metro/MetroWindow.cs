/*
 * Stand-in for MahApps.Metro's MetroWindow: a plain WPF window whose template lays an overlay,
 * metroActiveDialogContainer, over its content. The dialogs of DialogManager are shown there, as
 * MahApps shows them, so they belong to the window and never block its thread.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using MahApps.Metro.Controls.Dialogs;

namespace MahApps.Metro.Controls
{
    public class MetroWindow : Window
    {
        private const string DialogContainerPart = "PART_MetroActiveDialogContainer";

        private Grid metroActiveDialogContainer;

        public MetroWindow()
        {
            var root = new FrameworkElementFactory(typeof(Grid));
            root.SetValue(Panel.BackgroundProperty, new TemplateBindingExtension(BackgroundProperty));

            var decorator = new FrameworkElementFactory(typeof(AdornerDecorator));
            decorator.AppendChild(new FrameworkElementFactory(typeof(ContentPresenter)));
            root.AppendChild(decorator);

            var container = new FrameworkElementFactory(typeof(Grid), DialogContainerPart);
            container.SetValue(Panel.BackgroundProperty, new SolidColorBrush(Color.FromArgb(0x99, 0, 0, 0)));
            container.SetValue(VisibilityProperty, Visibility.Collapsed);
            root.AppendChild(container);

            Template = new ControlTemplate(typeof(MetroWindow)) { VisualTree = root };
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            metroActiveDialogContainer = (Grid)GetTemplateChild(DialogContainerPart);
        }

        internal void AddDialog(BaseMetroDialog dialog)
        {
            if (metroActiveDialogContainer == null)
            {
                ApplyTemplate();
            }

            metroActiveDialogContainer.Children.Add(dialog);
            metroActiveDialogContainer.Visibility = Visibility.Visible;
            dialog.Focus();
        }

        internal void RemoveDialog(BaseMetroDialog dialog)
        {
            metroActiveDialogContainer.Children.Remove(dialog);
            if (metroActiveDialogContainer.Children.Count == 0)
            {
                metroActiveDialogContainer.Visibility = Visibility.Collapsed;
            }
        }
    }
}
