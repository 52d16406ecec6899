/*
 * Fails a license whose expiration date has passed, but only for the Trial edition or the
 * Subscription type. Other licenses, and those without a parsable date, always pass.
 */
using System;

namespace SelraTix.Licensing
{
    public class LicenseDateValidator : ILicenseValidator
    {
        public LicenseStatus Validate(License license, LicenseValidationParams validationParams, out string validationMsg)
        {
            var status = LicenseStatus.VALID;
            validationMsg = string.Empty;
            var today = DateTime.Today;

            if (license.Edition == LicenseEdition.Trial || license.Type == LicenseType.Subscription)
            {
                // Today and a date-only expiration both sit at midnight, so the license still
                // passes on its expiration day and fails from the next day.
                if (license.ExpirationDate != null && today > license.ExpirationDate)
                {
                    validationMsg = "License has expired";
                    status = LicenseStatus.INVALID;
                }
            }

            return status;
        }
    }
}
