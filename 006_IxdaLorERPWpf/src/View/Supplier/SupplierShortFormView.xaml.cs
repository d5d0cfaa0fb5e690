/*
 * Small window for quickly creating a supplier. ShortFormViewModel does the creation. The window
 * closes when the view model raises CloseFrom or OnSuccessCreate. A successful create is passed on
 * to subscribers as a KeyValuePair, and the Enter key triggers the create command.
 */
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.ViewModel.Supplier;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;

namespace IxdaLor.ERP.Wpf.View.Supplier
{
    public partial class SupplierShortFormView : Window, IWindow
    {
        private readonly ERPServices _services;
        private readonly ShortFormViewModel _viewModel;
        /// <summary>
        /// Starts with an empty delegate, so invoking it never fails for lack of subscribers.
        /// </summary>
        public event EventHandler<KeyValuePair> OnSuccessCreate = delegate { };
        public SupplierShortFormView()
        {
            InitializeComponent();
            _services = new ERPServices();
            _viewModel = new ShortFormViewModel(this);
            this.DataContext = _viewModel;
            _viewModel.CloseFrom += CloseFrameHander;
            _viewModel.OnSuccessCreate += _viewModel_OnSuccessCreate;
            Loaded += BoxForm_Loaded;
        }
        private void BoxForm_Loaded(object sender, RoutedEventArgs e)
        {
            this.AutoCompleterSupplier.Focus();
        }
        /// <summary>
        /// Subscribers are notified before the window closes, so they receive the created pair
        /// while the window still exists.
        /// </summary>
        void _viewModel_OnSuccessCreate(object? sender, KeyValuePair e)
        {
            OnSuccessCreate(this, e);
            this.Close();
        }
        private void CloseFrameHander(object? sender, EventArgs e)
        {
            this.Close();
        }
        /// <summary>
        /// Enter anywhere in the window starts creation without awaiting it. The key still goes on
        /// to base processing, so the focused control sees it too.
        /// </summary>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                _viewModel.CreateCommand.ExecuteAsync();
            }
            base.OnPreviewKeyDown(e);
        }
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Opens the on-screen keyboard, then puts focus back on the supplier input so typing
            // goes there.
            _services.DisplayWindowsKeyboard();
            this.AutoCompleterSupplier.Focus();
        }
        /// <summary>
        /// Exposes only the supplier autocomplete control to IWindow callers.
        /// </summary>
        public List<object> GetControles()
        {
            return [AutoCompleterSupplier];
        }
    }
}
