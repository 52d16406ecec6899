/*
 * A content control that shows the validation messages for one property of a bound
 * INotifyDataErrorInfo object. ValidatedProperty names the property. Setting ValidationContext
 * clears Errors, detaches the handler kept for the previous context, and attaches a new
 * ErrorsChanged handler that rewrites Errors whenever that property's errors change.
 * ValidatedProperty is read only when the context changes, so it must be set before
 * ValidationContext for the control to subscribe.
 */
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Runtime.CompilerServices;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;

namespace GarvoMex.UI.Validation;

public class ValidatedControl : ContentControl
{
    public static readonly DependencyProperty ValidationContextProperty =
        DependencyProperty.RegisterAttached("ValidationContext", typeof(object), typeof(ValidatedControl), new PropertyMetadata(null, OnValidationContextPropertyChanged));

    public static readonly DependencyProperty ValidatedPropertyProperty =
        DependencyProperty.RegisterAttached("ValidatedProperty", typeof(string), typeof(ValidatedControl), null);

    public static readonly DependencyProperty ErrorsProperty =
        DependencyProperty.RegisterAttached("Errors", typeof(string), typeof(ValidatedControl), null);

    /// <summary>
    /// Keyed weakly by control so the handler can be found and detached later, without the table
    /// keeping the control alive.
    /// </summary>
    private static readonly ConditionalWeakTable<DependencyObject, EventHandler<DataErrorsChangedEventArgs>> ErrorsChangedHandlers = new();

    public object ValidationContext
    {
        get { return GetValue(ValidationContextProperty); }
        set { SetValue(ValidationContextProperty, value); }
    }

    public string ValidatedProperty
    {
        get { return (string)GetValue(ValidatedPropertyProperty); }
        set { SetValue(ValidatedPropertyProperty, value); }
    }

    public string Errors
    {
        get { return (string)GetValue(ErrorsProperty); }
        set { SetValue(ErrorsProperty, value); }
    }

    private static void OnValidationContextPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
    {
        // Clears old messages first, so they are gone even when the new context is null or has no
        // error info.
        sender.SetValue(ErrorsProperty, null);
        if (args.OldValue is INotifyDataErrorInfo oldValidationInfo && ErrorsChangedHandlers.TryGetValue(sender, out var oldHandler))
        {
            oldValidationInfo.ErrorsChanged -= oldHandler;
            ErrorsChangedHandlers.Remove(sender);
        }
        var validationContext = args.NewValue;

        if (validationContext is not INotifyDataErrorInfo validationInfo)
        {
            return;
        }

        var propertyName = (string)sender.GetValue(ValidatedPropertyProperty);

        if (string.IsNullOrEmpty(propertyName))
        {
            return;
        }

        EventHandler<DataErrorsChangedEventArgs> handler = (source, eventArgs) =>
        {
            // ErrorsChanged fires for every property of the context, so changes to other
            // properties are ignored.
            if (eventArgs.PropertyName == propertyName)
            {
                sender.SetValue(ErrorsProperty, ErrorsToString(validationInfo.GetErrors(propertyName)));
            }
        };
        validationInfo.ErrorsChanged += handler;
        // AddOrUpdate replaces any earlier entry for this control.
        ErrorsChangedHandlers.AddOrUpdate(sender, handler);

        // Shows errors that already exist instead of waiting for the next change.
        sender.SetValue(ErrorsProperty, ErrorsToString(validationInfo.GetErrors(propertyName)));
    }

    private static string ErrorsToString(IEnumerable errors)
    {
        // ObjectValidationResult entries are dropped so the nested-error marker never appears as
        // text; for example two results "A" and "B" become "A" and "B" on separate lines.
        var messages = errors.OfType<ValidationResult>()
               .Where(vr => vr is not ObjectValidationResult)
               .Select(vr => vr.ErrorMessage);

        return string.Join(Environment.NewLine, messages);
    }
}
