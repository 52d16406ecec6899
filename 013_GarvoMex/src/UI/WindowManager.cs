/*
 * Shows the window of type T by asking the provider for the open instance, or a new one, and
 * activating it.
 */
using System.Diagnostics.CodeAnalysis;
using Microsoft.UI.Xaml;

namespace GarvoMex.UI;

/// <summary>
/// Keeps T's public parameterless constructor under trimming, since the provider creates T through
/// Activator.
/// </summary>
internal class WindowManager<[DynamicallyAccessedMembers(DynamicallyAccessedMemberTypes.PublicParameterlessConstructor)] T> : IWindowManager where T : Window
{
    private readonly WindowProvider<T> _windowProvider;

    public WindowManager(WindowProvider<T> windowProvider)
    {
        _windowProvider = windowProvider;
    }

    public void Show()
    {
        _windowProvider.Provide().Activate();
    }
}
