// Stand-in for Microsoft.Xaml.Interactivity (Microsoft.Xaml.Behaviors.WinUI.Managed, not served
// here; the check build off Windows only): the behaviour base class GarvoMex's behaviours derive from.
using Microsoft.UI.Xaml;

namespace Microsoft.Xaml.Interactivity;

public abstract class Behavior<T> : DependencyObject where T : DependencyObject
{
    public T AssociatedObject { get; private set; }

    public void Attach(DependencyObject associatedObject)
    {
        AssociatedObject = (T)associatedObject;
        OnAttached();
    }

    public void Detach()
    {
        OnDetaching();
        AssociatedObject = null;
    }

    protected virtual void OnAttached()
    {
    }

    protected virtual void OnDetaching()
    {
    }
}
