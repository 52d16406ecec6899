/*
 * Accepts empty values, so optional fields pass; otherwise the value's string form must satisfy
 * IsNumeric.
 */
using SelraTix.Commons;

namespace SelraTix.Presentation
{
    public class NumbersOnlyValidator : IPropertyValidator
    {
        public bool Validate(NotifyDataErrorInfoSupport sender, object objectToValidate)
        {
            return objectToValidate.IsEmpty() || objectToValidate.SafeToString().IsNumeric();
        }
    }
}
