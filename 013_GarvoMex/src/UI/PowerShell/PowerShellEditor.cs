/*
 * Hosts a browser-based PowerShell script editor inside a WebView2 control and connects it to a
 * PowerShellEditorServices language-server process. On Loaded the control sets up the web view,
 * maps a virtual host name to the editor page's folder and navigates to it. Each completed
 * navigation starts or stops the server and calls editor.create in the page. The page then posts a
 * "created:" message, and the control answers by registering reference files, opening the edited
 * file and registering snippets and settings. After that, other page messages go to the server and
 * server replies are posted back to the page. Flags track the page's state, and a lock-guarded
 * chain of tasks orders every server start and stop.
 */
using Microsoft.UI.Dispatching;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using SelraTix.Commons;
using SelraTix.Logging;
using SelraTix.WinUI.Commons.Dialogs;
using GarvoMex.UI.ScriptEditor;
using GarvoMex.UI.Helpers;
using CommunityToolkit.Mvvm.DependencyInjection;
using CommunityToolkit.WinUI;
using SelraTix.WinUI.Commons;
using Microsoft.Web.WebView2.Core;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading.Tasks;
using System.Web;
using Windows.System;
using Windows.UI.Input.Preview.Injection;

namespace GarvoMex.UI.PowerShell
{
    /// <summary>
    /// Dependency-property callbacks and web-view events drive all behaviour, so most state changes
    /// arrive on the UI thread, while server work runs in task continuations.
    /// </summary>
    class PowerShellEditor : WebView2
    {
        /// <summary>
        /// Changes to Workspace, EditedFile, StorageId and UsePSES reload the page, and Snippets
        /// changes re-register the snippets file. Text changes are pushed into the page.
        /// ReferenceFiles, Settings and EnableMinimap have no callback, so a new value is only used
        /// at the next navigation or the next "created:" message.
        /// </summary>
        public static readonly DependencyProperty WorkspaceProperty = DependencyProperty.Register("Workspace", typeof(string), typeof(PowerShellEditor), new PropertyMetadata(null, OnWorkspaceChanged));
        public static readonly DependencyProperty EditedFileProperty = DependencyProperty.Register("EditedFile", typeof(string), typeof(PowerShellEditor), new PropertyMetadata(null, OnEditedFileChanged));
        public static readonly DependencyProperty ReferenceFilesProperty = DependencyProperty.Register("ReferenceFiles", typeof(IEnumerable<string>), typeof(PowerShellEditor), null);
        public static readonly DependencyProperty SnippetsProperty = DependencyProperty.Register("Snippets", typeof(string), typeof(PowerShellEditor), new PropertyMetadata(null, OnSnippetsChanged));
        public static readonly DependencyProperty SettingsProperty = DependencyProperty.Register("Settings", typeof(string), typeof(PowerShellEditor), null);
        public static readonly DependencyProperty StorageIdProperty = DependencyProperty.Register("StorageId", typeof(string), typeof(PowerShellEditor), new PropertyMetadata(null, OnStorageIdChanged));
        public static readonly DependencyProperty UsePSESProperty = DependencyProperty.Register("UsePSES", typeof(bool), typeof(PowerShellEditor), new PropertyMetadata(false, OnUsePSESChanged));
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(PowerShellEditor), new PropertyMetadata(null, OnTextChanged));
        public static readonly DependencyProperty EnableMinimapProperty = DependencyProperty.Register("EnableMinimap", typeof(bool), typeof(PowerShellEditor), new PropertyMetadata(false));

        public string Workspace
        {
            get => (string)GetValue(WorkspaceProperty);

            set => SetValue(WorkspaceProperty, value);
        }

        public string EditedFile
        {
            get => (string)GetValue(EditedFileProperty);

            set => SetValue(EditedFileProperty, value);
        }

        public IEnumerable<string> ReferenceFiles
        {
            get => (IEnumerable<string>)GetValue(ReferenceFilesProperty);

            set => SetValue(ReferenceFilesProperty, value);
        }


