using System.Linq;
using System.Windows;

namespace IxdaLor.ERP.Wpf.Helpers.TouchInvoiceHelper
{
    /// <summary>
    /// Brings an open touch-invoice window (Invoice1..Invoice3) to the front by its name; nothing
    /// happens when no window of that name is open.
    /// </summary>
    public static class TouchInvoiceHelper
    {
        public static void ShowSecondInvoiceWindowByName(string name)
        {
            var window = System.Windows.Application.Current?.Windows.OfType<Window>().FirstOrDefault(w => w.Name == name);
            if (window is null) return;
            if (window.WindowState == WindowState.Minimized) window.WindowState = WindowState.Normal;
            window.Show();
            window.Activate();
        }
    }
}
