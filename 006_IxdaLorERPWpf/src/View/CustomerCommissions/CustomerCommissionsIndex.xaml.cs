/*
 * Customer commissions screen that creates its own IndexViewModel, binds it as the data context
 * and awaits its LoadAsync each time the control's Loaded event fires.
 */
using System.CodeDom;
using System.Windows;
using System.Windows.Controls;
using IxdaLor.ERP.Wpf.ViewModel.CustomerCommissions;
using System;

namespace IxdaLor.ERP.Wpf.View.CustomerCommissions
{
    public partial class CustomerCommissionsIndex : UserControl
    {
        private readonly IndexViewModel _viewModel;

        public CustomerCommissionsIndex()
        {
            InitializeComponent();
            _viewModel = new IndexViewModel();
            DataContext = _viewModel;

            Loaded += async (s, e) => await _viewModel.LoadAsync();
        }
    }
}
