/*
 * Attaches a validator type, its error text and whether a failing value is still stored to a
 * property; AllowMultiple lets one property carry several rules.
 */
using System;
using System.Runtime.CompilerServices;

namespace SelraTix.Presentation
{
    [AttributeUsage(AttributeTargets.Property, Inherited = false, AllowMultiple = true)]
    public class PropertyValidatorAttribute : Attribute
    {
        public PropertyValidatorAttribute([CallerMemberName] string property = null)
        {
            Property = property;
        }

        public string Property { get; set; }
        public Type Validator { get; set; }
        public string Error { get; set; }
        public bool UpdateSourceOnError { get; set; }
    }
}
