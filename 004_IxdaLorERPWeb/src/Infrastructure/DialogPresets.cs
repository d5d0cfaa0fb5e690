using MudBlazor;

namespace IxdaLor.ERP.Web.Infrastructure;

/// <summary>
/// Shared <see cref="DialogOptions"/> for the app's 3 dialog sizes.
/// CloseButton + close-on-escape on every dialog.
/// </summary>
public static class DialogPresets
{
    /// <summary>
    /// All three presets share these flags and differ only in MaxWidth. FullWidth makes each dialog
    /// stretch up to its MaxWidth.
    /// </summary>
    private static DialogOptions Build(MaxWidth width) => new()
    {
        MaxWidth = width,
        FullWidth = true,
        CloseButton = true,
        CloseOnEscapeKey = true,
    };

    /// <summary>Extra small — Confirm</summary>
    public static DialogOptions Tiny { get; } = Build(MaxWidth.ExtraSmall);

    /// <summary>Small — Create/Edit forms, FDP result, Add-rows picker</summary>
    public static DialogOptions Small { get; } = Build(MaxWidth.Small);

    /// <summary>Medium — Search result, Reports</summary>
    public static DialogOptions Medium { get; } = Build(MaxWidth.Medium);
}
