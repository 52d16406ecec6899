/*
 * Native entry points that let WinRT callers use a managed enumerator of FrameworkElement through
 * its interface vtable. Each method receives the native this pointer, zeroes its outputs, forwards
 * to the matching IEnumeratorMethods call, and converts the result to its native form. It returns
 * 0 on success; a thrown exception is recorded as error info and its HRESULT is returned. Reading
 * Initialized forces the static field, whose initializer calls Init once per type initialization.
 */
namespace WinRT.GarvoMexGenericHelpers;

using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

#pragma warning disable
internal static partial class IEnumerator_Microsoft_UI_Xaml_FrameworkElement
{
    /// <summary>
    /// UnmanagedCallersOnly with stdcall lets native code call this through a function pointer;
    /// exceptions must not escape such a method, so every body catches them and turns them into an
    /// HRESULT.
    /// </summary>
    [UnmanagedCallersOnly(CallConvs = new[] { typeof(CallConvStdcall) })]
    private static unsafe int Do_Abi_MoveNext_2(nint thisPtr, byte* __return_value__)
    {
        // Outputs are zeroed before the call, so a failing call leaves the caller's outputs at
        // false, zero or null.
        bool result = false;
        *__return_value__ = default;

        try
        {
            // Returns whether the enumerator moved to another element, written as the byte 1 or 0.
            result = global::ABI.System.Collections.Generic.IEnumeratorMethods<Microsoft.UI.Xaml.FrameworkElement>.Abi_MoveNext_2(thisPtr);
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
    private static unsafe int Do_Abi_GetMany_3(nint thisPtr, int __itemsSize, nint items, uint* __return_value__)
    {
        uint result = default;
        *__return_value__ = default;
        // Wraps the caller's buffer size and pointer as a managed array that the forwarded call
        // fills.
        global::Microsoft.UI.Xaml.FrameworkElement[] __items = global::ABI.Microsoft.UI.Xaml.FrameworkElement.FromAbiArray((__itemsSize, items));

        try
        {
            // The result is the number of elements filled; they are then copied back into the
            // native buffer.
            result = global::ABI.System.Collections.Generic.IEnumeratorMethods<Microsoft.UI.Xaml.FrameworkElement>.Abi_GetMany_3(thisPtr, ref __items);
            global::WinRT.Marshaler<global::Microsoft.UI.Xaml.FrameworkElement>.CopyManagedArray(__items, items);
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
    private static unsafe int Do_Abi_get_Current_0(nint thisPtr, nint* __return_value__)
    {
        global::Microsoft.UI.Xaml.FrameworkElement result = default;
        *__return_value__ = default;

        try
        {
            // FromManaged turns the current element into a native pointer for the caller.
            result = global::ABI.System.Collections.Generic.IEnumeratorMethods<Microsoft.UI.Xaml.FrameworkElement>.Abi_get_Current_0(thisPtr);
            *__return_value__ = (global::ABI.Microsoft.UI.Xaml.FrameworkElement.FromManaged(result));
        }
        catch (Exception __exception__)
        {
            global::WinRT.ExceptionHelpers.SetErrorInfo(__exception__);
            return global::WinRT.ExceptionHelpers.GetHRForException(__exception__);
        }
        return 0;
    }

    [UnmanagedCallersOnly(CallConvs = new[] { typeof(CallConvStdcall) })]
    private static unsafe int Do_Abi_get_HasCurrent_1(nint thisPtr, byte* __return_value__)
    {
        bool result = false;
        *__return_value__ = default;

        try
        {
            // Returns whether a current element exists, as the byte 1 or 0.
            result = global::ABI.System.Collections.Generic.IEnumeratorMethods<Microsoft.UI.Xaml.FrameworkElement>.Abi_get_HasCurrent_1(thisPtr);
            *__return_value__ = (byte)(result ? 1 : 0);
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
