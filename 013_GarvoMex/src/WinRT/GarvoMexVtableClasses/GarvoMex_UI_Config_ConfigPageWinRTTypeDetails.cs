/*
 * Describes the COM interfaces that the WinRT interop layer exposes when a ConfigPage instance is
 * handed to native code. GetExposedInterfaces builds a new array of eight entries, each pairing an
 * interface IID with the ABI vtable that forwards native calls into the managed object. The
 * entries cover the UIElement, FrameworkElement, Control and Page override interfaces, the
 * composition animation and visual-element interfaces, and the XAML component connector. Together
 * they let the native XAML framework call the page's overridable members and connect its
 * markup-defined elements through the managed projection.
 */
using System.Runtime.InteropServices;
using ABI.Microsoft.UI.Composition;
using ABI.Microsoft.UI.Xaml;
using ABI.Microsoft.UI.Xaml.Controls;
using ABI.Microsoft.UI.Xaml.Markup;
using Microsoft.UI.Composition;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using WinRT;

namespace WinRT.GarvoMexVtableClasses { 
    /// <summary>
    /// Sealed and internal, it is used only as a type-details provider through
    /// IWinRTExposedTypeDetails.
    /// </summary>
    internal sealed class GarvoMex_UI_Config_ConfigPageWinRTTypeDetails : IWinRTExposedTypeDetails
    {
        /// <summary>
        /// Returns a fresh array on each call, so callers cannot alter a shared list of entries.
        /// </summary>
        public ComWrappers.ComInterfaceEntry[] GetExposedInterfaces()
        {
            // Each IID must come from the same ABI type as its Vtable, because a mismatched pair
            // would route native calls to the wrong method table.
            return new ComWrappers.ComInterfaceEntry[]
            {
                new ComWrappers.ComInterfaceEntry
                {
                    // The override interfaces let native XAML call back into the page's managed
                    // overrides instead of the base implementations.
                    IID = global::ABI.Microsoft.UI.Xaml.IUIElementOverridesMethods.IID,
                    Vtable = global::ABI.Microsoft.UI.Xaml.IUIElementOverridesMethods.AbiToProjectionVftablePtr
                },new ComWrappers.ComInterfaceEntry
                {
                    IID = global::ABI.Microsoft.UI.Composition.IAnimationObjectMethods.IID,
                    Vtable = global::ABI.Microsoft.UI.Composition.IAnimationObjectMethods.AbiToProjectionVftablePtr
                },new ComWrappers.ComInterfaceEntry
                {
                    IID = global::ABI.Microsoft.UI.Composition.IVisualElementMethods.IID,
                    Vtable = global::ABI.Microsoft.UI.Composition.IVisualElementMethods.AbiToProjectionVftablePtr
                },new ComWrappers.ComInterfaceEntry
                {
                    IID = global::ABI.Microsoft.UI.Composition.IVisualElement2Methods.IID,
                    Vtable = global::ABI.Microsoft.UI.Composition.IVisualElement2Methods.AbiToProjectionVftablePtr
                },new ComWrappers.ComInterfaceEntry
                {
                    IID = global::ABI.Microsoft.UI.Xaml.IFrameworkElementOverridesMethods.IID,
                    Vtable = global::ABI.Microsoft.UI.Xaml.IFrameworkElementOverridesMethods.AbiToProjectionVftablePtr
                },new ComWrappers.ComInterfaceEntry
                {
                    IID = global::ABI.Microsoft.UI.Xaml.Controls.IControlOverridesMethods.IID,
                    Vtable = global::ABI.Microsoft.UI.Xaml.Controls.IControlOverridesMethods.AbiToProjectionVftablePtr
                },new ComWrappers.ComInterfaceEntry
                {
                    IID = global::ABI.Microsoft.UI.Xaml.Controls.IPageOverridesMethods.IID,
                    Vtable = global::ABI.Microsoft.UI.Xaml.Controls.IPageOverridesMethods.AbiToProjectionVftablePtr
                },new ComWrappers.ComInterfaceEntry
                {
                    IID = global::ABI.Microsoft.UI.Xaml.Markup.IComponentConnectorMethods.IID,
                    Vtable = global::ABI.Microsoft.UI.Xaml.Markup.IComponentConnectorMethods.AbiToProjectionVftablePtr
                }
            };
        }
    }
}
