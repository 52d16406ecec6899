/*
 * Fails with the shared ObjectValidationResult when the value is a validator with errors, or a
 * collection holding any validator with errors; null and other values pass.
 */
using System.Collections;
using System.ComponentModel.DataAnnotations;
using CommunityToolkit.Mvvm.ComponentModel;

namespace GarvoMex.UI.Validation;

public class ValidAttribute : ValidationAttribute
{
    protected override ValidationResult? IsValid(object? value, ValidationContext validationContext)
    {
        if (value is ObservableValidatorExt { HasErrors: true })
        {
            return ObjectValidationResult.Error;
        }

        // Empty collections pass, and non-validator items are ignored.
        if (value is IEnumerable items)
        {
            return items.OfType<ObservableValidatorExt>().Any(item => item.HasErrors) ?
                ObjectValidationResult.Error :
                ValidationResult.Success;
        }

        return ValidationResult.Success;
    }
}
