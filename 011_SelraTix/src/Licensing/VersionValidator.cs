/*
 * Fails a license by comparing its version limit and its expiration date with the Build part of
 * the running version. An ExpiresInVersion of 0 always fails.
 */
using System;
using System.Globalization;

namespace SelraTix.Licensing
{
    public class VersionValidator : ILicenseValidator
    {
        public LicenseStatus Validate(License license, LicenseValidationParams validationParams, out string validationMsg)
        {
            var status = LicenseStatus.VALID;
            validationMsg = string.Empty;

            if (license.ExpiresInVersion == 0)
            {
                validationMsg = "License has expired";
                status = LicenseStatus.INVALID;
            }
            else if (license.ExpiresInVersion != 0 && license.ExpiresInVersion < validationParams.Version.Build)
            {
                // A limit below Build fails: ExpiresInVersion 120 fails with version 1.0.130 and
                // passes with 1.0.120.
                validationMsg = "License has expired";
                status = LicenseStatus.INVALID;
            }
            else if (license.ExpiresInVersion != 0)
            {
                if (license.ExpirationDate.HasValue)
                {
                    // Baseline date used to calculate number of days left. 
                    DateTime date = DateTime.ParseExact("2000-01-01", "yyyy-MM-dd", CultureInfo.CurrentCulture).Date;

                    // Whole days from the baseline to the expiration date are compared with Build.
                    // An expiration 31 days after the baseline passes for Build 31 and fails for
                    // Build 32.
                    var monthsDifference = (license.ExpirationDate.Value.Subtract(date).Days);

                    if (monthsDifference < validationParams.Version.Build)
                    {
                        validationMsg = "License has expired";
                        status = LicenseStatus.INVALID;
                    }
                }
            }

            return status;
        }
    }
}
