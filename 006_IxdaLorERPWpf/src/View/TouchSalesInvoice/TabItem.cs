/*
 * Holds one tab's title, content control and active flag, with an Id generated once per instance.
 */
using System.Windows.Controls;

namespace IxdaLor.ERP.Wpf.View.TouchSalesInvoice
{
    public class TabItem(string title, UserControl content) : ITabItem
    {
        public Guid Id { get; } = Guid.NewGuid();
        public string Title { get; set; } = title;
        public UserControl Content { get; set; } = content;
        public bool IsActive { get; set; } = false;
    }
}
