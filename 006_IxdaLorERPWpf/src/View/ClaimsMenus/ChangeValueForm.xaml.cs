/*
 * Dialog that edits the value of the claim currently selected in a shared claims view model. On
 * load it copies that claim's value into the text box and selects it so it can be typed over, and
 * it closes itself whenever the view model raises CloseFrom.
 */
using System;
using System.CodeDom;
using System.Collections.Generic;
using System.Windows;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.ViewModel.ClaimsMenus;

namespace IxdaLor.ERP.Wpf.View.ClaimsMenus
{
    public partial class ChangeValueForm : Window, IWindow
    {
        private readonly IndexViewModel _viewModel;
        private readonly ERPServices _services;

        public ChangeValueForm(IndexViewModel viewModel)
        {
            InitializeComponent();

            _services = new();
            _viewModel = viewModel;
            DataContext = _viewModel;
            _viewModel.CloseFrom += FramePopulatedHander;
            Loaded += PriceInvoiceForm_Loaded;
        }

        private void PriceInvoiceForm_Loaded(object sender, RoutedEventArgs e)
        {
            // ClaimInClaimsSelect must be set here; ClaimsForm and ClaimsMenuIndex open this
            // dialog only after checking that it is not null.
            TxtValue.Text = _viewModel.ClaimInClaimsSelect.Value.ToString();
            TxtValue.Focus();
            TxtValue.SelectAll();
        }

        public List<object> GetControles() => new()
        {
            TxtValue,
        };

        private void FramePopulatedHander(object sender, EventArgs e)
        {
            Close();
        }
    }
}
