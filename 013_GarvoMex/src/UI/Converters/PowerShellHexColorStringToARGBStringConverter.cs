/*
 * Turns a hex color string that starts with "0x" into XAML "#" notation for display; the binding
 * is one-way only.
 */
using Microsoft.UI.Xaml.Data;
using System.CodeDom.Compiler;
using System;
using WinRT;
namespace GarvoMex.UI.Converters;

#nullable enable

internal class PowerShellHexColorStringToARGBStringConverter : IValueConverter
{
 
    public object Convert(
        object value,
        global::System.Type targetType,
        object parameter,
        string language
    )
    {
        if(value is not null && !string.IsNullOrEmpty(value.ToString()))
        {
            // Every "0x" is replaced regardless of case, so "0xFF112233" becomes "#FF112233".
            return value.ToString().Replace("0x", "#", StringComparison.OrdinalIgnoreCase);
        }
        // Null or empty input returns this fixed fallback color string.
        return "#00FF0000";
    }

    public object ConvertBack(
        object value,
        global::System.Type targetType,
        object parameter,
        string language
    )
    {
        throw new NotSupportedException();
    }
}
