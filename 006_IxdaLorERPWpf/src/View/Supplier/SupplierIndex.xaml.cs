/*
 * Supplier list screen. IndexViewModel handles loading, searching and the current selection. Add
 * and Edit open SupplierForm in a modal window, and the list is searched again when that window
 * closes. View opens a read-only SupplierDetail for the selected row.
 */
using Microsoft.Extensions.DependencyInjection;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Wpf.Helpers;
using IxdaLor.ERP.Wpf.Helpers.ImportJalnolix;
using IxdaLor.ERP.Wpf.Localization;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.ViewModel.Supplier;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace IxdaLor.ERP.Wpf.View.Supplier
{
    public partial class SupplierIndex : UserControl, IWindow
    {
        private readonly IndexViewModel _viewModel;
        private readonly ERPServices _services;

        public SupplierIndex()
        {
            InitializeComponent();
            _services = new ERPServices();
            // ServiceProviderHelper.ServiceProvider must already be built, and Connect registered,
            // before this control is created, or GetRequiredService throws.
            var connect = ServiceProviderHelper.ServiceProvider.GetRequiredService<Connect>();
            _viewModel = new IndexViewModel(this, connect);
            DataContext = _viewModel;
            this.Loaded += async (s, e) => await _viewModel.LoadAsync();
        }

        public List<object> GetControles()
        {
            // No controls are exposed to IWindow callers.
            return [];
        }

        private void BtnAdd_Click(object sender, RoutedEventArgs e)
        {
            OpenForm(new SupplierForm(), TranslationSource.Instance["AddSupplierTabTitle"]);
        }
        private void BtnEdit_Click(object sender, RoutedEventArgs e)
        {
            // Edit needs a selected row; without one a message is shown and no form opens.
            if (_viewModel.SelectedSupplier is null)
            {
                _services.DisplayMessage(Messages.SelectSuplier);
                return;
            }
            OpenForm(new SupplierForm(_viewModel.SelectedSupplier.Id), TranslationSource.Instance["EditSupplierTabTitle"]);
        }
        /// <summary>
        /// Wraps the form in a centered modal window of 1050×480 with the shared background brush.
        /// </summary>
        private void OpenForm(SupplierForm form, string title)
        {
            var window = new Window
            {
                Title = title,
                Content = form,
                Width = 1050,
                Height = 480,
                Background = _services.GetImageBrush(),
                WindowStartupLocation = WindowStartupLocation.CenterScreen
            };

            // Blocks until the form window is closed, whether or not anything was saved.
            window.ShowDialog();
            // The search is started but not awaited, so the click handler returns while the grid
            // refreshes.
            _viewModel.SearchCommand.ExecuteAsync();
        }

        private void btnView_Click(object sender, RoutedEventArgs e)
        {
            // Relies on the clicked row already being SelectedSupplier; without one a message is
            // shown and no detail opens.
            if (_viewModel.SelectedSupplier is null)
            {
                _services.DisplayMessage(Messages.SelectSuplier);
                return;
            }
            // The detail window copies the row's values at construction, so it does not change if
            // the selection changes later.
            var view = new SupplierDetail(_viewModel.SelectedSupplier)
            {
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
                Background = _services.GetImageBrush()
            };
            view.ShowDialog();
        }
    }
}
