/*
 * Checks that the email supplied for validation matches the one stored in the license, comparing
 * ordinally and ignoring case. A null or empty supplied email fails with its own message;
 * otherwise the result is VALID with an empty message.
 */
using System;

namespace SelraTix.Licensing
{
    public class EmailValidator : ILicenseValidator
    {
        public LicenseStatus Validate(License license, LicenseValidationParams validationParams, out string validationMsg)
        {
            var status = LicenseStatus.VALID;
            validationMsg = string.Empty;

            if (string.IsNullOrEmpty(validationParams.Email))
            {
                validationMsg = "Email is required";
                status = LicenseStatus.INVALID;
            }
            else if (!string.Equals(validationParams.Email, license.Email, StringComparison.OrdinalIgnoreCase))
            {
                validationMsg = "License does not belong to entered email address";
                status = LicenseStatus.INVALID;
            }

            return status;
        }
    }
}
