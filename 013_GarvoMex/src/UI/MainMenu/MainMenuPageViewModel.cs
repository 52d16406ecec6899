/*
 * Holds the navigation menu's page tree and the breadcrumb trail whose last entry is the selected
 * page. Pages are picked through SelectedPage, by navigation request messages, or by project
 * loading, which returns to the first primary page. Secondary pages include "Get Pro" only without
 * a license, and a later license activation hides it. Each selection change also refreshes the
 * auxiliary controls when they are shown.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.DependencyInjection;
using CommunityToolkit.Mvvm.Messaging;
using CommunityToolkit.Mvvm.Messaging.Messages;
using SelraTix.Licensing;
using System.Collections.ObjectModel;
using System.Linq;
using LicenseActivatedMessage = GarvoMex.UI.Settings.LicenseActivatedMessage;

namespace GarvoMex.UI.MainMenu {
    /// <summary>
    /// Represents the view model for the main menu page.
    /// </summary>
    internal partial class MainMenuPageViewModel : ObservableRecipient, IProjectActionProcessor {
        private readonly MainMenuAuxiliaryControls _mainMenuAuxiliaryControls;

        [ObservableProperty]
        private ObservableCollection<MainMenuPageItem> _primaryPages;

        [ObservableProperty]
        private ObservableCollection<MainMenuPageItem> _secondaryPages;

        [ObservableProperty]
        private ObservableCollection<MainMenuPageItem> _breadcrumbs;

        /// <summary>
        /// Breadcrumbs start with the first primary page, General, so SelectedPage is not null
        /// right after construction.
        /// </summary>
        public MainMenuPageViewModel(IAppDeployToolkitProjectManager appDeployToolkitProjectManager, LicenseManager licenseManager) {
            _mainMenuAuxiliaryControls = new MainMenuAuxiliaryControls(this, appDeployToolkitProjectManager);
            _primaryPages = new ObservableCollection<MainMenuPageItem> {
                new(MainMenuPageItemId.General, "General", "/Assets/NavMenu_General.png", subPages: null),
                new(MainMenuPageItemId.MainActions, "Main actions", "/Assets/NavMenu_MainActions.png", subPages: null),
                new(MainMenuPageItemId.PreActions, "Pre-actions", "/Assets/NavMenu_PreActions.png", subPages: null),
                new(MainMenuPageItemId.PostActions, "Post-actions", "/Assets/NavMenu_PostActions.png", subPages: null),
                new(MainMenuPageItemId.Upgrade, "Upgrade", "/Assets/NavMenu_Upgrade.png", subPages: [
                    new(MainMenuPageItemId.Upgrade_Action, null, null, subPages: null),
                ]),
                new(MainMenuPageItemId.Editor, "Script editor", "/Assets/NavMenu_ScriptEditor.png", subPages: null),
                new(MainMenuPageItemId.Separator, string.Empty, string.Empty, subPages: null),
                new(MainMenuPageItemId.Configuration, "Configuration", "/Assets/NavMenu_Config.png", subPages: null),
            };
            _secondaryPages = [];
            // "Get Pro" is added only when no license is found, and it always comes before the
            // other secondary pages.
            if (licenseManager.GetLicense() == null) {
                _secondaryPages.Add(new(MainMenuPageItemId.GetPro, "Get Pro", "/Assets/NavMenu_GetPro.png", subPages: null));
            }
            _secondaryPages.Add(new(MainMenuPageItemId.DigitalSignature, "Digital signature", "/Assets/NavMenu_DigitalSignature.png", subPages: [
                new(MainMenuPageItemId.Template, null, null, subPages: null),
            ]));
            _secondaryPages.Add(new(MainMenuPageItemId.Templates, "Templates", "/Assets/NavMenu_Templates.png", subPages: [
                new(MainMenuPageItemId.Template, null, null, subPages: null),
            ]));
            _secondaryPages.Add(new(MainMenuPageItemId.Settings, "Settings", "/Assets/NavMenu_Settings.png", subPages: null));
            _breadcrumbs = [_primaryPages[0]];

            Messenger.Register<MainMenuPageViewModel, RequestMainMenuNavigationMessage>(this, (r, m) => r.Receive(m));
            Messenger.Register<MainMenuPageViewModel, LicenseActivatedMessage>(this, (r, m) => r.Receive(m));
        }

        /// <summary>
        /// Selecting a page already in the trail cuts back to it, selecting a top-level page
        /// restarts the trail, and any other page is pushed as a child. For example, with
        /// [Templates, Template], selecting Templates removes Template, while selecting General
        /// gives [General].
        /// </summary>
        public MainMenuPageItem? SelectedPage {
            get => Breadcrumbs.LastOrDefault();
            set {
                if (value == null) {
                    Breadcrumbs.Clear();
                }
                else {
                    var index = Breadcrumbs.IndexOf(value);
                    if (index != -1) {
                        // Walks from the end and stops after index, so every entry after the
                        // chosen one is removed.
                        for (var i = Breadcrumbs.Count - 1; i > index; i--) {
                            Breadcrumbs.Remove(Breadcrumbs[i]);
                        }
                    }
                    else if (PrimaryPages.Concat(SecondaryPages).Any(page => page == value)) {
                        Breadcrumbs.Clear();
                        Breadcrumbs.Add(value);
                    }
                    else {
                        Breadcrumbs.Add(value);
                    }
                }
                if (_mainMenuAuxiliaryControls.IsDisplayed) {
                    _mainMenuAuxiliaryControls.Refresh();
                }
                // Both notifications are raised, because AuxiliaryControls may turn null or
                // non-null with the new page.
                OnPropertyChanged(nameof(AuxiliaryControls));
                OnPropertyChanged(nameof(SelectedPage));
            }
        }

        /// <summary>
        /// Returns null while the auxiliary controls are hidden, so bindings can show nothing.
        /// </summary>
        public MainMenuAuxiliaryControls? AuxiliaryControls {
            get {
                if (!_mainMenuAuxiliaryControls.IsDisplayed) {
                    return null;
                }
                return _mainMenuAuxiliaryControls;
            }
        }

        /// <summary>
        /// Only project loading resets the selection, back to the first primary page.
        /// </summary>
        public void Process(ProjectActionProcessorArgs args) {
            if (args.Action == ProjectAction.Loading) {
                SelectedPage = PrimaryPages[0];
            }
        }

        public int Order(ProjectActionProcessorArgs args) {
            return int.MaxValue; // Needs to be done last
        }

        /// <summary>
        /// Looks for the requested Id among the top-level pages and the current page's sub-pages.
        /// The first match is returned as the reply and then selected. With no match, the message
        /// gets no reply and the selection stays unchanged.
        /// </summary>
        private void Receive(RequestMainMenuNavigationMessage message) {
            if (FindPages(PrimaryPages.Concat(SecondaryPages).Concat(SelectedPage.SubPages)).FirstOrDefault(page => page.Id == message.PageId) is { } match) {
                message.Reply(match);
                SelectedPage = match;
            }
        }

        private static System.Collections.Generic.IEnumerable<MainMenuPageItem> FindPages(System.Collections.Generic.IEnumerable<MainMenuPageItem> pages) {
            return pages;
        }

        /// <summary>
        /// The Get Pro item is hidden rather than removed, and the loop stops at the first one
        /// found.
        /// </summary>
        private void Receive(LicenseActivatedMessage message) {
            foreach (var secondaryPage in SecondaryPages) {
                if (secondaryPage.Id == MainMenuPageItemId.GetPro) {
                    secondaryPage.IsVisible = false;
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Request message that carries a page Id and is answered with the matching menu item.
    /// </summary>
    internal class RequestMainMenuNavigationMessage : RequestMessage<MainMenuPageItem> {
        public RequestMainMenuNavigationMessage(MainMenuPageItemId id) {
            PageId = id;
        }

        public MainMenuPageItemId PageId { get; }
    }
}
