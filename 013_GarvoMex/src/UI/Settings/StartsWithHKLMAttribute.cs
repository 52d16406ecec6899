/*
 * Validation attribute that accepts any text beginning with HKLM, compared ignoring case, and
 * otherwise fails with the attribute's ErrorMessage.
 */
using System;
using System.ComponentModel.DataAnnotations;
using SelraTix.Commons;

namespace GarvoMex.UI.Settings
{
    class StartsWithHKLMAttribute : ValidationAttribute
    {
        protected override ValidationResult? IsValid(
            object? value,
            ValidationContext validationContext
        )
        {
            // Null and non-string values pass, so this rule never flags an unset value.
            if (value is not string stringValue)
            {
                return ValidationResult.Success;
            }
            if (stringValue.StartsWith("HKLM", StringComparison.OrdinalIgnoreCase))
            {
                return ValidationResult.Success;
            }
            return new(this.ErrorMessage);
        }
    }
}
