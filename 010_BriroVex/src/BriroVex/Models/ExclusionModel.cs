/*
 * One exclusion rule as the settings window edits it, for the file system (Path, IsRegex,
 * ExcludeAtCapture, ExcludeOnlyIfEmpty) or the registry (Path, IsRegex, Name, ExcludeAtCapture).
 * Name holds a value name chosen from the settings' list ("" for the default value), NameText one
 * typed in.
 */
using SelraTix.Presentation;

namespace BriroVex.Models
{
    public class ExclusionModel : NotifyDataErrorInfoSupport
    {
        private string _path;
        private bool _isRegex;
        private bool _excludeAtCapture;
        private bool _excludeOnlyIfEmpty;
        private string _name;
        private string _nameText;

        [PropertyValidator(Validator = typeof(FieldRequiredValidator), Error = "Path is required", UpdateSourceOnError = true)]
        public string Path
        {
            get => _path;
            set => SetPropertyWithValidation(ref _path, value);
        }

        public bool IsRegex
        {
            get => _isRegex;
            set => SetProperty(ref _isRegex, value);
        }

        public bool ExcludeAtCapture
        {
            get => _excludeAtCapture;
            set => SetProperty(ref _excludeAtCapture, value);
        }

        public bool ExcludeOnlyIfEmpty
        {
            get => _excludeOnlyIfEmpty;
            set => SetProperty(ref _excludeOnlyIfEmpty, value);
        }

        public string Name
        {
            get => _name;
            set => SetProperty(ref _name, value);
        }

        public string NameText
        {
            get => _nameText;
            set => SetProperty(ref _nameText, value);
        }
    }
}
