/*
 * Department tree screen. The view model gets this control and loads when the control is shown,
 * and each selection change in the tree is pushed into the view model's SelectedNode.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.ViewModel.Departments;

namespace IxdaLor.ERP.Wpf.View.Departments
{
    /// <summary>
    /// Interaction logic for DepartmentIndex.xaml
    /// </summary>
    public partial class DepartmentIndex : UserControl, IWindow
    {
        private IndexViewModel _viewModel;
        public DepartmentIndex()
        {
            InitializeComponent();
            _viewModel = new IndexViewModel(this);
            DataContext = _viewModel;

            Loaded += async (s, e) => _viewModel.LoadAsync();
        }

        public List<object> GetControles()
        {
            return
            [
                TxtName,
            ];
        }

        private void OnTreeSelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (DataContext is IndexViewModel vm)
            {
                // A selected item that is not a DepartmentNode, or a cleared selection, sets
                // SelectedNode to null.
                vm.SelectedNode = e.NewValue as DepartmentNode;
            }
        }
    }
}
