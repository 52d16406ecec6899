/*
 * Lists the COM interfaces that the view model these details describe exposes to WinRT callers:
 * INotifyPropertyChanged and INotifyDataErrorInfo. Each is paired with its interface ID and the
 * vtable that routes native calls to the managed object.
 */
namespace WinRT.GarvoMexVtableClasses;

using System.Runtime.InteropServices;

#pragma warning disable
internal sealed class GarvoMex_UI_General_EditNotesDialogViewModelWinRTTypeDetails : IWinRTExposedTypeDetails
{
    /// <summary>
    /// Each entry pairs an interface ID with the vtable pointer that ComWrappers uses for that
    /// interface, and a new array is built on every call.
    /// </summary>
    public ComWrappers.ComInterfaceEntry[] GetExposedInterfaces()
    {
        return new global::System.Runtime.InteropServices.ComWrappers.ComInterfaceEntry[]{
            new global::System.Runtime.InteropServices.ComWrappers.ComInterfaceEntry()
            {
                IID = global::ABI.System.ComponentModel.INotifyPropertyChangedMethods.IID,
                Vtable = global::ABI.System.ComponentModel.INotifyPropertyChangedMethods.AbiToProjectionVftablePtr
            }, 
            new global::System.Runtime.InteropServices.ComWrappers.ComInterfaceEntry()
            {
                IID = global::ABI.System.ComponentModel.INotifyDataErrorInfoMethods.IID,
                Vtable = global::ABI.System.ComponentModel.INotifyDataErrorInfoMethods.AbiToProjectionVftablePtr
            },
        };
    }
}
#pragma warning restore
