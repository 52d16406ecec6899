/*
 * Base for view models whose public properties declare rules through PropertyValidatorAttribute.
 * The constructor reflects once over the concrete type and groups the attributes by the name in
 * their Property field. Validate checks every rule against current values and records each
 * failure. ValidateProperty stops at a property's first failure. SetProperty checks the incoming
 * value before storing it. On failure it either stores the value anyway or throws, depending on
 * the attribute. Errors go through the base class's ClearErrors, RemoveError and AddError.
 */
using SelraTix.Commons;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace SelraTix.Presentation
{
    public abstract class NotifyDataErrorInfoSupport2 : NotifyDataErrorInfoSupport, INotifyDataErrorInfo
    {
        private readonly IDictionary<string, IEnumerable<PropertyValidatorAttribute>> propertiesWithValidators = new Dictionary<string, IEnumerable<PropertyValidatorAttribute>>();

        public NotifyDataErrorInfoSupport2()
        {
            // GetType returns the runtime subclass, so its properties are scanned; inherited
            // attributes are not read because inherit is false.
            GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance)
              .SelectMany(p => p.GetCustomAttributes(typeof(PropertyValidatorAttribute), false)
                .Cast<PropertyValidatorAttribute>()).GroupBy(p => p.Property).ForEach(group =>
                {
                    // The key comes from the attribute's Property string, so an attribute may
                    // register rules for a property other than the one it decorates.
                    propertiesWithValidators[group.Key] = group;
                });
        }

        public void Validate()
        {
            ClearErrors();

            foreach (var propertyValidator in propertiesWithValidators.Values.SelectMany(prop => prop))
            {
                // Creates a fresh validator per check through its parameterless constructor;
                // Validator must name a type implementing IPropertyValidator.
                IPropertyValidator validator = (IPropertyValidator)Activator.CreateInstance(propertyValidator.Validator);
                // The current value is read by name through reflection, so a Property name with no
                // matching public property makes GetProperty return null here.
                object value = GetType().GetProperty(propertyValidator.Property).GetValue(this);

                if (!validator.Validate(this, value))
                {
                    AddError(propertyValidator.Property, propertyValidator.Error);
                }
            }
        }

        public void ValidateProperty(string propertyName)
        {
            IEnumerable<PropertyValidatorAttribute> validators;
            if (propertiesWithValidators.TryGetValue(propertyName, out validators))
            {
                RemoveError(propertyName);
                foreach (var propertyValidator in validators)
                {
                    IPropertyValidator validator = (IPropertyValidator)Activator.CreateInstance(propertyValidator.Validator);
                    object value = GetType().GetProperty(propertyValidator.Property).GetValue(this);

                    if (!validator.Validate(this, value))
                    {
                        AddError(propertyValidator.Property, propertyValidator.Error);
                        // Only the first failing rule is recorded for this property, unlike
                        // Validate, which records them all.
                        break;
                    }
                }
            }
        }

        protected override void SetProperty<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            IEnumerable<PropertyValidatorAttribute> validators;
            if (propertiesWithValidators.TryGetValue(propertyName, out validators))
            {
                RemoveError(propertyName);
                foreach (var propertyValidator in validators)
                {
                    IPropertyValidator validator = (IPropertyValidator)Activator.CreateInstance(propertyValidator.Validator);

                    // Checks the value being assigned, not the field, because the field still
                    // holds the old value.
                    if (!validator.Validate(this, value))
                    {
                        AddError(propertyName, propertyValidator.Error);
                        // With UpdateSourceOnError the error stays recorded and the new value is
                        // still stored below; without it the throw leaves the field unchanged and
                        // raises no change notification.
                        if (propertyValidator.UpdateSourceOnError)
                        {
                            break;
                        }
                        throw new ValidationException(propertyValidator.Error);
                    }
                }
            }
            // Reached when there are no rules, when all rules pass, or after a tolerated failure.
            field = value;
            OnPropertyChanged(propertyName);
        }
    }
}
