using MudBlazor;

namespace IxdaLor.ERP.Web.Infrastructure;

/// <summary>
/// Single source of truth for the MudBlazor look of the Blazor client.
/// Palette is taken from Vuexy's default SCSS variables.
/// Colors are written with the MudColor implicit <c>string</c> conversion.
/// </summary>
public static class AppTheme
{
    // ── Vuexy _bootstrap-extended.scss / _variables.scss ─────────
    private const string Primary = "#7367F0";       // $primary
    /// <summary>
    /// Both palettes share these brand colors, so changing one constant changes light and dark mode
    /// together.
    /// </summary>
    private const string PrimaryDarken = "#675DD8"; // $primary-dark
    private const string Secondary = "#808390";     // $secondary
    private const string Success = "#28C76F";       // $success
    private const string Info = "#00BAD1";          // $info
    private const string Warning = "#FF9F43";       // $warning
    private const string Error = "#FF4C51";         // $danger
    

    /// <summary>
    /// Built once at startup as a static value; every layout that applies this theme shares the
    /// same instance.
    /// </summary>
    public static readonly MudTheme Theme = new()
    {
        PaletteLight = new PaletteLight
        {
            Primary = Primary,
            PrimaryDarken = PrimaryDarken,
            Secondary = Secondary,
            Info = Info,
            Success = Success,
            Warning = Warning,
            Error = Error,

            // Vertical navbar (.layout-navbar-fixed .bg-navbar-theme)
            AppbarBackground = Primary,
            AppbarText = "#FFFFFF",

            // $body-bg, _layout.scss
            Background = "#F8F7FA",
            Surface = "#FFFFFF",

            // .layout-menu
            DrawerBackground = "#FFFFFF",

            // _bootstrap-extended.scss: .bg-body
            DrawerText = "#2F2B3D", // rgba($body-color /82%)
            TextPrimary = "#2F2B3D",
            TextSecondary = "#6D6B77",
            ActionDefault = "#6D6B77",

            // $border-color = rgba(47,43,61,.12)
            Divider = "rgba(47,43,61,0.12)",
            TableLines = "rgba(47,43,61,0.12)",
        },

        PaletteDark = new PaletteDark
        {
            Primary = Primary,
            PrimaryDarken = PrimaryDarken,
            Secondary = Secondary,
            Info = Info,
            Success = Success,
            Warning = Warning,
            Error = Error,

            AppbarBackground = "#2F3349", // $navbar-bg
            AppbarText = "#E1DEF5",      // rgba($body-color-dark, .9)

            Background = "#25293C", // $body-bg
            Surface = "#2F3349",    // $paper-bg
            DrawerBackground = "#2F3349",
            DrawerText = "#E1DEF5",  // rgba($body-color-dark /82%)
            TextPrimary = "#E1DEF5",
            TextSecondary = "#A5A3AE",

            Divider = "rgba(225,222,245,0.12)",
            TableLines = "rgba(225,222,245,0.12)",
        },

        Typography = new Typography
        {
            // Vuexy's selected layout font is "Public Sans"; Cairo/Tajawal come
            // first for the Arabic stack; Public Sans remains a Latin fallback.
            Default = new DefaultTypography
            {
                FontFamily = ["Cairo", "Tajawal", "Public Sans", "Segoe UI", "sans-serif"],
                FontSize = "0.9375rem", // 15px --bs-body-font-size
            },
            H6 = new H6Typography { FontFamily = ["Cairo", "sans-serif"], FontWeight = "700" },
            Button = new ButtonTypography
            {
                FontFamily = ["Cairo", "sans-serif"],
                TextTransform = "none",
                FontWeight = "600",
            },
        },

        LayoutProperties = new LayoutProperties
        {
            DefaultBorderRadius = "6px", // $border-radius
            DrawerWidthLeft = "260px",   // $layout-vertical-menu-width
            DrawerWidthRight = "260px",
        },
    };
}
