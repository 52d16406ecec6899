/*
 * Copies the string in the Text dependency property to the clipboard when the button is clicked.
 * It then starts a storyboard named in the control template, if one exists. The constructor wires
 * the click handler, so every instance behaves this way without extra setup, and Text is read at
 * click time, so later binding updates are used.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace SelraTix.WPF.Fluent.Controls
{
    /// <summary>
    /// Represents a button that copies text to the clipboard when clicked.
    /// </summary>
    public class CopyButton : Button
    {
        /// <summary>
        /// Metadata is null, so Text defaults to null until set or bound.
        /// </summary>
        public static readonly DependencyProperty TextProperty =
            DependencyProperty.RegisterAttached("Text", typeof(string), typeof(CopyButton), null);

        /// <summary>
        /// This button is used to copy text to the clipboard.
        /// </summary>
        public CopyButton()
        {
            this.Click += CopyButton_Click;
        }

        /// <summary>
        /// Gets or sets the text to be copied when the button is clicked.
        /// </summary>
        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        /// <summary>
        /// Handles the click of the button.
        /// </summary>
        private void CopyButton_Click(object sender, RoutedEventArgs e)
        {
            var text = this.Text;
            // Null or empty text skips the clipboard call and leaves the current clipboard
            // contents unchanged.
            if (!string.IsNullOrEmpty(text))
            {
                Clipboard.SetText(text);
            }

            // Runs whether or not text was copied; GetTemplateChild finds only named template
            // elements, so nothing plays without that name.
            if (this.GetTemplateChild("CopyToClipboardSuccessAnimation") is Storyboard storyboard)
            {
                storyboard.Begin();
            }
        }
    }
}
