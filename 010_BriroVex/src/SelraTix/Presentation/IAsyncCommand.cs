/*
 * A command whose work is a Task that a caller can wait for.
 */
using System.Threading.Tasks;
using System.Windows.Input;

namespace SelraTix.Presentation
{
    public interface IAsyncCommand : ICommand
    {
        Task ExecuteAsync();
    }
}
