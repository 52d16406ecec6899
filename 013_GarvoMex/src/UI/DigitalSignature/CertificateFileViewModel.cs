/*
 * Signs project files with a certificate kept in a .pfx or .p12 file, and lets the user pick that
 * file and check its password. The constructor loads the path and password from the shared
 * SigningSettings. Validation attributes on the two fields check them as they change,
 * SaveToSettings writes them back, and Clone copies them for editing. Sign opens the certificate
 * once, only to learn its hashing algorithm, then hands each file to SignTool together with the
 * same path and password.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SelraTix.Commons;
using SelraTix.Signature;
using SelraTix.WinUI.Commons.Controls;
using SelraTix.WinUI.Commons.Dialogs;
using Windows.Storage;

namespace GarvoMex.UI.DigitalSignature;

internal partial class CertificateFileViewModel : SigningMethodViewModel
{
    [ObservableProperty, NotifyDataErrorInfo, Required(ErrorMessage = "Certificate path is required."), ValidFilePath(ErrorMessage = "File does not exist.")]
    [property: DataCardMetadata(Name = "Path", Browsable = true, BrowsableCommand = nameof(BrowseCertificateCommand))]
    private string _path;
    [ObservableProperty, NotifyDataErrorInfo, ValidCertificatePassword(ErrorMessage = "Invalid certificate password.")]
    [property: DataCardMetadata(Name = "Password", Password = true)]
    private string _password;

    private readonly IDialogManager _dialogManager;

    public CertificateFileViewModel(SigningSettings signingSettings, IDialogManager dialogManager) : base(signingSettings)
    {
        _dialogManager = dialogManager;

        _path = signingSettings.CertificatePath!;
        _password = signingSettings.CertificatePasswordAsString!;
    }

    /// <summary>
    /// Used only by Clone; the fields are assigned directly, so building the copy raises no change
    /// notification or validation.
    /// </summary>
    private CertificateFileViewModel(CertificateFileViewModel self) : base(self)
    {
        _dialogManager = self._dialogManager;

        _path = self._path;
        _password = self._password;
    }

    public override string DisplayName => "Certificate (.pfx;.p12)";

    public override string ConfigName => nameof(CertificateFileViewModel);

    public override void Sign(string projectLocation, IEnumerable<string> signables, ProgressCallback progressCallback)
    {
        // signables is enumerated here and again in the loop, so it must yield the same items both
        // times.
        progressCallback.AddTotal(signables.Count());

        // The loaded certificate only picks the hashing algorithm; each file is signed again from
        // the path and password.
        using (X509Certificate2 certificate = CertificateHelpers.ReadCertificate(Path, Password))
        {
            string hashingAlgorithm = CertificateHelpers.GetHashingAlgorithmName(certificate);

            progressCallback.AsIndeterminate(false);

            foreach (string signable in signables)
            {
                // Cancellation is checked before each file; on cancel the remaining files are
                // skipped and never counted as processed.
                if (progressCallback.CancellationToken.IsCancellationRequested)
                {
                    return;
                }

                // Path.Combine joins a relative signable onto the project folder, e.g.
                // "bin\app.exe" under "C:\Proj" gives "C:\Proj\bin\app.exe"; an absolute signable
                // replaces the folder.
                string signablePath = System.IO.Path.Combine(projectLocation, signable);

                progressCallback.SetMessage(FormatSigningFileMessage(signable));
                SignTool.SignWithPathAndPassword(signablePath, hashingAlgorithm, TimeStampServerUrl, Path, Password, null, null, progressCallback.CancellationToken);

                progressCallback.AddProcessed();
            }
        }
    }

    public override ISigningMethodViewModel Clone()
    {
        return new CertificateFileViewModel(this);
    }

    public override void SaveToSettings()
    {
        SigningSettings.CertificatePath = Path;
        SigningSettings.CertificatePasswordAsString = Password;

        base.SaveToSettings();
    }

    /// <summary>
    /// Generates BrowseCertificateCommand, which the Path field's metadata names as its browse
    /// action; a cancelled picker or an empty path leaves Path unchanged.
    /// </summary>
    [RelayCommand]
    private async Task BrowseCertificate()
    {
        StorageFile? file = await _dialogManager.PickFile([".pfx", ".p12"]);
        if (file != null && StringExtensions.IsNotEmpty(file.Path))
        {
            Path = file.Path;
        }
    }

    class ValidFilePathAttribute : ValidationAttribute
    {
        /// <summary>
        /// Null or empty values pass, so only the Required attribute reports a missing path; any
        /// other string passes only if a file exists there.
        /// </summary>
        public override bool IsValid(object? value)
        {
            if (value is not string path || StringExtensions.IsEmpty(path))
            {
                return true;
            }

            return File.Exists(path);
        }
    }

    class ValidCertificatePassword : ValidationAttribute
    {
        /// <summary>
        /// Ignores value and reads both Path and Password from the view model, because the password
        /// can only be checked against the file; any exception while opening the certificate, such
        /// as a missing file or a wrong password, yields ErrorMessage.
        /// </summary>
        protected override ValidationResult IsValid(object? value, ValidationContext validationContext)
        {
            CertificateFileViewModel viewModel = (CertificateFileViewModel)validationContext.ObjectInstance;
            string path = viewModel.Path;
            string password = viewModel.Password;

            try
            {
                new X509Certificate2(path, password).Dispose();
                return ValidationResult.Success!;
            }
            catch
            {
                return new ValidationResult(ErrorMessage);
            }
        }
    }
}
