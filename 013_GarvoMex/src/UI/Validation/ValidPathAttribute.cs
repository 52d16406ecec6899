/*
 * Rejects a path string that ends with a dot, or whose file attributes cannot be read because of
 * an I/O error other than not-found; non-string values, blank strings and paths that do not exist
 * pass.
 */
using System.ComponentModel.DataAnnotations;

namespace GarvoMex.UI.Validation;
internal class ValidPathAttribute : ValidationAttribute
{
    protected override ValidationResult? IsValid(object? value, ValidationContext validationContext)
    {
        if (value is not string path || string.IsNullOrWhiteSpace(path))
        {
            return ValidationResult.Success;
        }

        if (path.EndsWith('.'))
        {
            return new ValidationResult(ErrorMessage);
        }

        try
        {
            File.GetAttributes(path);

            return ValidationResult.Success;
        }
        catch (Exception ex)
        when (ex is FileNotFoundException or DirectoryNotFoundException)
        {
            return ValidationResult.Success;
        }
        catch (IOException)
        {
            return new ValidationResult(ErrorMessage);
        }
    }
}
