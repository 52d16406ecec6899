using Microsoft.UI.Dispatching;
using Microsoft.UI.Xaml;
using SelraTix.WinUI.Commons.Automation;

namespace GarvoMex;

/// <summary>
/// The app's entry (in place of the one the XAML compiler writes, DISABLE_XAML_GENERATED_MAIN):
/// keeps the command line for MainWindowViewModel.OpenProjectFromArgsCommand, then starts WinUI.
/// </summary>
public static class Program
{
    [STAThread]
    public static void Main(string[] args)
    {
        CommandLineArgHolder.Args = args;
        WinRT.ComWrappersSupport.InitializeComWrappers();
        Application.Start(p =>
        {
            var context = new DispatcherQueueSynchronizationContext(DispatcherQueue.GetForCurrentThread());
            SynchronizationContext.SetSynchronizationContext(context);
            _ = new App();
        });
    }
}
