/*
 * Code-behind for the item measure units view; it only loads its XAML content.
 */
using System.Windows.Controls;

namespace IxdaLor.ERP.Wpf.View.Item
{
    public partial class ItemMeasureUnitsView : UserControl
    {
        public ItemMeasureUnitsView()
        {
            InitializeComponent();
        }
    }
}
