/*
 * Code-behind for a WPF window that only loads its XAML-defined layout.
 */
using System.Windows;

namespace IxdaLor.ERP.Wpf.View.Tab
{

    public partial class CategoryWindow : Window
    {
        public CategoryWindow()
        {
            InitializeComponent();
        }
    }
}
