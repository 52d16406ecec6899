namespace GarvoMex.UI.PowerShell;

/// <summary>
/// Exception class for Powershell language server
/// </summary>
internal class PowershellLanguageServerException : Exception
{
    /// <summary>
    /// Initializes a new instance of the <see cref="PowershellLanguageServerException"/> class.
    /// </summary>
    /// <param name="message">The message that describes the error.</param>
    public PowershellLanguageServerException(string message) : base(message)
    {

    }

    /// <summary>
    /// Initializes a new instance of the <see cref="PowershellLanguageServerException"/> class.
    /// </summary>
    /// <param name="message">The message that describes the error.</param>
    /// <param name="innerException">
    /// The exception that is the cause of the current exception,
    /// or a null reference (Nothing in Visual Basic) if no inner exception is specified.
    /// </param>
    public PowershellLanguageServerException(string message, Exception innerException) : base(message, innerException)
    {

    }
}
