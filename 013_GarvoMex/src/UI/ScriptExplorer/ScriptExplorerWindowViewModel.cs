/*
 * Holds the search text shared by all tabs and the observable index of the selected tab. Each time
 * the text is set, it is passed on to every injected searchable view model.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System.Collections.Generic;

namespace GarvoMex.UI.ScriptExplorer;

internal partial class ScriptExplorerWindowViewModel : ObservableObject
{
    private readonly IEnumerable<ISearchableScriptExplorerViewModel> _searchableViewModels;
    private string _searchText;

    [ObservableProperty]
    private int _selectedTab;

    public ScriptExplorerWindowViewModel(IEnumerable<ISearchableScriptExplorerViewModel> searchableViewModels)
    {
        _searchableViewModels = searchableViewModels;
    }

    public string SearchText
    {
        get => _searchText;
        set
        {
            SetProperty(ref _searchText, value);
            // Search runs on every set, even when SetProperty finds the value unchanged.
            foreach (var vm in _searchableViewModels)
            {
                vm.Search(value);
            }
        }
    }

    public void SelectQuickActionTab()
    {
        SelectedTab = 0;
    }
}
