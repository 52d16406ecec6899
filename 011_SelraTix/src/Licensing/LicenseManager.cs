/*
 * Validates license keys for one product, version and certificate path, and remembers both the
 * latest attempt and the latest successful one. Keys come either from a protobuf license file on
 * disk or from the caller. A valid caller key is also saved to that file so ValidateFromFile can
 * reload it later. GetLicense, IsValid and the edition checks all read the last successful
 * attempt, so they report nothing until one succeeds.
 */
using System;
using System.IO;

namespace SelraTix.Licensing
{
    public class LicenseManager
    {
        private readonly string _product;
        private readonly Version _version;
        private readonly string _certPath;

        private readonly LicenseValidator _licenseService = new LicenseValidator();

        /// <summary>
        /// Set only by a valid result, and nothing in this class clears it, so a later failed
        /// attempt leaves the earlier license in effect.
        /// </summary>
        private LicenseValidationResult _lastSuccessfulValidationAttempt;
        private LicenseValidationResult _lastValidationAttempt;

        public LicenseManager(string product, Version version, string certPath)
        {
            _product = product;
            _version = version;
            _certPath = certPath;
        }

        /// <summary>
        /// True for the Trial, Pro, SP, Standard and Floating editions. With no successful
        /// validation, every null-conditional comparison is false.
        /// </summary>
        public bool IsProLicense => GetLicense()?.Edition == LicenseEdition.Trial
                                    || GetLicense()?.Edition == LicenseEdition.Pro
                                    || GetLicense()?.Edition == LicenseEdition.SP
                                    || GetLicense()?.Edition == LicenseEdition.Standard
                                    || GetLicense()?.Edition == LicenseEdition.Floating;

        public bool IsTrialLicense => GetLicense()?.Edition == LicenseEdition.Trial;

        public LicenseValidationResult LastSuccessfulValidationAttempt => _lastSuccessfulValidationAttempt;
        public LicenseValidationResult LastValidationAttempt => _lastValidationAttempt;

        public void ValidateFromFile(string licensePath)
        {
            var licenseFile = ReadLicenseFile(licensePath);
            // A missing or unreadable file leaves both recorded attempts unchanged.
            if (licenseFile != null)
            {
                var @params = LicenseValidationParams.Create(licenseFile.LicenseKey, licenseFile.Email, _product, _version, _certPath);
                var licenseValidationResult = _licenseService.Validate(@params);
                if (licenseValidationResult.License != null && licenseValidationResult.Status == LicenseStatus.VALID)
                {
                    _lastSuccessfulValidationAttempt = licenseValidationResult;
                }
                _lastValidationAttempt = licenseValidationResult;
            }
        }

        public void ValidateAndCreateLicense(string key, string email, string licensePath)
        {
            LicenseValidationParams validationParams = LicenseValidationParams.Create(key, email, _product, _version, _certPath);
            var licenseValidationResult = _licenseService.Validate(validationParams);
            if (licenseValidationResult.License != null && licenseValidationResult.Status == LicenseStatus.VALID)
            {
                // The file is written only after the key validates, and File.Create replaces any
                // existing file at licensePath.
                var fileCreated = WriteLicenseFile(new LicenseFile()
                {
                    LicenseKey = key,
                    Email = email
                }, licensePath);
                if (fileCreated)
                {
                    _lastSuccessfulValidationAttempt = licenseValidationResult;
                }
                else
                {
                    // A write failure turns the result invalid and leaves the last successful
                    // attempt as it was.
                    licenseValidationResult = new LicenseValidationResult(null, LicenseStatus.INVALID, "Failed to create license file on disk", key);
                }
            }
            _lastValidationAttempt = licenseValidationResult;
        }

        /// <summary>
        /// Checks a key without touching the recorded attempts and without writing a file.
        /// </summary>
        public LicenseValidationResult Validate(string key, string email)
        {
            var result = _licenseService.Validate(LicenseValidationParams.Create(key, email, _product, _version, _certPath));
            return result;
        }

        public License GetLicense()
        {
            return _lastSuccessfulValidationAttempt?.License;
        }

        public bool IsValid()
        {
            return _lastSuccessfulValidationAttempt != null;
        }

        private bool WriteLicenseFile(LicenseFile licenseFile, string licensePath)
        {
            try
            {
                // Any exception, whether from opening the path or from serialization, is swallowed
                // and reported as false.
                using (var file = File.Create(licensePath))
                {
                    ProtoBuf.Serializer.Serialize(file, licenseFile);
                    return true;
                }
            }
            catch
            {
                return false;
            }
        }

        private LicenseFile ReadLicenseFile(string licensePath)
        {
            try
            {
                // A path that does not exist gives null. Deserialization errors and I/O errors
                // both land in the catch and also give null.
                if (File.Exists(licensePath))
                {
                    using (var file = File.OpenRead(licensePath))
                    {
                        return ProtoBuf.Serializer.Deserialize<LicenseFile>(file);
                    }
                }
                return null;
            }
            catch
            {
                return null;
            }
        }
    }
}
