// Stand-in for Windows Installer's database API (msi.dll, under the names DTF gives it) on Debian's libmsi:
// the enumerations of the database calls, with the installer's values.
using System;

namespace Microsoft.Deployment.WindowsInstaller
{
    public enum DatabaseOpenMode
    {
        ReadOnly = 0,
        Transact = 1,
        Direct = 2,
        Create = 3,
        CreateDirect = 4,
    }

    public enum ViewModifyMode
    {
        Seek = -1,
        Refresh = 0,
        Insert = 1,
        Update = 2,
        Assign = 3,
        Replace = 4,
        Merge = 5,
        Delete = 6,
        InsertTemporary = 7,
        Validate = 8,
        ValidateNew = 9,
        ValidateField = 10,
        ValidateDelete = 11,
    }

    /// <summary>Error conditions that are suppressed when a transform is applied.</summary>
    [Flags]
    public enum TransformErrors
    {
        None = 0x0000,
        AddExistingRow = 0x0001,
        DelMissingRow = 0x0002,
        AddExistingTable = 0x0004,
        DelMissingTable = 0x0008,
        UpdateMissingRow = 0x0010,
        ChangeCodePage = 0x0020,
        ViewTransform = 0x0100,
    }

    /// <summary>Properties that are validated before a transform is applied.</summary>
    [Flags]
    public enum TransformValidations
    {
        None = 0x0000,
        Language = 0x0001,
        Product = 0x0002,
        MajorVersion = 0x0008,
        MinorVersion = 0x0010,
        UpdateVersion = 0x0020,
        NewLessBaseVersion = 0x0040,
        NewLessEqualBaseVersion = 0x0080,
        NewEqualBaseVersion = 0x0100,
        NewGreaterEqualBaseVersion = 0x0200,
        NewGreaterBaseVersion = 0x0400,
        UpgradeCode = 0x0800,
    }
}
