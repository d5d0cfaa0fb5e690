using System.Windows.Controls;

namespace IxdaLor.ERP.Wpf.View.TouchSalesInvoice
{
    /// <summary>An invoice tab of the touch sales screens.</summary>
    public interface ITabItem
    {
        Guid Id { get; }
        string Title { get; set; }
        UserControl Content { get; set; }
        bool IsActive { get; set; }
    }
}
