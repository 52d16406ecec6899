/*
 * Base view model for a window. Its Show, ShowModal, Hide, Close and Activate methods only raise
 * request events, which WindowManager's linking turns into calls on the bound window. The empty
 * On... hooks are called back by that window's events, for subclasses to override. When no window
 * is linked, the events have no subscribers and these methods change nothing but IsModal.
 */
using System;
using System.Windows.Input;

namespace SelraTix.Presentation
{
    public abstract class WindowViewModel : NotifyDataErrorInfoSupport, IWindowViewModel
    {
        #region Fields

        private string _windowTitle;
        private bool _isModal;

        #endregion Fields

        #region Constructors

        public WindowViewModel()
        {
            // The command runs CloseWindow, which only raises CloseWindowRequest.
            CloseWindowCommand = new CommandDelegate(CloseWindow);
        }

        #endregion Constructors

        #region Properties

        public ICommand CloseWindowCommand { get; }


        public string WindowTitle
        {
            get { return _windowTitle; }
            set { SetProperty(ref _windowTitle, value); }
        }


        public bool IsModal
        {
            get { return _isModal; }
        }

        #endregion Properties

        #region Actions

        public virtual void ShowWindow()
        {
            // IsModal is updated before the request is raised, so it already holds the new value
            // while the window is being shown.
            SetProperty(ref _isModal, false, nameof(IsModal));
            ShowWindowRequest?.Invoke(this, EventArgs.Empty);
        }


        public virtual void ShowModalWindow()
        {
            // With a linked window the request ends in ShowDialog, so this method returns only
            // after the window has closed.
            SetProperty(ref _isModal, true, nameof(IsModal));
            ShowModalWindowRequest?.Invoke(this, EventArgs.Empty);
        }


        public virtual void HideWindow()
        {
            HideEventRequest?.Invoke(this, EventArgs.Empty);
        }


        public virtual void CloseWindow()
        {
            CloseWindowRequest?.Invoke(this, EventArgs.Empty);
        }

        public virtual void ActivateWindow()
        {
            ActivateWindowRequest?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Linked windows call this from Activated, OnWindowClosing from Closing and OnWindowClosed
        /// from Closed; the bodies are empty here.
        /// </summary>
        public virtual void OnWindowActivated()
        {

        }

        public virtual void OnWindowClosing()
        {
            
        }

        public virtual void OnWindowClosed()
        {
            
        }

        #endregion Actions

        #region Events

        public event EventHandler ShowWindowRequest;
        public event EventHandler ShowModalWindowRequest;
        public event EventHandler HideEventRequest;
        public event EventHandler CloseWindowRequest;
        public event EventHandler ActivateWindowRequest;

        #endregion Events
    }
}
