/*
 * Keeps one window of type T per provider: Provide creates it through the parameterless
 * constructor on first use or after the previous one closed, and returns the same instance
 * otherwise.
 */
using System.Diagnostics.CodeAnalysis;
using Microsoft.UI.Xaml;

namespace GarvoMex.UI;

internal class WindowProvider<[DynamicallyAccessedMembers(DynamicallyAccessedMemberTypes.PublicParameterlessConstructor)] T> where T : Window
{
    private T? _window;

    /// <summary>The window if it is open, without making one.</summary>
    public T? Current => _window;

    public virtual T Provide()
    {
        if (_window is null)
        {
            _window = Activator.CreateInstance<T>();
            _window.Closed += Window_Closed;
        }

        return _window;
    }

    private void Window_Closed(object sender, WindowEventArgs args)
    {
        // Clearing on Closed makes the next Provide build a new window.
        _window = null;
    }
}
