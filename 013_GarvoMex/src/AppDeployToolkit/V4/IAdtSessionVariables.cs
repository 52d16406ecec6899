namespace GarvoMex.AppDeployToolkit.V4
{
    /// <summary>
    /// The v4 session variables: the $adtSession hashtable adds ForceWimDetection.
    /// </summary>
    public interface IAdtSessionVariables : AppDeployToolkit.IAdtSessionVariables
    {
        bool ForceWimDetection { get; set; }
    }
}
