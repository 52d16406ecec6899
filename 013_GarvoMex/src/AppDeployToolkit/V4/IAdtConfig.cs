namespace GarvoMex.AppDeployToolkit.V4
{
    /// <summary>
    /// The v4 options on top of the common ones.
    /// </summary>
    public interface IAdtConfig : IAdtCommonConfig
    {
        string Assets_LogoDark { get; set; }
        string Toolkit_CompanyName { get; set; }
        bool Toolkit_OobeDetection { get; set; }
        bool Toolkit_SessionDetection { get; set; }
        string UI_BalloonTitle { get; set; }
        string UI_DialogStyle { get; set; }
        string UI_FluentAccentColor { get; set; }
    }
}
