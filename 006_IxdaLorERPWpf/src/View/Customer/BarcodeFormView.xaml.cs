/*
 * Barcode window for an item, built around the item IndexViewModel. One constructor shares an
 * existing view model and on load fetches the current barcodes for its ItemId. The other two
 * create their own view model, store an item id taken from a Guid or from a KeyValuePair key, and
 * on load pass it to OnGridRowChange. With every constructor, Enter starts CreateNewBarcodeCommand
 * when it can execute, and the window closes when the view model raises CloseFrom.
 */
using System;
using System.CodeDom;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;

using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.ViewModel.ItemComponent.Item;

namespace IxdaLor.ERP.Wpf.View.Customer
{
    public partial class BarcodeFormView : Window, IWindow
    {
        private readonly ERPServices _services;
        private readonly IxdaLor.ERP.Wpf.ViewModel.ItemComponent.Item.IndexViewModel _viewModel;
        private IxdaLor.ERP.Core.Shared.KeyValuePair item;

        /// <summary>
        /// Not assigned by the shared-view-model constructor, whose load path uses the view model's
        /// ItemId instead.
        /// </summary>
        public Guid _id { get; }
        public BarcodeFormView(IxdaLor.ERP.Wpf.ViewModel.ItemComponent.Item.IndexViewModel indexViewModel)
        {
            InitializeComponent();

            _services = new ERPServices();

            _viewModel = indexViewModel;
            this.DataContext = _viewModel;
            _viewModel.CloseFrom += CloseFrameHander;
            this.Loaded += SharedViewModel_Loaded;

            TxtNewBarcode.Focus();
        }

        private async void SharedViewModel_Loaded(object sender, RoutedEventArgs e)
        {
            await _viewModel.LoadCurrentBarcodesAsync(_viewModel.ItemId);
        }

        public BarcodeFormView(Guid id)
        {
            InitializeComponent();
            _id = id;

            _services = new();
            _viewModel = new(this);
            this.DataContext = _viewModel;
            _viewModel.CloseFrom += CloseFrameHander;
            this.Loaded += BoxForm_Loaded;
            TxtNewBarcode.Focus();
        }


        public BarcodeFormView(IxdaLor.ERP.Core.Shared.KeyValuePair item)
        {
            InitializeComponent();
            _id = item.Key;

            _services = new();
            _viewModel = new(this);
            this.DataContext = _viewModel;
            _viewModel.CloseFrom += CloseFrameHander;
            this.Loaded += BoxForm_Loaded;
            TxtNewBarcode.Focus();
        }

        #region Interface implimentation
        private async void BoxForm_Loaded(object sender, RoutedEventArgs e)
        {
           await _viewModel.OnGridRowChange(_id);
        }

        public List<object> GetControles() => new()
        {
            TxtNewBarcode,
        };
        #endregion Interface implimentation

        #region View Logic
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Shows the on-screen keyboard, then returns focus to the barcode box so the typed
            // input lands there.
            _services.DisplayWindowsKeyboard();
            TxtNewBarcode.Focus();
        }

        private void CloseFrameHander(object sender, EventArgs e)
        {
            Close();
        }
      
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            // The command is started without being awaited, and the key event still passes on to
            // the base handler afterwards.
            if (e.Key == Key.Enter && _viewModel.CreateNewBarcodeCommand.CanExecute(null))
            {
                _viewModel.CreateNewBarcodeCommand.ExecuteAsync();
            }
            base.OnPreviewKeyDown(e);
        }


        #endregion View Logic

    }
}
