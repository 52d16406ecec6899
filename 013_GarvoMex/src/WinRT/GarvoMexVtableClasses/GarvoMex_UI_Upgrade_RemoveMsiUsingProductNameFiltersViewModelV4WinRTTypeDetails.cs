/*
 * Lists the two COM interfaces the WinRT interop layer exposes for the product-name-filter view
 * model. The view model reaches native XAML as a property-change notifier and as a data-error
 * source, which lets bindings observe updates and validation errors.
 */
using System.Runtime.InteropServices;
using ABI.Microsoft.UI.Xaml.Data;
using Microsoft.UI.Xaml.Data;
using WinRT;

namespace WinRT.GarvoMexVtableClasses { 
    internal sealed class GarvoMex_UI_Upgrade_RemoveMsiUsingProductNameFiltersViewModelV4WinRTTypeDetails : IWinRTExposedTypeDetails
    {
        /// <summary>
        /// Builds a new two-entry array on every call.
        /// </summary>
        public ComWrappers.ComInterfaceEntry[] GetExposedInterfaces()
        {
            return new ComWrappers.ComInterfaceEntry[]
            {
                new ComWrappers.ComInterfaceEntry
                {
                    // Each IID is paired with the vtable from the same ABI type so that native
                    // calls reach the matching managed methods.
                    IID = global::ABI.System.ComponentModel.INotifyPropertyChangedMethods.IID,
                    Vtable = global::ABI.System.ComponentModel.INotifyPropertyChangedMethods.AbiToProjectionVftablePtr
                },new ComWrappers.ComInterfaceEntry
                {
                    IID = global::ABI.System.ComponentModel.INotifyDataErrorInfoMethods.IID,
                    Vtable = global::ABI.System.ComponentModel.INotifyDataErrorInfoMethods.AbiToProjectionVftablePtr
                }
            };
        }
    }
}
