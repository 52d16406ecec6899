namespace GarvoMex.AppDeployToolkit.V3
{
    /// <summary>
    /// The v3 options on top of the common ones: the toast notification settings.
    /// </summary>
    public interface IAdtConfig : IAdtCommonConfig
    {
        string Assets_Toast { get; set; }
        string Toast_AppName { get; set; }
        bool Toast_Disable { get; set; }
    }
}
