/*
 * A single shared validation result that marks a property whose nested validator, or one of whose
 * nested validators, has errors.
 */
using System.ComponentModel.DataAnnotations;

namespace GarvoMex.UI.Validation;

public class ObjectValidationResult : ValidationResult
{
    private ObjectValidationResult(string message)
        : base(message)
    { }

    public static readonly ObjectValidationResult Error = new("OBJECT_NOT_VALID");
}
