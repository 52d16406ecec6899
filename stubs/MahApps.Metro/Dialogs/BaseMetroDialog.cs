/*
 * Stand-in for MahApps.Metro's BaseMetroDialog: a panel shown in a MetroWindow's dialog overlay,
 * with a title, a message and a row of content below (buttons or a progress bar).
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace MahApps.Metro.Controls.Dialogs
{
    public abstract class BaseMetroDialog : ContentControl
    {
        private readonly TextBlock _message = new TextBlock { TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 8, 0, 16) };

        protected BaseMetroDialog(MetroWindow owner, string title, string message)
        {
            OwningWindow = owner;
            VerticalAlignment = VerticalAlignment.Center;
            HorizontalAlignment = HorizontalAlignment.Stretch;
            Focusable = true;
            _message.Text = message;

            Body = new StackPanel { Margin = new Thickness(40, 20, 40, 20) };
            if (!string.IsNullOrEmpty(title))
            {
                Body.Children.Add(new TextBlock { Text = title, FontSize = 20 });
            }
            Body.Children.Add(_message);

            Content = new Border { Background = SystemColors.WindowBrush, Child = Body };
        }

        public MetroWindow OwningWindow { get; }

        protected StackPanel Body { get; }

        protected void SetMessage(string message)
        {
            _message.Text = message;
        }

        internal void Show()
        {
            OwningWindow.AddDialog(this);
        }

        internal void Close()
        {
            OwningWindow.RemoveDialog(this);
        }
    }
}
