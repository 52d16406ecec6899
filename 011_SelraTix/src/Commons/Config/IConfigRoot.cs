namespace SelraTix.Commons.Config
{
    /// <summary>
    /// Marks the root object of a configuration file.
    /// </summary>
    public interface IConfigRoot
    {
    }
}
