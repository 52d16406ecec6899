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

    public EventHandler<DataErrorsChangedEventArgs>? ErrorsChangedHandler { get; set; }

    [RequiresUnreferencedCode(
        "The type of the current instance cannot be statically discovered.")]
    public void SubscribeToChildErrorsChangedEvents()
    {
        var fields = GetType().GetFields(
            System.Reflection.BindingFlags.NonPublic |
            System.Reflection.BindingFlags.Instance);

        foreach (var field in fields)
        {
            var propertyAttr = field.GetCustomAttribute<ValidAttribute>();

            if (propertyAttr is null)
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
            var propertyAttr = field.GetCustomAttribute<ValidAttribute>();

            if (propertyAttr is null)
            {
                continue;
            }

            var val = field.GetValue(this);

            if (val is IEnumerable objects)
            {
                foreach (var obj in objects)
                {
                    if (obj is ObservableValidatorExt item)
                    {
                        item.Validate();
                    }
                }
            }
            else if (val is ObservableValidatorExt item)
            {
                item.Validate();
            }
        }

        base.ValidateAllProperties();
    }

    private void ObservableValidatorExt_PropertyChanging(object? sender, PropertyChangingEventArgs e)
    {
        var field = FindFieldByPropertyName(e.PropertyName);

        if (field is null)
        {
            return;
        }

        UnsubscribeToChildErrorChangedEvents(field);
    }

    [RequiresUnreferencedCode(
        "The type of the current instance cannot be statically discovered.")]
    private void ObservableValidatorExt_PropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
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
        string propertyName = field.Name.TrimStart('_');
        propertyName = $"{propertyName.First().ToString().ToUpper()}{propertyName[1..]}";

        var val = field.GetValue(this);

        if (val is IEnumerable objects)
        {
            foreach (var obj in objects)
            {
                if (obj is ObservableValidatorExt item)
                {
                    item.ErrorsChangedHandler = (object? o2, DataErrorsChangedEventArgs e2) =>
                    {
                        ValidateProperty(val, propertyName);
                    };

                    item.ErrorsChanged += item.ErrorsChangedHandler;
                }
            }
        }
        else if (val is ObservableValidatorExt item)
        {
            item.ErrorsChangedHandler = (object? o2, DataErrorsChangedEventArgs e2) =>
            {
                ValidateProperty(val, propertyName);
                return;
            };

            item.ErrorsChanged += item.ErrorsChangedHandler;
        }
    }

    private void UnsubscribeToChildErrorChangedEvents(System.Reflection.FieldInfo field)
    {
        object? val = field.GetValue(this);

        if (val is IEnumerable objects)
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
        else if (val is ObservableValidatorExt item)
        {
            item.ErrorsChanged -= item.ErrorsChangedHandler;
            item.ErrorsChangedHandler = null;
        }
    }

    private System.Reflection.FieldInfo? FindFieldByPropertyName(string? propertyName)
    {
        var field = GetType().GetField($"_{propertyName.First().ToString().ToLower()}{propertyName[1..]}",
            System.Reflection.BindingFlags.NonPublic |
            System.Reflection.BindingFlags.Instance);

        if (field?.GetCustomAttribute<ValidAttribute>() is null)
        {
            return null;
        }

        return field;
    }
}
