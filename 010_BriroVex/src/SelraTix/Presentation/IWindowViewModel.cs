/*
 * A view model that drives its window: WindowManager shows, hides, closes and activates the
 * window on these requests and reports the window's activation and closing back.
 */
using System;

namespace SelraTix.Presentation
{
    public interface IWindowViewModel
    {
        event EventHandler ShowWindowRequest;
        event EventHandler ShowModalWindowRequest;
        event EventHandler HideEventRequest;
        event EventHandler CloseWindowRequest;
        event EventHandler ActivateWindowRequest;

        void OnWindowActivated();
        void OnWindowClosing();
        void OnWindowClosed();
    }
}
