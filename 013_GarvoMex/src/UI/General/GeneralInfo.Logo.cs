using GarvoMex.AppDeployToolkit;

namespace GarvoMex.UI.General;

internal partial class GeneralInfo
{
    // Every logo set here (from the project, a file, an installer) becomes one the page can show.
    partial void OnAppLogoChanged(LogoSource value)
    {
        if (value != null && value is not LogoImageSource)
            AppLogo = new LogoImageSource(value.Data);
    }
}
