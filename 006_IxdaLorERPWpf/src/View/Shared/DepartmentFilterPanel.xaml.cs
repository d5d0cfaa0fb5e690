/*
 * Code-behind for a department filter panel; it only loads its XAML and sets no DataContext.
 */
using System.Windows.Controls;
using IxdaLor.ERP.Wpf.Localization;

namespace IxdaLor.ERP.Wpf.View.Shared
{
    public partial class DepartmentFilterPanel : UserControl
    {
        public DepartmentFilterPanel()
        {
            InitializeComponent();
        }
    }
}
