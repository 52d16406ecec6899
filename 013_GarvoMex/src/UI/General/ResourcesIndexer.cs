/*
 * Dumps a package resource index (Resources.pri) to its XML form, as `makepri dump` does, through
 * the MRM support library of Windows (MrmSupport.dll, MrmDumpPriDataInMemory). Windows only: off
 * Windows the call fails and the General page reads the manifest's literal values.
 */
using System.Runtime.InteropServices;
using System.Text;

namespace SelraTix.Tpw.Mrm;

internal static class ResourcesIndexer
{
    private const int MrmPlatformVersionDefault = 0;
    private const int MrmDumpTypeBasic = 0;

    public static string Dump(byte[] priData)
    {
        Marshal.ThrowExceptionForHR(MrmDumpPriDataInMemory(priData, (uint)priData.Length, null, 0,
            MrmPlatformVersionDefault, MrmDumpTypeBasic, out IntPtr xmlData, out uint xmlSize));
        try
        {
            byte[] xml = new byte[xmlSize];
            Marshal.Copy(xmlData, xml, 0, (int)xmlSize);
            using var reader = new StreamReader(new MemoryStream(xml), Encoding.UTF8, detectEncodingFromByteOrderMarks: true);
            return reader.ReadToEnd().TrimEnd('\0');
        }
        finally
        {
            MrmFreeMemory(xmlData);
        }
    }

    [DllImport("MrmSupport.dll")]
    private static extern int MrmDumpPriDataInMemory(byte[] inputPriData, uint inputPriSize, byte[]? schemaPriData, uint schemaPriSize,
        int platformVersion, int dumpType, out IntPtr outputXmlData, out uint outputXmlSize);

    [DllImport("MrmSupport.dll")]
    private static extern int MrmFreeMemory(IntPtr data);
}
