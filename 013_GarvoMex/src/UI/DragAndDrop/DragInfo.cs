/*
 * Carries a dragged object along with the drop operation a target has accepted for it.
 */
using Windows.ApplicationModel.DataTransfer;

namespace GarvoMex.UI.DragAndDrop;

internal class DragInfo
{
    public DragInfo(object data)
    {
        Data = data;
    }

    public object Data { get; }
    public DataPackageOperation AcceptedOperation { get; set; }
}
