/*
 * Keeps a category picker's summary text current. Whenever a category's checked state changes, it
 * recounts the checked entries in the view model's list. It writes the result onto the view
 * model's selected category, not onto itself.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System.Collections.ObjectModel;
using System.Linq;

namespace GarvoMex.UI.General;

internal partial class IntuneAppCategory : ObservableRecipient
{
    private readonly GeneralPageViewModel _generalPageViewModel;

    [ObservableProperty]
    private static string _selectedCountDisplayValue;

    [ObservableProperty]
    private string _name;

    [ObservableProperty]
    private bool _isChecked;

    /// <summary>
    /// The backing fields are set directly, so building a category fires no change hook and no
    /// recount.
    /// </summary>
    public IntuneAppCategory(string name, GeneralPageViewModel generalPageViewModel, bool isChecked = false)
    {
        _name = name;
        _isChecked = isChecked;
        _generalPageViewModel = generalPageViewModel;
    }

    public void SetCategoryCount(ObservableCollection<IntuneAppCategory> categories)
    {
        // If the view model, its target category or the list is missing, the old summary stays as
        // it was.
        if (_generalPageViewModel?.SelectedIntuneAppCategory == null || categories == null)
            return;

        var checkedCategories = categories.Where(x => x.IsChecked).ToList();

        // One checked category shows its name. Exactly two are joined, e.g. "Apps; Tools". Zero,
        // or three or more, show a count such as "0 selected" or "3 selected".
        if (checkedCategories.Count() == 1)
        {
            _generalPageViewModel.SelectedIntuneAppCategory.SelectedCountDisplayValue = checkedCategories.FirstOrDefault().Name;
        }
        else if (checkedCategories.Count() > 1 && checkedCategories.Count() <= 2)
        {
            _generalPageViewModel.SelectedIntuneAppCategory.SelectedCountDisplayValue = string.Join("; ", checkedCategories.Select(x => x.Name));
        }
        else
        {
            _generalPageViewModel.SelectedIntuneAppCategory.SelectedCountDisplayValue = $"{checkedCategories.Count()} selected";
        }
    }

    partial void OnIsCheckedChanged(bool value)
    {
        SetCategoryCount(_generalPageViewModel.IntuneAppCategories);
    }
}