        public string Snippets
        {
            get => (string)GetValue(SnippetsProperty);

            set => SetValue(SnippetsProperty, value);
        }

        public string Settings
        {
            get => (string)GetValue(SettingsProperty);

            set => SetValue(SettingsProperty, value);
        }

        public string StorageId
        {
            get => (string)GetValue(StorageIdProperty);

            set => SetValue(StorageIdProperty, value);
        }

        public bool UsePSES
        {
            get => (bool)GetValue(UsePSESProperty);

            set => SetValue(UsePSESProperty, value);
        }

        public string Text
        {
            get => (string)GetValue(TextProperty);

            set => SetValue(TextProperty, value);
        }

        public bool EnableMinimap
        {
            get => (bool)GetValue(EnableMinimapProperty);

            set => SetValue(EnableMinimapProperty, value);
        }

        private readonly SyncBackgroundTaskScheduler _psesMessageScheduler;

        /// <summary>
        /// Every StartPSES and StopPSES call appends a continuation here, so they take effect in
        /// the order they were called. The first link yields null, which stands for "no server
        /// running".
        /// </summary>
        private Task<PowerShellEditorServices> _pses = Task.Run(() => null as PowerShellEditorServices);

        /// <summary>
        /// Set while Text is being updated from a page message, so OnTextChanged does not send the
        /// same text straight back to the page.
        /// </summary>
        private bool _textPropertyUpdating = false;
        /// <summary>
        /// Collapses several reload-triggering property changes into one Reload; it is cleared
        /// again when the navigation completes.
        /// </summary>
        private bool _reloadRequested = false;
        /// <summary>
        /// Set after the server terminates on its own; NavigationCompleted then does not start it
        /// again.
        /// </summary>
        private bool _psesStoppedFromOutside = false;
        private bool _snippetsRegistered = false;
        /// <summary>
        /// Until the first navigation completes, property changes cause no reload, because
        /// NavigationCompleted reads the current values anyway.
        /// </summary>
        private bool _navigationCompletedAtLeastOnce = false;
        /// <summary>
        /// Volatile because it is set in the scheduled message work and reset in
        /// NavigationCompleted on the UI thread.
        /// </summary>
        private volatile bool _psesFirstDidOpenHandled = false;

        public PowerShellEditor()
        {
            _psesMessageScheduler = new SyncBackgroundTaskScheduler();

            Loaded += PowerShellEditor_Loaded;
        }

        /// <summary>
        /// Creates a throwaway WebView2 with the same environment the editor uses. Any exception on
        /// the way is treated as a missing runtime and shows the WebView2-required dialog.
        /// </summary>
        public static async Task TestForRuntime()
        {
            try
            {
                var webView = new WebView2();
                await DoEnsureCoreWebView2Async(webView);
                webView.Close();
            }
            catch
            {
                await Ioc.Default.GetService<IDialogManager>().ShowDialogAsync(new WebView2RequiredDialogViewModel());
            }
        }

        /// <summary>
        /// Returns at once when no page was ever loaded. Because Source is set to null at the end,
        /// later calls from both the dialog and the window Closed handlers do nothing.
        /// </summary>
        public new void Close()
        {
            if (Source == null)
            {
                return;
            }
            StopPSES();
            // Blocks until the stop continuation queued just above has disposed any running
            // server, before the web view itself is closed.
            _ = GetPSES().Result;

            CoreWebView2.NavigationCompleted -= CoreWebView2_NavigationCompleted;
            CoreWebView2.PermissionRequested -= CoreWebView2_PermissionRequested;
            CoreWebView2.WebMessageReceived -= CoreWebView2_WebMessageReceived;

            base.Close();
            Source = null;
        }

