/*
 * Turns any exception into a short message for an error dialog and logs the full exception. The
 * exception is unwrapped first and then matched by type. Known application, database, signing and
 * authentication errors show their own message, Azure request failures are trimmed or replaced,
 * file and access errors are flattened, and anything else gets generic text. The dialog service is
 * resolved from the default service locator when the message is shown.
 */
using Azure;
using CommunityToolkit.Mvvm.DependencyInjection;
using SelraTix.Commons;
using SelraTix.Logging;
using GarvoMex.Resources;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace GarvoMex.Base
{
    public class ExceptionHandler : IExceptionHandler
    {
        public async Task Handle(Exception e)
        {
            e = e.Unwrap();

            string message;

            if (
                e is AppRuntimeException
                || e is SelraTix.Database.Exceptions.DatabaseException
                || e is SelraTix.Signature.SigningException
                || e is Azure.Identity.AuthenticationFailedException
            )
            {
                message = e.Message;
            }
            else if (e is RequestFailedException requestFailed)
            {
                // A 403 answer gets a fixed hint about signing settings instead of the service's
                // response text.
                if (requestFailed.Status == 403)
                {
                    message = "Trusted Signing failed. Please verify signing settings.";
                }
                else
                {
                    // Splitting on both CR and LF with empty entries removed keeps CRLF from
                    // producing blank lines; a five-line message is cut to its first two lines
                    // joined by a newline.
                    var lines = requestFailed.Message?.Split(Environment.NewLine.ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                    if (lines is not null && lines.Length > 1)
                    {
                        message = string.Join(Environment.NewLine, lines.Take(2));
                    }
                    else
                    {
                        message = requestFailed.Message;
                    }
                }
            }
            else if (e is System.IO.IOException || e is UnauthorizedAccessException)
            {
                // Only "\n" is replaced, so any "\r" in the message stays.
                message = e.Message.Replace("\n", " ");
            }
            else
            {
                message = "Unexpected internal system error occurred while performing last operation. If problem continues to persist, please contact support@vendor.example";
            }

            // The log keeps the full exception and its own message, not the text shown to the
            // user.
            Logger.Error($"Internal system error: {e.Message}", e);

            await Ioc.Default.GetService<IDialogService>()!.ShowErrorAsync(message);
        }
    }
}
