/*
 * Native entry points that let WinRT callers use a managed read-only list of UIElement through its
 * interface vtable. GetAt, IndexOf, GetMany and Size each zero their outputs and forward to the
 * matching IReadOnlyListMethods call. Managed results are converted to native pointers, counts or
 * bytes, and native arguments are converted to managed objects. Success returns 0; an exception is
 * recorded as error info and its HRESULT returned, because these UnmanagedCallersOnly methods must
 * not let exceptions escape. Reading Initialized forces the static field whose initializer calls
 * Init once.
 */
namespace WinRT.GarvoMexGenericHelpers;

using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

#pragma warning disable
internal static partial class IReadOnlyList_Microsoft_UI_Xaml_UIElement
{
    /// <summary>
    /// The element at index is returned as a native pointer produced by FromManaged; on failure the
    /// caller sees a null pointer.
    /// </summary>
    [UnmanagedCallersOnly(CallConvs = new[] { typeof(CallConvStdcall) })]
    private static unsafe int Do_Abi_GetAt_0(nint thisPtr, uint index, nint* __return_value__)
    {
        global::Microsoft.UI.Xaml.UIElement result = default;
        *__return_value__ = default;

        try
        {
            result = global::ABI.System.Collections.Generic.IReadOnlyListMethods<Microsoft.UI.Xaml.UIElement>.Abi_GetAt_0(thisPtr, index);
            *__return_value__ = (global::ABI.Microsoft.UI.Xaml.UIElement.FromManaged(result));
        }
        catch (Exception __exception__)
        {
            global::WinRT.ExceptionHelpers.SetErrorInfo(__exception__);
            return global::WinRT.ExceptionHelpers.GetHRForException(__exception__);
        }
        return 0;
    }

    [UnmanagedCallersOnly(CallConvs = new[] { typeof(CallConvStdcall) })]
    private static unsafe int Do_Abi_IndexOf_2(nint thisPtr, nint value, uint* index, byte* __return_value__)
    {
        // Both outputs are zeroed before the call, and the managed out value goes through a local
        // before being written through the pointer.
        bool result = false;
        *index = default;
        *__return_value__ = default;
        uint __index = default;

        try
        {
            // FromAbi converts the native element pointer to a managed UIElement before the
            // search. The found flag is written as 1 or 0, together with the index.
            result = global::ABI.System.Collections.Generic.IReadOnlyListMethods<Microsoft.UI.Xaml.UIElement>.Abi_IndexOf_2(thisPtr, global::ABI.Microsoft.UI.Xaml.UIElement.FromAbi(value), out __index);
            *index = __index;
            *__return_value__ = (byte)(result ? 1 : 0);
        }
        catch (Exception __exception__)
        {
            global::WinRT.ExceptionHelpers.SetErrorInfo(__exception__);
            return global::WinRT.ExceptionHelpers.GetHRForException(__exception__);
        }
        return 0;
    }

    [UnmanagedCallersOnly(CallConvs = new[] { typeof(CallConvStdcall) })]
    private static unsafe int Do_Abi_GetMany_3(nint thisPtr, uint startIndex, int __itemsSize, nint items, uint* __return_value__)
    {
        uint result = default;
        *__return_value__ = default;
        // Wraps the caller's buffer as a managed array that the forwarded call fills, starting at
        // startIndex in the list.
        global::Microsoft.UI.Xaml.UIElement[] __items = global::ABI.Microsoft.UI.Xaml.UIElement.FromAbiArray((__itemsSize, items));

        try
        {
            // The result is the number of elements filled, and those elements are copied back into
            // the native buffer.
            result = global::ABI.System.Collections.Generic.IReadOnlyListMethods<Microsoft.UI.Xaml.UIElement>.Abi_GetMany_3(thisPtr, startIndex, ref __items);
            global::WinRT.Marshaler<global::Microsoft.UI.Xaml.UIElement>.CopyManagedArray(__items, items);
            *__return_value__ = result;
        }
        catch (Exception __exception__)
        {
            global::WinRT.ExceptionHelpers.SetErrorInfo(__exception__);
            return global::WinRT.ExceptionHelpers.GetHRForException(__exception__);
        }
        return 0;
    }
    [UnmanagedCallersOnly(CallConvs = new[] { typeof(CallConvStdcall) })]
    private static unsafe int Do_Abi_get_Size_1(nint thisPtr, uint* __return_value__)
    {
        uint result = default;
        *__return_value__ = default;

        try
        {
            // The element count of the list is passed straight through as an unsigned integer.
            result = global::ABI.System.Collections.Generic.IReadOnlyListMethods<Microsoft.UI.Xaml.UIElement>.Abi_get_Size_1(thisPtr);
            *__return_value__ = result;
        }
        catch (Exception __exception__)
        {
            global::WinRT.ExceptionHelpers.SetErrorInfo(__exception__);
            return global::WinRT.ExceptionHelpers.GetHRForException(__exception__);
        }
        return 0;
    }

    /// <summary>
    /// Reading this forces the static initializer that runs Init.
    /// </summary>
    internal static bool Initialized => _initialized;

    private static readonly bool _initialized = Init();
}
#pragma warning restore
