/*
 * Currency screen that binds a form view model, loads it when the control is loaded, and lists its
 * name, exchange-rate and code boxes through GetControles. Two handlers make a click on the
 * exchange-rate box select all of its text instead of placing the caret.
 */
using System.Collections.Generic;
using System.CodeDom;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using IxdaLor.ERP.Wpf.ViewModel.Currencies;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using System;

namespace IxdaLor.ERP.Wpf.View.Currencies
{
    public partial class CurrenciesIndex : UserControl, IWindow
    {
        private FormViewModel _viewModel;
        public CurrenciesIndex()
        {
            InitializeComponent();
            _viewModel = new FormViewModel(this);
            DataContext = _viewModel;
            Loaded += async (s, e) => await _viewModel.LoadAsync();
        }

        #region Interface implementation
        public List<object> GetControles() => new()
        {
            TxtName,
            TxtExchangeRate,
            TxtCode,
        };
        #endregion Interface implementation

        #region  View Logic
        private void ExchangeRate_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (sender is TextBox tb)
                tb.SelectAll();
        }

        private void ExchangeRate_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The first click on an unfocused box is swallowed and replaced by Focus, which raises
            // GotKeyboardFocus and its SelectAll. Once the box has focus, clicks reach it
            // normally, so the caret can be placed.
            if (sender is TextBox tb && !tb.IsKeyboardFocusWithin)
            {
                e.Handled = true;
                tb.Focus();
            }
        }
        #endregion View Logic
    }
}