        private static async Task DoEnsureCoreWebView2Async(WebView2 webView)
        {
            CoreWebView2EnvironmentOptions options = new CoreWebView2EnvironmentOptions();
            // Path.Combine with a single element returns it unchanged, so this only expands
            // %appdata% to build the browser's user-data folder.
            var userDataFolder = System.Environment.ExpandEnvironmentVariables(System.IO.Path.Combine(new string[] { "%appdata%\\SelraTix" }));
            // A null browser folder makes WebView2 use the installed runtime.
            CoreWebView2Environment environment = await CoreWebView2Environment.CreateWithOptionsAsync(null, userDataFolder, options);
            await webView.EnsureCoreWebView2Async(environment);
        }

        private static void OnWorkspaceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            OnReloadSensitiveArgChanged(d);
        }

        private static void OnEditedFileChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            OnReloadSensitiveArgChanged(d);
        }


        /// <summary>
        /// Acts only once the "created:" handler has registered snippets for the current page. It
        /// passes the new content straight to the page under
        /// workspace/.vscode/powershell.code-snippets and does not read or write that path on disk.
        /// </summary>
        private static async void OnSnippetsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var editor = (PowerShellEditor)d;
            if (editor._snippetsRegistered && editor.Workspace.IsNotEmpty() && editor.Snippets.IsNotEmpty())
            {
                var snippetsPath = System.IO.Path.Combine(editor.Workspace, ".vscode", "powershell.code-snippets");
                await editor.RegisterFile(snippetsPath, editor.Snippets!, false);
            }
        }

        private static void OnStorageIdChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            OnReloadSensitiveArgChanged(d);
        }

        private static void OnUsePSESChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            OnReloadSensitiveArgChanged(d);
        }

        /// <summary>
        /// Skipped while the text comes from the page itself, and before any page is loaded. In
        /// that case OpenFile sends the Text value when the page reports "created:".
        /// </summary>
        private static void OnTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var editor = (PowerShellEditor)d;
            if (!editor._textPropertyUpdating && editor.Source != null)
            {
                // Escapes quotes, backslashes and control characters, so the text can sit inside
                // the single-quoted JavaScript literal below.
                string text = HttpUtility.JavaScriptStringEncode(editor.Text);
                editor.DispatcherQueue.EnqueueAsync(() => editor.ExecuteScriptAsync($"editor.setText('{text}')"));
            }
        }

        /// <summary>
        /// Reload leads to a new NavigationCompleted, which reads all current property values, so
        /// one reload covers any number of changes made before it finishes.
        /// </summary>
        private static void OnReloadSensitiveArgChanged(DependencyObject d)
        {
            var editor = (PowerShellEditor)d;
            if (editor._reloadRequested || !editor._navigationCompletedAtLeastOnce)
            {
                return;
            }
            editor._reloadRequested = true;
            editor.Reload();
        }

        private async void PowerShellEditor_Loaded(object sender, RoutedEventArgs e)
        {
            // Source is still null only before the first setup, so a later Loaded event does not
            // create the web view or subscribe the handlers a second time.
            if (Source == null)
            {
                await DoEnsureCoreWebView2Async(this);
                CoreWebView2.Settings.AreDefaultContextMenusEnabled = false;
                CoreWebView2.Settings.AreDefaultScriptDialogsEnabled = false;
                CoreWebView2.Settings.AreDevToolsEnabled = false;
                CoreWebView2.Settings.AreBrowserAcceleratorKeysEnabled = false;
                CoreWebView2.NavigationCompleted += CoreWebView2_NavigationCompleted;
                CoreWebView2.PermissionRequested += CoreWebView2_PermissionRequested;
                CoreWebView2.WebMessageReceived += CoreWebView2_WebMessageReceived;
                // Serves files from the Editor/UI folder under the application's base directory at
                // the virtual host ps.monaco.editor, which the Source below points to.
                CoreWebView2.SetVirtualHostNameToFolderMapping("ps.monaco.editor", System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Editor", "UI"), CoreWebView2HostResourceAccessKind.DenyCors);
                Source = new Uri("https://ps.monaco.editor/index.html");
                // Closing a hosting dialog or window also closes this control, which stops the
                // server. Close tolerates being called by both.
                ContentDialog dialog = VisualTreeHelpers.FindAncestor<ContentDialog>(this)!;
                if (dialog != null)
                {
                    dialog.Closed += (_, _) => Close();
                }
                Window window = VisualTreeHelpers.FindHostWindow(this)!;
                if (window != null)
                {
                    window.Closed += (_, _) => Close();
                }
            }
        }

        /// <summary>
        /// Runs after every navigation, including each Reload. It resets the per-page flags because
        /// a fresh page has no editor, snippets or open document yet.
        /// </summary>
        private void CoreWebView2_NavigationCompleted(CoreWebView2 sender, CoreWebView2NavigationCompletedEventArgs args)
        {
            ExecuteScriptAsync("document.querySelector('body').style.overflow='hidden'");

            _navigationCompletedAtLeastOnce = true;
            _psesFirstDidOpenHandled = false;
            _reloadRequested = false;
            _snippetsRegistered = false;

            // The server is only wanted when a workspace, an edited file and UsePSES are all
            // present.
            if (Workspace.IsEmpty() || EditedFile.IsEmpty() || !UsePSES)
            {
                StopPSES();
            }

            if (Workspace.IsEmpty() || EditedFile.IsEmpty())
            {
                return;
            }

            // The server is restarted on each navigation, so it is started with the current
            // Workspace value.
            if (UsePSES && !_psesStoppedFromOutside)
            {
                StopPSES();
                StartPSES();
            }

            string suggestWidgetDimensions;
            // Height is the declared property, not the rendered size. When it is unset its value
            // is NaN, NaN <= 270 is false, and "null" is used. An explicit Height of 250 gives a
            // suggest-widget height of 95.
            if (Height <= 270)
            {
                suggestWidgetDimensions = """
                {
                    "height": 95
                }
                """;
            }
            else
            {
                suggestWidgetDimensions = "null";
            }

            string workspace = HttpUtility.JavaScriptStringEncode(Workspace);

            string storageId = HttpUtility.JavaScriptStringEncode(StorageId);
            // Lowercased so that the bool becomes a JavaScript literal: true becomes "true".
            string enableMinimap = EnableMinimap.ToString().ToLower();

            string json = $$"""
                {
                    "workspace": "{{workspace}}",
                    "suggestWidgetDimensions": {{suggestWidgetDimensions}},
                    "storageId": "{{storageId}}",
                    "enableMinimap": {{enableMinimap}},
                }
                """;

            ExecuteScriptAsync($"editor.create({json})");
        }

        /// <summary>
        /// Only clipboard-read requests are granted; the state of every other permission kind is
        /// left unchanged.
        /// </summary>
        private void CoreWebView2_PermissionRequested(CoreWebView2 sender, CoreWebView2PermissionRequestedEventArgs args)
        {
            if (args.PermissionKind == CoreWebView2PermissionKind.ClipboardRead)
            {
                args.State = CoreWebView2PermissionState.Allow;
            }
        }

        /// <summary>
        /// Page messages use a prefix protocol: "changing:", "saving:" and "created:". Any other
        /// string is treated as a message for the language server.
        /// </summary>
        private void CoreWebView2_WebMessageReceived(CoreWebView2 sender, CoreWebView2WebMessageReceivedEventArgs args)
        {
            var message = args.TryGetWebMessageAsString();

            if (message.IsEmpty())
            {
                return;
            }

            if (message.StartsWith("changing:"))
            {
                // The rest of the message after the prefix is the editor's full text.
                message = message["changing:".Length..];
                try
                {
                    _textPropertyUpdating = true;
                    Text = message;
                }
                finally
                {
                    _textPropertyUpdating = false;
                }
            }
            else if (message.StartsWith("saving:"))
            {
                // Moves focus from the web view to the window content, injects an S key-down
                // through InputInjector, then gives focus back to this control.
                XamlRoot.Content.Focus(FocusState.Programmatic);
                var inputInjector = InputInjector.TryCreate();
                var keyDownVkS = new InjectedInputKeyboardInfo
                {
                    VirtualKey = (ushort)VirtualKey.S,
                    KeyOptions = InjectedInputKeyOptions.None
                };
                inputInjector.InjectKeyboardInput(new[] { keyDownVkS });
                this.Focus(FocusState.Programmatic);
            }
            else if (message.StartsWith("created:"))
            {
                // Each step is queued on the dispatcher in this order: reference files as models,
                // then the edited file, then snippets, then settings. Snippets and settings are
                // registered from the property strings and are not read from disk.
                if (ReferenceFiles.IsNotEmpty())
                {
                    foreach (var file in ReferenceFiles)
                    {
                        DispatcherQueue.EnqueueAsync(async () => await RegisterFile(file, true));
                    }
                }
                DispatcherQueue.EnqueueAsync(OpenFile);
                if (Snippets.IsNotEmpty())
                {
                    DispatcherQueue.EnqueueAsync(async () =>
                    {
                        var snippetsPath = System.IO.Path.Combine(Workspace!, ".vscode", "powershell.code-snippets");
                        await RegisterFile(snippetsPath, Snippets!, false);
                        // Set only once the snippets are registered, so a Snippets change made
                        // earlier is not sent twice.
                        _snippetsRegistered = true;
                    });
                }
                if (Settings.IsNotEmpty())
                {
                    DispatcherQueue.EnqueueAsync(async () =>
                    {
                        var settingsPath = System.IO.Path.Combine(Workspace!, ".vscode", "settings.json");
                        await RegisterFile(settingsPath, Settings!, false);
                    });
                }
                // The page's language client is started only when the server task yields a running
                // server. If starting failed or the server was stopped, the client is not started.
                GetPSES().ContinueWith(task =>
                {
                    if (task.Result != null)
                    {
                        DispatcherQueue.EnqueueAsync(() => ExecuteScriptAsync("editor.startLanguageClient()"));
                    }
                });
            }
            else
            {
                _psesMessageScheduler.Schedule(async () =>
                {
                    try
                    {
                        // Until the first textDocument/didOpen passes through, any other
                        // textDocument/ message is dropped, so the server gets no document request
                        // before the first didOpen. Messages with other methods pass through.
                        if (!_psesFirstDidOpenHandled && message.IsNotEmpty())
                        {
                            if (message.Contains("\"method\":\"textDocument/didOpen\""))
                            {
                                _psesFirstDidOpenHandled = true;
                            }
                            else if (message.Contains("\"method\":\"textDocument/"))
                            {
                                return;
                            }
                        }
                        (await GetPSES().ConfigureAwait(false))?.SendMessage(message);
                    }
                    catch (Exception e)
                    {
                        Logger.Error($"Failed to send message to PowerShell language client: {e.Message}", e);
                    }
                });
            }
        }

        /// <summary>
        /// Server output arrives off the UI thread, so it is marshalled to the dispatcher and only
        /// posted while the control is still loaded.
        /// </summary>
        private void PSES_MessageReceived(string message)
        {
            DispatcherQueue.EnqueueAsync(() =>
            {
                if (IsLoaded)
                {
                    CoreWebView2.PostWebMessageAsString(message);
                }
            });
        }

        /// <summary>
        /// When the server ends on its own, the chain is cleared and the page reloaded.
        /// NavigationCompleted then rebuilds the editor without restarting the server, because the
        /// flag is set.
        /// </summary>
        private void PSES_Stopped(bool fromOutside)
        {
            if (fromOutside)
            {
                StopPSES();
                DispatcherQueue.EnqueueAsync(() =>
                {
                    _psesStoppedFromOutside = true;
                    Reload();
                });
            }
        }

        private void StartPSES()
        {
            // Read here on the UI thread because the dependency property cannot be read inside the
            // thread-pool continuation below.
            var workspace = this.Workspace;
            
            // The lock makes reading and replacing _pses one step, so concurrent start, stop and
            // get calls never lose a link.
            lock (this)
            {
                _pses = _pses.ContinueWith(task =>
                {
                    var pses = task.Result;
                    // A server that is already running is kept. A failed start is logged, and the
                    // link then yields null.
                    if (pses == null)
                    {
                        try
                        {
                            pses = PowerShellEditorServices.Start(workspace);
                            pses.MessageReceived += PSES_MessageReceived;
                            pses.Terminated += PSES_Stopped;
                        }
                        catch (Exception e)
                        {
                            Logger.Error($"Failed to start PowerShellEditorServices: {e.Message}", e);
                        }
                    }

                    return pses;
                });
            }
        }

        private void StopPSES()
        {
            lock (this)
            {
                _pses = _pses.ContinueWith(task =>
                {
                    var pses = task.Result;
                    if (pses != null)
                    {
                        try
                        {
                            // Handlers are detached before disposal, so this instance receives no
                            // further messages or termination events from that server.
                            pses.MessageReceived -= PSES_MessageReceived;
                            pses.Terminated -= PSES_Stopped;
                            pses.Dispose();
                        }
                        catch (Exception e)
                        {
                            Logger.Error($"Failed to stop PowerShellEditorServices: {e.Message}", e);
                        }
                    }
                    // Every stop link yields null, whether or not a server was running or its
                    // disposal threw.
                    return (PowerShellEditorServices?)null;
                });
            }
        }

        /// <summary>
        /// Returns the latest link. Callers that await it see the result of every start and stop
        /// queued before the call.
        /// </summary>
        private Task<PowerShellEditorServices?> GetPSES()
        {
            lock (this)
            {
                return _pses!;
            }
        }

        /// <summary>
        /// Content comes from the Text property if it is non-empty, otherwise from the file on
        /// disk, otherwise an empty document. The edited path is sent in every case.
        /// </summary>
        private async Task OpenFile()
        {
            if (Text.IsNotEmpty())
            {
                var fileJson = ToJsonFile(EditedFile!, Text!);
                await ExecuteScriptAsync($"editor.open({fileJson})");
            }
            else if (File.Exists(EditedFile))
            {
                var fileJson = ToJsonFile(EditedFile!, File.ReadAllText(EditedFile!));
                await ExecuteScriptAsync($"editor.open({fileJson})");
            }
            else
            {
                var fileJson = ToJsonFile(EditedFile!, string.Empty);
                await ExecuteScriptAsync($"editor.open({fileJson})");
            }
        }

        /// <summary>
        /// Missing files are skipped without notice, so a reference path that does not exist simply
        /// adds no model.
        /// </summary>
        private async Task RegisterFile(string filePath, bool withModel)
        {
            if (!File.Exists(filePath))
            {
                return;
            }
            await RegisterFile(filePath, File.ReadAllText(filePath), withModel);
        }

        private async Task RegisterFile(string filePath, string content, bool withModel)
        {
            var fileJson = ToJsonFile(filePath, content!);
            // withModel becomes the JavaScript literal true or false as the page's second
            // argument.
            await ExecuteScriptAsync($"editor.registerFile({fileJson}, {withModel.ToString().ToLower()})");
        }

        /// <summary>
        /// Both values are escaped so they fit inside the double-quoted JSON strings; a path such
        /// as C:\a becomes C:\\a.
        /// </summary>
        private string ToJsonFile(string filePath, string content)
        {
            string path = HttpUtility.JavaScriptStringEncode(filePath);
            string encodedContent = HttpUtility.JavaScriptStringEncode(content);

            return $$"""
                {
                    "path": "{{path}}",
                    "content": "{{encodedContent}}"
                }
                """;
        }
    }
}
