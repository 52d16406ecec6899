/*
 * Static helpers over the WPF application's window list and MahApps dialogs. Window lookups read
 * Application.Current.Windows. CreateWindow uses them to reuse an open window of a type, or to
 * build and configure a new one. It then links the window to an IWindowViewModel, so the view
 * model's request events drive Show, ShowDialog, Hide, Close and Activate, while the window's
 * Activated, Closing and Closed events call back into the view model. The file-dialog wrappers
 * return null or an empty collection on cancel. The message wrappers and all but one progress
 * wrapper place their dialog on the main window.
 */
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using SelraTix.Commons;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;

namespace SelraTix.Presentation
{
    public class WindowManager
    {
        public static Window GetMainWindow()
        {
            return Application.Current.MainWindow;
        }

        public static IEnumerable<Window> GetWindows()
        {
            return Application.Current.Windows.OfType<Window>();
        }

        /// <summary>
        /// Materialised with ToList, so callers get a snapshot that later changes to the window
        /// list do not alter.
        /// </summary>
        public static IEnumerable<Window> GetVisibleWindows()
        {
            return Application.Current.Windows.OfType<Window>().Where(x => x.IsVisible).ToList();
        }

        public static Window GetActiveWindow()
        {
            // Null when no window of this application is active, for example while another program
            // has focus.
            return Application.Current.Windows.OfType<Window>().Where(x => x.IsActive).FirstOrDefault();
        }

        /// <summary>
        /// Creates the window (or takes the open one) and links it with the view model, which
        /// then shows it. A modal window stays out of the taskbar, centred on its owner; a wider
        /// dialog is at least half the screen wide.
        /// </summary>
        public static TW CreateWindow<TW>(IWindowViewModel viewModel, bool setOwner = true, bool setMainWindowAsOwner = false, bool isModal = false, bool isWiderDialog = false) where TW : Window
        {
            // An open window of type TW or a type derived from it is reused as is; only a newly
            // created window gets the owner, modal, width and topmost setup below.
            TW foundWindow = GetWindow<TW>();

            if (foundWindow == null)
            {
                // TW needs a public parameterless constructor, or Activator throws.
                foundWindow = (TW)Activator.CreateInstance(typeof(TW));

                if (setOwner)
                {
                    // GetActiveWindow can return null, in which case the new window gets no owner.
                    if (setMainWindowAsOwner)
                        foundWindow.Owner = GetMainWindow();
                    else
                        foundWindow.Owner = GetActiveWindow();
                }

                if (isModal)
                {
                    // These settings only prepare placement; whether the window is actually shown
                    // modally is decided later, when the view model raises ShowModalWindowRequest.
                    foundWindow.ShowInTaskbar = false;
                    foundWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                }

                if (isWiderDialog)
                {
                    // For example, a primary screen width of 1920 gives a MinWidth of 960.
                    foundWindow.MinWidth = SystemParameters.PrimaryScreenWidth / 2;
                }

                HandleTopmostProperty(foundWindow);

                // Activating the owner while closing hands focus back to it rather than to
                // whichever window the system would pick.
                foundWindow.Closing += (o, e) =>
                {
                    foundWindow.Owner?.Activate();
                };
            }

            // Relinking happens only when the view model changes. Assigning DataContext first
            // raises DataContextChanged for any earlier link, which unsubscribes the old view
            // model. Only after that does LinkWindowWithViewModel add handlers for the new one, so
            // they are not removed by this same assignment.
            if (foundWindow.DataContext != viewModel)
            {
                foundWindow.DataContext = viewModel;

                LinkWindowWithViewModel(foundWindow, viewModel);
            }

            return foundWindow;
        }

        public static string OpenFileDialog(string defaultExt, string filter, string initialDirectory)
        {
            // With OK the first selected file name is returned; cancelling or closing the dialog
            // returns null.
            OpenFileDialog dialog = new OpenFileDialog()
            {
                CheckFileExists = true,
                DefaultExt = defaultExt,
                Filter = filter,
                InitialDirectory = initialDirectory
            };

            bool? result = dialog.ShowDialog();

            if (result == true)
            {
                return dialog.FileNames.FirstOrDefault();
            }

            return null;
        }

