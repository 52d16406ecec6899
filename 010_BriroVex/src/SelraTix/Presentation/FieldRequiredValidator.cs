/*
 * Passes a value only when the IsNotEmpty extension judges it non-empty; sender is ignored.
 */
using SelraTix.Commons;

namespace SelraTix.Presentation
{
    public class FieldRequiredValidator : IPropertyValidator
    {
        public bool Validate(NotifyDataErrorInfoSupport sender, object objectToValidate)
        {
            return objectToValidate.IsNotEmpty();
        }
    }
}
