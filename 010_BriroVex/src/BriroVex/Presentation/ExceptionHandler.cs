/*
 * Turns an exception from any operation into what the user sees. Reflection and aggregate wrappers
 * are peeled off first, and the exception type then picks the message text. Most cases end in one
 * message dialog. Missing cab build files instead open a modal list window and report Affirmative
 * without a message dialog.
 */
using MahApps.Metro.Controls.Dialogs;
using SelraTix.Commons;
using SelraTix.Presentation;
using SelraTix.ViewModels;
using System;
using System.Linq;
using System.Reflection;

namespace BriroVex.Presentation
{
    using System.Threading.Tasks;
    using SelraTix.Database.Exceptions;
    using SelraTix.Msix;
    using SelraTix.Msix.Package;
    using SelraTix.Presentation.Views;

    public class ExceptionHandler : IExceptionHandler
    {
        /// <summary>
        /// A null exception, or one whose wrapper chain ends in null, matches no branch and gets
        /// the generic message.
        /// </summary>
        public Task<MessageDialogResult> Handle(Exception e)
        {
            e = Unwrap(e);

            var message = String.Empty;

            if (e is AppRuntimeException ||
                e is DatabaseException ||
                e is SelraTix.Signature.SigningException ||
                e is Azure.Identity.AuthenticationFailedException)
            {
                message = e.Message;
            }
            else if (e is Azure.RequestFailedException requestException)
            {
                if (requestException.Status == 403)
                {
                    message = "Trusted Signing failed. Please verify signing settings.";
                }
                else
                {
                    // For other request failures, at most the first two non-empty lines of the
                    // service message are shown.
                    var lines = requestException.Message?.Split(Environment.NewLine.ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                    if (lines != null && lines.Length > 1)
                    {
                        message = string.Join(Environment.NewLine, lines.Take(2));
                    }
                    else
                    {
                        message = requestException.Message;
                    }
                }
            }
            else if (e is WriteMsixPackageException msixPackageException)
            {
                message = msixPackageException.Message + " " + msixPackageException.Reason;
            }
            else if (e is CabBuildFilesNotFoundException missingFilesException)
            {
                // The window is created with the view model before its properties are filled and
                // it is shown modally.
                var missingFilesViewModel = new MultiErrorMessageViewModel();
                WindowManager.CreateWindow<MultiErrorMessageWindow>(missingFilesViewModel, true, false);
                missingFilesViewModel.Title = "Missing Files";
                missingFilesViewModel.ColumnHeader = "PATH";
                missingFilesViewModel.Errors = missingFilesException.MissingFiles;
                missingFilesViewModel.ShowModalWindow();
                return Task.FromResult(MessageDialogResult.Affirmative);
            }
            else if (e is System.IO.IOException || e is System.UnauthorizedAccessException)
            {
                // Newlines become spaces so the path-bearing message stays on one line in the
                // dialog.
                message = e.Message.Replace("\n", " ");
            }
            else if (e is RecoveredDatabaseCommitException && e.InnerException != null)
            {
                message = e.InnerException.Message.Replace("\n", " ");
            }
            else if (e is ProtoBuf.ProtoException)
            {
                message = "Failed to read snapshot. Snapshot is corrupted or outdated and not supported by the current version of BriroVex. Please create a new snapshot.";
            }
            else
            {
                message = "Unexpected internal system error occurred while performing last operation. If problem continues to persist, please contact support@product-support.example";
            }

            return WindowManager.ShowMessageAsync(String.Empty, message);
        }

        /// <summary>
        /// Loops through nested wrappers, e.g. a TargetInvocationException holding an
        /// AggregateException holding an IOException yields the IOException. For
        /// AggregateException, InnerException is only the first inner exception.
        /// </summary>
        private Exception Unwrap(Exception ex)
        {
            while (ex != null && (ex is TargetInvocationException || ex is AggregateException))
            {
                ex = ex.InnerException;
            }
            return ex;
        }
    }
}