        public static string OpenFileDialog(string defaultExt, string filter)
        {
            // Goes through the single-selection overload, whose empty result on cancel turns into
            // null through FirstOrDefault.
            return OpenFileDialog(defaultExt, filter, false).FirstOrDefault();
        }

        public static string SaveFileDialog(string defaultExt, string filter)
        {
            SaveFileDialog dialog = new SaveFileDialog()
            {
                DefaultExt = defaultExt,
                Filter = filter
            };

            bool? result = dialog.ShowDialog();

            // ShowDialog returns a nullable bool, so only an explicit true counts as OK; false or
            // null both give null.
            if (result != true)
            {
                return null;
            }

            return dialog.FileName;
        }

        public static string SaveFileDialog(string defaultExt, string filter, string initialDirectory, string fileName)
        {
            // RestoreDirectory puts the process's current directory back after the dialog closes,
            // so browsing to another folder does not change it.
            SaveFileDialog dialog = new SaveFileDialog
            {
                InitialDirectory = initialDirectory,
                RestoreDirectory = true,
                FileName = fileName,
                DefaultExt = defaultExt,
                Filter = filter
            };

            bool? result = dialog.ShowDialog();

            if (result != true)
            {
                return null;
            }

            return dialog.FileName;
        }

        public static ICollection<string> OpenFileDialog(string defaultExt, string filter, bool multiselect)
        {
            OpenFileDialog dialog = new OpenFileDialog()
            {
                CheckFileExists = true,
                DefaultExt = defaultExt,
                Filter = filter,
                Multiselect = multiselect
            };

            bool? result = dialog.ShowDialog();

            if (result == true)
            {
                // FileNames is a string array, which satisfies ICollection<string>; cancel returns
                // an empty list, so callers never get null.
                return dialog.FileNames;
            }

            return Enumerable.Empty<string>().ToList();
        }

        public static ICollection<string> OpenFileDialog(string defaultExt, string filter, bool multiselect, string initialDirectory)
        {
            OpenFileDialog dialog = new OpenFileDialog()
            {
                InitialDirectory = initialDirectory,
                CheckFileExists = true,
                DefaultExt = defaultExt,
                Filter = filter,
                Multiselect = multiselect
            };

            bool? result = dialog.ShowDialog();

            if (result == true)
            {
                return dialog.FileNames;
            }

            return Enumerable.Empty<string>().ToList();
        }

        public static async Task<MessageDialogResult> ShowMessageAsync(string text, MessageDialogStyle style = MessageDialogStyle.Affirmative, MetroDialogSettings settings = null)
        {
            // The main window must be a MetroWindow, otherwise the cast throws before any dialog
            // appears; the title is left empty.
            return await DialogManager.ShowMessageAsync((MetroWindow)Application.Current.MainWindow, string.Empty, text, style, settings);
        }

        public static async Task<MessageDialogResult> ShowMessageAsync(string title, string text, MessageDialogStyle style = MessageDialogStyle.Affirmative, MetroDialogSettings settings = null)
        {
            return await DialogManager.ShowMessageAsync((MetroWindow)Application.Current.MainWindow, title, text, style, settings);
        }

        public static async Task<ProgressDialogController> ShowProgressAsync(string title, string text)
        {
            return await DialogManager.ShowProgressAsync((MetroWindow)Application.Current.MainWindow, title, text);
        }

        public static async Task<ProgressDialogController> ShowProgressAsync(string title, string text, bool isCancelable = false, MetroDialogSettings settings = null)
        {
            return await DialogManager.ShowProgressAsync((MetroWindow)Application.Current.MainWindow, title, text, isCancelable, settings);
        }

        /// <summary>
        /// The only dialog wrapper that takes its owner window from the caller instead of using the
        /// main window.
        /// </summary>
        public static async Task<ProgressDialogController> ShowProgressAsync(MetroWindow owner, string title, string text, bool isCancelable = false, MetroDialogSettings settings = null)
        {
            return await DialogManager.ShowProgressAsync(owner, title, text, isCancelable, settings);
        }

