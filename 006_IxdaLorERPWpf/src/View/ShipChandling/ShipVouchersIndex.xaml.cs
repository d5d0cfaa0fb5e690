/*
 * Ship voucher list view that creates its view model, binds it as DataContext, and awaits
 * LoadAsync inside an async Loaded handler each time Loaded fires.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using IxdaLor.ERP.Wpf.ViewModel.ShipChandling;

namespace IxdaLor.ERP.Wpf.View.ShipChandling
{
    public partial class ShipVouchersIndex : UserControl
    {
        private readonly ShipVouchersIndexViewModel _viewModel;

        public ShipVouchersIndex()
        {
            InitializeComponent();
            _viewModel = new ShipVouchersIndexViewModel();
            DataContext = _viewModel;

            Loaded += async (s, e) => await _viewModel.LoadAsync();
        }
    }
}
