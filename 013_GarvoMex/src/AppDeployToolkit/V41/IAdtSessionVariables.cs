namespace GarvoMex.AppDeployToolkit.V41
{
    /// <summary>
    /// The v4.1 session variables: the $adtSession hashtable also holds the processes to close
    /// (a PowerShell expression such as @('excel', @{ Name = 'winword'; Description = 'Word' })),
    /// RequireAdmin and the switches that turn off the OOBE and session detection.
    /// </summary>
    public interface IAdtSessionVariables : V4.IAdtSessionVariables
    {
        string AppProcessesToClose { get; set; }
        bool RequireAdmin { get; set; }
        bool NoOobeDetection { get; set; }
        bool NoSessionDetection { get; set; }
    }
}
