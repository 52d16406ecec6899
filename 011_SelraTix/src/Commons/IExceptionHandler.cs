namespace SelraTix.Commons
{
    /// <summary>
    /// The role of an application's last-chance exception handler. Its Handle(Exception) is the
    /// application's own: the WPF one gives the dialog's result, the WinUI one a Task.
    /// </summary>
    public interface IExceptionHandler
    {
    }
}
