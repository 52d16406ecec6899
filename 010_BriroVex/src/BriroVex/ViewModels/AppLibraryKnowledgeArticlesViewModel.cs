/*
 * Shows a list of knowledge articles in a window whose only command closes it.
 */
using SelraTix.AppLibrary;
using SelraTix.Presentation;
using System.Collections.Generic;
using System.Windows.Input;

namespace BriroVex.ViewModels
{
    public class AppLibraryKnowledgeArticlesViewModel : WindowViewModel
    {
        public AppLibraryKnowledgeArticlesViewModel(IEnumerable<AppLibraryKnowledgeArticle> appLibraryKnowledgeArticles)
        {
            // The list is filled once at construction from the supplied sequence.
            AvailableArticles = new ObservableList<AppLibraryKnowledgeArticle>();
            AvailableArticles.AddRange(appLibraryKnowledgeArticles);
            CancelCommand = new CommandDelegate(Cancel);
        }

        public ObservableList<AppLibraryKnowledgeArticle> AvailableArticles { get; }

        public ICommand CancelCommand { get; }

        /// <summary>
        /// Closing the window is all cancel does; no selection is passed back.
        /// </summary>
        private void Cancel()
        {
            CloseWindow();
        }
    }
}
