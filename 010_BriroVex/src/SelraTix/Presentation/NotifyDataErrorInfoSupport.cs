/*
 * Tracks at most one error message per property name and reports each change through ErrorsChanged
 * so bound views refresh their error display. Rules come from PropertyValidatorAttribute instances
 * on the public properties of the derived class. Each rule names a validator type, and a new
 * validator is created through its parameterless constructor for every check. Validate rechecks
 * everything, ValidateProperty rechecks one property from its current value, and the
 * SetPropertyWithValidation overloads check the incoming value before storing it. A failing rule
 * whose UpdateSourceOnError is false makes a setter throw ValidationException, which keeps the old
 * value but leaves the error recorded.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using SelraTix.Commons;

namespace SelraTix.Presentation
{
    public abstract class NotifyDataErrorInfoSupport : NotifyPropertyChangedSupport, INotifyDataErrorInfo
    {
        /// <summary>
        /// Keyed by property name; a later error for the same name replaces the earlier one, so
        /// only the last failing rule's message survives.
        /// </summary>
        private readonly SafeKeyAccessDictionary<string, string> _errors = new SafeKeyAccessDictionary<string, string>();

        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        public bool HasErrors { get { return _errors.IsNotEmpty(); } }

        /// <summary>
        /// Always raises ErrorsChanged, even when the same message is stored again.
        /// </summary>
        public void AddError(string propertyName, string error)
        {
            _errors[propertyName] = error;

            ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Does nothing and raises no event for an empty name or for a property that has no error.
        /// </summary>
        public void RemoveError(string propertyName)
        {
            if (propertyName.IsNotEmpty() && _errors.ContainsKey(propertyName))
            {
                _errors.Remove(propertyName);

                ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(propertyName));
            }
        }

        public void ClearErrors()
        {
            // The keys are copied first because RemoveError changes the dictionary during the
            // loop; one ErrorsChanged is raised per removed property.
            _errors.Keys.ToList().ForEach(x => RemoveError(x));
        }

        public IEnumerable GetErrors(string propertyName)
        {
            // A property without a recorded error yields null here, not an empty sequence.
            var error = _errors[propertyName];
            return error == null ? null : new List<string>() { error }.AsReadOnly();
        }

        public IEnumerable<string> GetErrors()
        {
            return !_errors.IsNotEmpty() ? Enumerable.Empty<string>() : _errors.Values;
        }

        /// <summary>
        /// Unlike the setters, this never throws on a failing rule; with two failing rules on one
        /// property, the second message overwrites the first.
        /// </summary>
        public void Validate()
        {
            ClearErrors();

            var properties = GetType().GetProperties(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance);

            var validators = properties
                .SelectMany(p => p.GetCustomAttributes(typeof(PropertyValidatorAttribute), false)
                .Cast<PropertyValidatorAttribute>());

            foreach (var propertyValidator in validators)
            {
                var validator = (IPropertyValidator)Activator.CreateInstance(propertyValidator.Validator);

                // The value is read back by the attribute's Property name, which by default is the
                // decorated property itself.
                if (!validator.Validate(this, GetType().GetProperty(propertyValidator.Property).GetValue(this)))
                {
                    AddError(propertyValidator.Property, propertyValidator.Error);
                }
            }
        }

        public void ReNotifyErrors()
        {
            // The snapshot is taken before clearing; with errors on Name and Port, this raises two
            // removal events and then two add events, so bound views query the errors again.
            var errors = _errors.ToList();

            ClearErrors();

            errors.ForEach(error =>
            {
                AddError(error.Key, error.Value);
            });
        }

        public void ValidateProperty(string propertyName)
        {
            // An unknown name yields null and the call does nothing, leaving any stored error
            // untouched.
            var pi = GetType().GetProperty(propertyName);

            if (pi != null)
            {
                var validators = pi.GetCustomAttributes(typeof(PropertyValidatorAttribute), false)
                                                 .Cast<PropertyValidatorAttribute>();
                RemoveError(propertyName);

                foreach (var propertyValidator in validators)
                {
                    var validator = (IPropertyValidator)Activator.CreateInstance(propertyValidator.Validator);

                    if (!validator.Validate(this, GetType().GetProperty(propertyValidator.Property).GetValue(this)))
                    {
                        AddError(propertyValidator.Property, propertyValidator.Error);
                    }
                }
            }
        }

        protected void SetPropertyWithValidation<T>(Action<T> delegateSetter, T value, [CallerMemberName] string propertyName = null)
        {
            // Rules are matched by their Property name across all public properties, so an
            // attribute placed elsewhere that names this property also applies.
            var validators = GetType().GetProperties(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance)
                                         .SelectMany(p => p.GetCustomAttributes(typeof(PropertyValidatorAttribute), false)
                                                          .Cast<PropertyValidatorAttribute>())
                                         .Where(x => x.Property.Equals(propertyName));
            RemoveError(propertyName);

            foreach (var propertyValidator in validators)
            {
                var validator = (IPropertyValidator)Activator.CreateInstance(propertyValidator.Validator);

                // The incoming value is checked, not the stored one, since the setter has not run
                // yet.
                if (!validator.Validate(this, value))
                {
                    AddError(propertyName, propertyValidator.Error);

                    if (!propertyValidator.UpdateSourceOnError)
                    {
                        // Throwing here skips the setter and PropertyChanged, while the error just
                        // added stays recorded.
                        throw new ValidationException(propertyValidator.Error);
                    }
                }
            }

            if (delegateSetter != null)
            {
                delegateSetter(value);
            }

            OnPropertyChanged(propertyName);
        }

        /// <summary>
        /// Same flow as the delegate overload, but assigns the backing field directly.
        /// </summary>
        protected void SetPropertyWithValidation<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            var validators = GetType().GetProperties(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance)
                                         .SelectMany(p => p.GetCustomAttributes(typeof(PropertyValidatorAttribute), false)
                                                          .Cast<PropertyValidatorAttribute>())
                                         .Where(x => x.Property.Equals(propertyName));
            RemoveError(propertyName);

            foreach (var propertyValidator in validators)
            {
                var validator = (IPropertyValidator)Activator.CreateInstance(propertyValidator.Validator);

                if (!validator.Validate(this, value))
                {
                    AddError(propertyName, propertyValidator.Error);

                    if (!propertyValidator.UpdateSourceOnError)
                    {
                        throw new ValidationException(propertyValidator.Error);
                    }
                }
            }

            field = value;

            OnPropertyChanged(propertyName);
        }

        protected void SetPropertyWithValidation<T>(Action<T> delegateSetter, T currentValue, T newValue, [CallerMemberName] string propertyName = null)
        {
            var validators = GetType().GetProperties(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance)
                                         .SelectMany(p => p.GetCustomAttributes(typeof(PropertyValidatorAttribute), false)
                                                          .Cast<PropertyValidatorAttribute>())
                                         .Where(x => x.Property.Equals(propertyName));
            RemoveError(propertyName);

            foreach (var propertyValidator in validators)
            {
                var validator = (IPropertyValidator)Activator.CreateInstance(propertyValidator.Validator);

                if (!validator.Validate(this, newValue))
                {
                    AddError(propertyName, propertyValidator.Error);

                    if (!propertyValidator.UpdateSourceOnError)
                    {
                        throw new ValidationException(propertyValidator.Error);
                    }
                }
            }

            if (delegateSetter != null)
            {
                delegateSetter(newValue);
            }

            // Sends PropertyChangedExtensionEventArgs so listeners receive both the previous and
            // the new value.
            this.OnPropertyChanged(propertyName, currentValue, newValue);
        }
    }
}
