/*
 * Forwards an update check to the updates service, passing the product name and version from the
 * app info object and whether the user started the check.
 */
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using SelraTix.Updates;
using CommunityToolkit.Mvvm.Input;
using GarvoMex.Base;

namespace GarvoMex.UI.Updates;

internal partial class UpdatesDialogViewModel : ObservableObject
{
    private readonly MwAppInfo _mwAppInfo;
    private readonly UpdatesService _updatesService;

    public UpdatesDialogViewModel(MwAppInfo mwAppInfo, UpdatesService updatesService)
    {
        _mwAppInfo = mwAppInfo;
        _updatesService = updatesService;
    }

    /// <summary>
    /// The generated command takes the bool as its parameter and passes it through unchanged as
    /// isManualCheck.
    /// </summary>
    [RelayCommand]
    private async Task CheckForUpdates(bool isManualCheck)
    {
        await _updatesService.CheckForUpdatesAndNotify(
            _mwAppInfo.ProductName,
            _mwAppInfo.Version,
            isManualCheck);
    }
}
