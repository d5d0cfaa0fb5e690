using System.Windows.Controls;

namespace IxdaLor.ERP.Wpf.Controls
{
    /// <summary>A button of the dashboard's collapsed side menu.</summary>
    public class NavigationButton : Button
    {
    }
}
