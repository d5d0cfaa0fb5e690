/*
 * App-wide static strings that are empty until some code sets them, and are shared by every
 * reader.
 */
namespace IxdaLor.ERP.Wpf.ViewModel;

public static class Common
{
    public static string OpenedPanelName { get; set; } = string.Empty;
    public static string ClickedView { get; set; } = string.Empty;
}
