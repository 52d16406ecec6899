/*
 * The application a package is built for, as found in the captured uninstall entries and edited
 * on the build tab: its names, version, vendor and icon, and the knowledge articles about it.
 */
using System.Drawing;
using SelraTix.AppLibrary;
using SelraTix.Presentation;

namespace BriroVex.Models
{
    /// <summary>
    /// Every setter raises change notification through the base class, but only Name, Version and
    /// Vendor go through SetPropertyWithValidation, so only those three carry a required-field
    /// error.
    /// </summary>
    public class ApplicationInfoModel : NotifyDataErrorInfoSupport
    {
        private string _name;
        private string _packageName;
        private string _packageDisplayName;
        private string _version;
        private string _vendor;
        private bool _isMsix;
        private Icon _icon;
        private ObservableList<AppLibraryKnowledgeArticle> _appLibraryKnowledgeArticles;
        private bool _appLibraryArticleFound;

        /// <summary>
        /// FieldRequiredValidator, named on the attribute, checks the value passed to
        /// SetPropertyWithValidation and reports this message as the property's error.
        /// </summary>
        [PropertyValidator(Validator = typeof(FieldRequiredValidator), Error = "Product name is required", UpdateSourceOnError = true)]
        public string Name
        {
            get => _name;
            set => SetPropertyWithValidation(ref _name, value);
        }

        /// <summary>
        /// Set with SetProperty, so unlike Name it carries no validation error even when empty.
        /// </summary>
        public string PackageName
        {
            get => _packageName;
            set => SetProperty(ref _packageName, value);
        }

        public string PackageDisplayName
        {
            get => _packageDisplayName;
            set => SetProperty(ref _packageDisplayName, value);
        }

        /// <summary>
        /// Version is kept as free text, and nothing here parses it or checks its format beyond its
        /// being required.
        /// </summary>
        [PropertyValidator(Validator = typeof(FieldRequiredValidator), Error = "Version is required", UpdateSourceOnError = true)]
        public string Version
        {
            get => _version;
            set => SetPropertyWithValidation(ref _version, value);
        }

        [PropertyValidator(Validator = typeof(FieldRequiredValidator), Error = "Manufacturer is required", UpdateSourceOnError = true)]
        public string Vendor
        {
            get => _vendor;
            set => SetPropertyWithValidation(ref _vendor, value);
        }

        public bool IsMsix
        {
            get => _isMsix;
            set => SetProperty(ref _isMsix, value);
        }

        public Icon Icon
        {
            get => _icon;
            set => SetProperty(ref _icon, value);
        }

        /// <summary>
        /// Replacing the whole list notifies bindings of this property, while adding or removing
        /// articles in the list leaves any notification to ObservableList.
        /// </summary>
        public ObservableList<AppLibraryKnowledgeArticle> AppLibraryKnowledgeArticles
        {
            get => _appLibraryKnowledgeArticles;
            set => SetProperty(ref _appLibraryKnowledgeArticles, value);
        }

        /// <summary>
        /// Set on its own, because nothing in this model ties it to whether
        /// AppLibraryKnowledgeArticles holds any article.
        /// </summary>
        public bool AppLibraryArticleFound
        {
            get => _appLibraryArticleFound;
            set => SetProperty(ref _appLibraryArticleFound, value);
        }
    }
}
