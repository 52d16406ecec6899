using System.Threading.Tasks;

namespace SelraTix.Intune
{
    public interface IIntunewinFileBuilder
    {
        /// <summary>
        /// Packs the folder of the setup file into an .intunewin file and returns its path.
        /// </summary>
        Task<string> Build(string setupPath);
    }
}
