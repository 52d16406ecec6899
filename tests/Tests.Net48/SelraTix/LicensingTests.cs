/*
 * Exercises LicenseManager and the license validators with keys that are not real, so each manager
 * run ends in a refusal. The manager is built from a product name, an application version and a
 * certificate file name, and it records each outcome in LastValidationAttempt. The theory builds a
 * License directly and runs one ILicenseValidator on it. It expects an empty message together with
 * VALID, and otherwise the given message together with INVALID.
 */
using System;
using System.IO;
using ProtoBuf;
using SelraTix.Licensing;
using Xunit;

namespace Tests.SelraTix
{
    public class LicensingTests
    {
        private static readonly Version AppVersion = new Version(1, 0, 9500); // build 9500 = 2026-01-05

        private static LicenseManager NewManager() => new LicenseManager("BriroVex", AppVersion, "SelraTix.cer");

        [Fact]
        public void ActivationRefusesMadeUpKeyAndWritesNoFile()
        {
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".lic");
            var manager = NewManager();

            // The test expects the made-up key to be refused and no license file to be created at
            // path.
            manager.ValidateAndCreateLicense("ABCD-1234-EFGH-5678", "user@example.com", path);

            Assert.Equal(LicenseStatus.INVALID, manager.LastValidationAttempt.Status);
            Assert.Equal("Invalid license key", manager.LastValidationAttempt.ValidationMsg);
            Assert.False(manager.IsValid());
            Assert.False(File.Exists(path));
        }

        [Fact]
        public void LicenseFileIsReadBackAndItsMadeUpKeyRefused()
        {
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".lic");
            using (var file = File.Create(path))
            {
                // The file is written with protobuf-net, and the assertions show that
                // ValidateFromFile reads the key back from it before refusing it.
                Serializer.Serialize(file, new LicenseFile { Email = "user@example.com", LicenseKey = "made.up.key" });
            }

            var manager = NewManager();
            manager.ValidateFromFile(path);
            File.Delete(path);

            Assert.Equal("made.up.key", manager.LastValidationAttempt.LicenseKey);
            Assert.Equal("Invalid license key", manager.LastValidationAttempt.ValidationMsg);
            Assert.False(manager.IsValid());
            Assert.Null(manager.GetLicense());
        }

        /// <summary>
        /// Traced against build 9500: ExpiresInVersion 0 or 9499 lies below the build and counts as
        /// expired. 9600 passes unless the expiration date falls before the build's date. Past
        /// dates expire Trial or Subscription licenses but not a Pro Perpetual one. The email rule
        /// ignores case and refuses an empty email.
        /// </summary>
        [Theory]
        [InlineData("email", "", LicenseEdition.Pro, LicenseType.Perpetual, 9600, null, "Email is required")]
        [InlineData("email", "other@example.com", LicenseEdition.Pro, LicenseType.Perpetual, 9600, null, "License does not belong to entered email address")]
        [InlineData("email", "USER@example.com", LicenseEdition.Pro, LicenseType.Perpetual, 9600, null, "")]
        [InlineData("version", "user@example.com", LicenseEdition.Pro, LicenseType.Perpetual, 0, null, "License has expired")]
        [InlineData("version", "user@example.com", LicenseEdition.Pro, LicenseType.Perpetual, 9499, null, "License has expired")]
        [InlineData("version", "user@example.com", LicenseEdition.Pro, LicenseType.Perpetual, 9600, "2025-12-31", "License has expired")]
        [InlineData("version", "user@example.com", LicenseEdition.Pro, LicenseType.Perpetual, 9600, "2026-01-05", "")]
        [InlineData("date", "user@example.com", LicenseEdition.Trial, LicenseType.Perpetual, 9600, "2020-01-01", "License has expired")]
        [InlineData("date", "user@example.com", LicenseEdition.Pro, LicenseType.Subscription, 9600, "2020-01-01", "License has expired")]
        [InlineData("date", "user@example.com", LicenseEdition.Pro, LicenseType.Perpetual, 9600, "2020-01-01", "")]
        [InlineData("date", "user@example.com", LicenseEdition.Trial, LicenseType.Subscription, 9600, "2999-01-01", "")]
        public void ValidatorsApplyTheLicenseRules(string validator, string email, LicenseEdition edition, LicenseType type, int expiresInVersion, string expirationDate, string expectedMsg)
        {
            var license = new License { Email = "user@example.com", Edition = edition, Type = type, ExpiresInVersion = expiresInVersion, ExpirationDateAsText = expirationDate };
            var @params = LicenseValidationParams.Create("key", email, "BriroVex", AppVersion, "SelraTix.cer");
            // The cast on the middle branch gives the conditional operator a common type for all
            // three validators.
            ILicenseValidator rule = validator == "email" ? new EmailValidator() : validator == "version" ? (ILicenseValidator)new VersionValidator() : new LicenseDateValidator();

            var status = rule.Validate(license, @params, out var msg);

            Assert.Equal(expectedMsg, msg);
            Assert.Equal(expectedMsg == "" ? LicenseStatus.VALID : LicenseStatus.INVALID, status);
        }
    }
}
