namespace IxdaLor.ERP.Core.Domains.Settings;

/// <summary>
/// Scope tag attached to a setting definition (per key), describing which
/// segregation scopes the key is meaningful for.
/// </summary>
public enum SettingScope : byte
{
    /// <summary>License-wide. Natural fallback tier for every key.</summary>
    Global = 0,

    /// <summary>Per branch / department / office.</summary>
    Department = 1,

    /// <summary>Per operator (Users).</summary>
    User = 2,

    /// <summary>Per machine / POS.</summary>
    Device = 3,

    /// <summary>Per cash desk (Treasuries).</summary>
    Treasury = 4,
}
