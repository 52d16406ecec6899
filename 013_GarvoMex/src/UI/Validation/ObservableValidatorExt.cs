/*
 * Extends the toolkit's ObservableValidator so that non-public instance fields marked with
 * ValidAttribute, holding one child validator or a collection of them, take part in this object's
 * validation. Validate walks those fields and validates each child before validating this object's
 * own properties. Subscribing sets a handler on each child's ErrorsChanged that revalidates the
 * parent property backed by that field. The PropertyChanging and PropertyChanged handlers detach
 * the old field value and attach the new one, mapping a property name to a field named with an
 * underscore and a lower-case first letter. The constructor only wires those change handlers, so
 * field values already present are hooked only when SubscribeToChildErrorsChangedEvents is called.
 */
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;

namespace GarvoMex.UI.Validation;

public abstract class ObservableValidatorExt : CommunityToolkit.Mvvm.ComponentModel.ObservableValidator
{
    [RequiresUnreferencedCode(
        "The type of the current instance cannot be statically discovered.")]
    public ObservableValidatorExt()
        : base(new Dictionary<object, object?>())
    {
        PropertyChanging += ObservableValidatorExt_PropertyChanging;
        PropertyChanged += ObservableValidatorExt_PropertyChanged;
    }

    /// <summary>
    /// Holds the one delegate a parent attached to this child's ErrorsChanged, so the unsubscribe
    /// path can detach that same delegate instance.
    /// </summary>
    public EventHandler<DataErrorsChangedEventArgs>? ErrorsChangedHandler { get; set; }

    [RequiresUnreferencedCode(
        "The type of the current instance cannot be statically discovered.")]
    public void SubscribeToChildErrorsChangedEvents()
    {
        // GetFields with these flags returns non-public instance fields visible on the runtime
        // type; private fields declared in a base class of that type are not included.
        var fields = GetType().GetFields(
            System.Reflection.BindingFlags.NonPublic |
            System.Reflection.BindingFlags.Instance);

        foreach (var field in fields)
        {
            var validAttribute = field.GetCustomAttribute<ValidAttribute>();

            if (validAttribute is null)
            {
                continue;
            }

            SubscribeToChildErrorsChangedEvents(field);
        }
    }

    [RequiresUnreferencedCode(
        "The type of the current instance cannot be statically discovered.")]
    public void Validate()
    {
        var fields = GetType().GetFields(
            System.Reflection.BindingFlags.NonPublic |
            System.Reflection.BindingFlags.Instance);

        foreach (var field in fields)
        {
            var validAttribute = field.GetCustomAttribute<ValidAttribute>();

            if (validAttribute is null)
            {
                continue;
            }

            var value = field.GetValue(this);

            // Each validator item in a collection is validated and other items are skipped. A
            // value that is both a collection and a validator takes only this branch.
            if (value is IEnumerable objects)
            {
                foreach (var obj in objects)
                {
                    if (obj is ObservableValidatorExt item)
                    {
                        item.Validate();
                    }
                }
            }
            else if (value is ObservableValidatorExt item)
            {
                item.Validate();
            }
        }

        // Runs after the children so their HasErrors is current when ValidAttribute on this
        // object's properties inspects them.
        base.ValidateAllProperties();
    }

    private void ObservableValidatorExt_PropertyChanging(object? sender, PropertyChangingEventArgs e)
    {
        // Fires before the field takes its new value, so the handlers removed are the ones on the
        // outgoing child or children.
        var field = FindFieldByPropertyName(e.PropertyName);

        if (field is null)
        {
            return;
        }

        UnsubscribeToChildErrorsChangedEvents(field);
    }

    [RequiresUnreferencedCode(
        "The type of the current instance cannot be statically discovered.")]
    private void ObservableValidatorExt_PropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        // Fires after assignment, so the handlers attached go to the new child or children.
        var field = FindFieldByPropertyName(e.PropertyName);

        if (field is null)
        {
            return;
        }

        SubscribeToChildErrorsChangedEvents(field);
    }

    [RequiresUnreferencedCode(
    "The type of the current instance cannot be statically discovered.")]
    private void SubscribeToChildErrorsChangedEvents(System.Reflection.FieldInfo field)
    {
        // Derives the property name from the field name, for example "_address" becomes "address"
        // and then "Address"; all leading underscores are trimmed, and a name made only of
        // underscores makes First throw.
        string propertyName = field.Name.TrimStart('_');
        propertyName = $"{propertyName.First().ToString().ToUpper()}{propertyName[1..]}";

        var value = field.GetValue(this);

        if (value is IEnumerable objects)
        {
            foreach (var obj in objects)
            {
                if (obj is ObservableValidatorExt item)
                {
                    item.ErrorsChangedHandler = (object? sender, DataErrorsChangedEventArgs args) =>
                    {
                        // Revalidates the whole field value, collection or single object, so
                        // ValidAttribute rechecks every child, not only the one that raised the
                        // event.
                        ValidateProperty(value, propertyName);
                    };

                    item.ErrorsChanged += item.ErrorsChangedHandler;
                }
            }
        }
        else if (value is ObservableValidatorExt item)
        {
            item.ErrorsChangedHandler = (object? sender, DataErrorsChangedEventArgs args) =>
            {
                ValidateProperty(value, propertyName);
                return;
            };

            item.ErrorsChanged += item.ErrorsChangedHandler;
        }
    }

    private void UnsubscribeToChildErrorsChangedEvents(System.Reflection.FieldInfo field)
    {
        object? value = field.GetValue(this);

        if (value is IEnumerable objects)
        {
            foreach (var obj in objects)
            {
                if (obj is ObservableValidatorExt item)
                {
                    item.ErrorsChanged -= item.ErrorsChangedHandler;
                    item.ErrorsChangedHandler = null;
                }
            }
        }
        else if (value is ObservableValidatorExt item)
        {
            item.ErrorsChanged -= item.ErrorsChangedHandler;
            item.ErrorsChangedHandler = null;
        }
    }

    private System.Reflection.FieldInfo? FindFieldByPropertyName(string? propertyName)
    {
        // Maps "Address" to "_address". A null or empty property name makes First throw, so every
        // change notification raised on this object must name one property.
        var field = GetType().GetField($"_{propertyName.First().ToString().ToLower()}{propertyName[1..]}",
            System.Reflection.BindingFlags.NonPublic |
            System.Reflection.BindingFlags.Instance);

        // Returns null when no such field exists or it lacks ValidAttribute, so ordinary
        // properties leave child subscriptions untouched.
        if (field?.GetCustomAttribute<ValidAttribute>() is null)
        {
            return null;
        }

        return field;
    }
}
