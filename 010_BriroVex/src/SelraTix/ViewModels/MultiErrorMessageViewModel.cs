/*
 * A message listing several errors under one column, such as the files a build missed.
 */
using System.Collections.Generic;
using SelraTix.Presentation;

namespace SelraTix.ViewModels
{
    public class MultiErrorMessageViewModel : WindowViewModel
    {
        private string _title;
        private string _columnHeader;
        private IEnumerable<string> _errors;

        public string Title
        {
            get => _title;
            set => SetProperty(ref _title, value);
        }

        public string ColumnHeader
        {
            get => _columnHeader;
            set => SetProperty(ref _columnHeader, value);
        }

        public IEnumerable<string> Errors
        {
            get => _errors;
            set => SetProperty(ref _errors, value);
        }
    }
}