        public static bool IsMetroDialogOpened()
        {
            // Reads the Grid held in MetroWindow's non-public field metroActiveDialogContainer on
            // the main window; the result relies on a field of that name existing in the MahApps
            // assembly in use.
            var grid = (Grid)typeof(MetroWindow)
                   .GetField("metroActiveDialogContainer", BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public)
                   .GetValue(GetMainWindow());

            return grid.Children.OfType<BaseMetroDialog>().Any();
        }

        public static T GetWindow<T>() where T : Window
        {
            // Returns the first open window whose type is T or derives from it, or null when there
            // is none.
            return GetWindows().Where(x => x is T).FirstOrDefault() as T;
        }

        public static void CloseWindow<T>() where T : Window
        {
            T window = GetWindow<T>();

            if (window != null)
            {
                window.Close();
            }
        }

        private static void HandleTopmostProperty(Window window)
        {
            // Only windows created with Topmost set are handled: they are topmost while active and
            // lose it when deactivated, so they stop covering other applications once focus moves
            // away.
            if (window.Topmost)
            {
                window.Activated += (o, e) =>
                {
                    ((Window)o).Topmost = true;
                };

                window.Deactivated += (o, e) =>
                {
                    ((Window)o).Topmost = false;
                };
            }
        }

        /// <summary>
        /// Each handler is kept in a local so the exact same delegate can be removed later; removal
        /// happens when the window closes or its DataContext changes, whichever comes first.
        /// </summary>
        private static void LinkWindowWithViewModel<T>(Window window, T viewModel) where T : IWindowViewModel
        {
            EventHandler viewModelShowWindowRequest = (o, e) => { window.Show(); };
            // ShowDialog blocks until the window closes, so the view model's raise of
            // ShowModalWindowRequest returns only then.
            EventHandler viewModelShowModalWindowRequest = (o, e) => { window.ShowDialog(); };
            EventHandler viewModelHideWindowRequest = (o, e) => { window.Hide(); };
            EventHandler viewModelCloseWindowRequest = (o, e) => { window.Close(); };
            EventHandler viewModelActivateWindowRequest = (o, e) => { window.Activate(); };

            EventHandler windowActivated = (o, e) => { viewModel.OnWindowActivated(); };
            CancelEventHandler windowClosing = (o, e) => { viewModel.OnWindowClosing(); };
            EventHandler windowClosed = (o, e) => { viewModel.OnWindowClosed(); };

            viewModel.ShowWindowRequest += viewModelShowWindowRequest;
            viewModel.ShowModalWindowRequest += viewModelShowModalWindowRequest;
            viewModel.HideEventRequest += viewModelHideWindowRequest;
            viewModel.CloseWindowRequest += viewModelCloseWindowRequest;
            viewModel.ActivateWindowRequest += viewModelActivateWindowRequest;

            window.Activated += windowActivated;
            window.Closing += windowClosing;
            window.Closed += windowClosed;

            EventHandler unsubscribeViewModelFromViewEvents = (o, e) =>
            {
                viewModel.ShowWindowRequest -= viewModelShowWindowRequest;
                viewModel.ShowModalWindowRequest -= viewModelShowModalWindowRequest;
                viewModel.HideEventRequest -= viewModelHideWindowRequest;
                viewModel.CloseWindowRequest -= viewModelCloseWindowRequest;
                viewModel.ActivateWindowRequest -= viewModelActivateWindowRequest;

                window.Activated -= windowActivated;
                window.Closing -= windowClosing;
                window.Closed -= windowClosed;
            };

            // Subscribed after windowClosed, so OnWindowClosed still runs for this close before
            // the handlers are removed.
            window.Closed += unsubscribeViewModelFromViewEvents;

            // Declared as null first so the lambda can refer to its own variable and remove itself
            // after its single use.
            DependencyPropertyChangedEventHandler windowDataContextChanged = null;

            window.DataContextChanged += windowDataContextChanged = (o, e) =>
            {
                unsubscribeViewModelFromViewEvents(o, EventArgs.Empty);
                window.DataContextChanged -= windowDataContextChanged;
            };
        }
    }
}
