/*
 * Exposes the title bar view's generated bindings object to native code through a single
 * component-connector interface, so XAML can connect it to its elements.
 */
using System.Runtime.InteropServices;
using ABI.Microsoft.UI.Xaml.Markup;
using Microsoft.UI.Xaml;

namespace WinRT.GarvoMexVtableClasses { 
    internal sealed class GarvoMex_UI_TitleBar_TitleBarView_TitleBarView_obj1_BindingsWinRTTypeDetails : IWinRTExposedTypeDetails
    {
        public ComWrappers.ComInterfaceEntry[] GetExposedInterfaces()
        {
            // Contains only one entry, so no other interface is reachable through this wrapper.
            return new ComWrappers.ComInterfaceEntry[]
            {
                new ComWrappers.ComInterfaceEntry
                {
                    // The IID and vtable both come from the same ABI type.
                    IID = global::ABI.Microsoft.UI.Xaml.Markup.IComponentConnectorMethods.IID,
                    Vtable = global::ABI.Microsoft.UI.Xaml.Markup.IComponentConnectorMethods.AbiToProjectionVftablePtr
                }
            };
        }
    }
}
