/*
 * Holds a label, a text value and a validation flag as dependency properties, so a control
 * template, styles or bindings can display and react to them. The class has no logic of its own.
 * How the values appear, and whether Validate changes anything, depends entirely on whatever
 * template reads them.
 */
using System.Windows;
using System.Windows.Controls;

namespace SelraTix.WPF.Fluent.Controls
{
    /// <summary>
    /// This control is used to display label and text data.
    /// </summary>
    public class DataTextControl : Control
    {
        #region Properties

        /// <summary>
        /// Label and Text both register null metadata, so each reads null until a value is set or
        /// bound.
        /// </summary>
        public static readonly DependencyProperty LabelProperty =
            DependencyProperty.RegisterAttached("Label", typeof(string), typeof(DataTextControl), null);

        public static readonly DependencyProperty TextProperty =
            DependencyProperty.RegisterAttached("Text", typeof(string), typeof(DataTextControl), null);

        /// <summary>
        /// PropertyMetadata(true) makes Validate true by default, so content counts as validated
        /// unless a consumer sets it to false.
        /// </summary>
        public static readonly DependencyProperty ValidateProperty =
            DependencyProperty.RegisterAttached("Validate", typeof(bool), typeof(DataTextControl), new PropertyMetadata(true));

        #endregion

        /// <summary>
        /// Gets or sets the label that is associated with the text of the control.
        /// </summary>
        public string Label
        {
            get { return (string)GetValue(LabelProperty); }
            set { SetValue(LabelProperty, value); }
        }

        /// <summary>
        /// Gets or sets the textual content of the control.
        /// </summary>
        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the control should validate content set to the <see cref="Text"/>.
        /// </summary>
        public bool Validate
        {
            get { return (bool)GetValue(ValidateProperty); }
            set { SetValue(ValidateProperty, value); }
        }
    }
}
