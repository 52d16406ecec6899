/*
 * A validation rule named by PropertyValidatorAttribute: true when the value passes.
 */
namespace SelraTix.Presentation
{
    public interface IPropertyValidator
    {
        bool Validate(NotifyDataErrorInfoSupport sender, object objectToValidate);
    }
}
