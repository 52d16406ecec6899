// A view model that takes files dropped on its view (DropFilesHelper.AllowDrop): DragOver sets
// the accepted operation, Drop takes the files.
namespace GarvoMex.UI.DragAndDrop;

internal interface IDropTarget
{
    void DragOver(DragInfo dragInfo);

    void Drop(DragInfo dragInfo);
}

// The same for a view model whose drop reads the files (an installer's metadata) before it ends.
internal interface IAsyncDropTarget
{
    void DragOver(DragInfo dragInfo);

    Task DropAsync(DragInfo dragInfo);
}
