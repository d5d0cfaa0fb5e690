/*
 * An inventory details screen that creates and owns its view model, loads it once the control is
 * shown, and turns user actions into view model calls or new windows. Typing or pressing Enter in
 * the item box selects the matching item row. Enter anywhere in the control starts a search. The
 * report, recovery and expiry-date windows all get this same view model, so they act on the rows
 * selected here.
 */
using MahApps.Metro.Controls;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Wpf.Helpers.OpenViews;
using IxdaLor.ERP.Wpf.Localization;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.View.Inventory.Report;
using IxdaLor.ERP.Wpf.ViewModel.Inventory;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace IxdaLor.ERP.Wpf.View.Inventory
{
    /// <summary>
    /// Interaction logic for InventoryDetailsIndex.xaml
    /// </summary>
    public partial class InventoryDetailsIndex : System.Windows.Controls.UserControl, IWindow
    {
        #region Properties
        private readonly IndexViewModel _viewModel;
        private readonly ERPServices _service;
        #endregion Properties

        #region Constructor
        public InventoryDetailsIndex()
        {
            InitializeComponent();
            // Passing the control lets the view model reach back to this view.
            _viewModel = new IndexViewModel(this);
            _service = new ERPServices();
            DataContext = _viewModel;
            // Data loads after the control is in the visual tree, not in the constructor.
            Loaded += async (s, e) => await _viewModel.LoadAsync();

            FocusCmb();
        }


        private void FocusCmb()
        {
            CmbProduct.Focus();
            CmbProduct.SelectAll();
        }
        #endregion Constructor

        #region Methods

        public List<object> GetControles()
        {
            return new List<object>();

        }

        /// <summary>
        /// On Enter, picks the first row whose item value or any barcode matches the search text
        /// with case ignored. For example, "abc12" matches the value "ABC12". Handled stops the key
        /// bubbling further up, but the tunnelling OnPreviewKeyDown of this control has already run
        /// by then.
        /// </summary>
        private void TextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter && _viewModel.ItemSeacrchValue != null)
            {
                e.Handled = true;
                _viewModel.ItemSelectedRow = _viewModel.ItemRows.Where(i => i.Item.Value.ToLower() == _viewModel.ItemSeacrchValue.ToLower() || i.Barcodes.Any(nn => i.Barcodes.Any(s => s.ToLower() == _viewModel.ItemSeacrchValue.ToLower()))).FirstOrDefault();
            }
        }

        /// <summary>
        /// Unlike the Enter path, this match is exact and case-sensitive. When nothing matches,
        /// FirstOrDefault yields null and the selection is cleared.
        /// </summary>
        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            _viewModel.ItemSelectedRow = _viewModel.ItemRows.Where(i => i.Item.Value == _viewModel.ItemSeacrchValue || i.Barcodes.Any(nn => i.Barcodes.Any(s => s == _viewModel.ItemSeacrchValue))).FirstOrDefault();
        }

        /// <summary>
        /// Opens the report only when the grid has at least one row. Otherwise it shows the no-data
        /// message.
        /// </summary>
        private void Button_Click_2(object sender, RoutedEventArgs e)
        {
            if (_viewModel.InventoryDetailsGridRows.Count() > 0)
            {
                var reportForm = new InventoryDetailsReport(this._viewModel);
                reportForm.Show();
            }
            else
            {
                _service.DisplayMessage(Messages.NoDataForPrint);
            }
        }

        /// <summary>
        /// Hands the selected items to the sales invoice helper; with zero selected, it shows a
        /// translated prompt and stops.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            var selectedItems = this._viewModel.GetSelectedItems();
            if (selectedItems.Count == 0)
            {
                _service.DisplayMessage(TranslationSource.Instance["SelectAtLeastOneItemMessage"]);
                return;
            }

            OpenViewHelper.OpenAppropriateSalesInvoiceView(selectedItems);

        }
        /// <summary>
        /// Recovery needs a selected invoice row. The form opens modally, so this screen waits
        /// until it is closed.
        /// </summary>
        private void Button_Click_Recovry(object sender, RoutedEventArgs e)
        {
            if (_viewModel.InvoiceSelectedRow == null)
            {
                _service.DisplayMessage(Messages.SelectItem);
                return;
            }
            var retrieveForm = new RecoveredPurchaseInventoryForm(this._viewModel);
            retrieveForm.ShowDialog();
        }
        /// <summary>
        /// With no invoice row selected, the click does nothing and shows no message.
        /// </summary>
        private void Button_Click_EditExpiryDate(object sender, RoutedEventArgs e)
        {
            if (_viewModel.InvoiceSelectedRow != null)
            {
                var editExpiryDatefrom = new ChangeExpiryDateForm(_viewModel);
                editExpiryDatefrom.ShowDialog();
            }
        }

        /// <summary>
        /// Preview events tunnel down from this control, so Enter in any child, including the item
        /// box, starts a search before the child's own handlers run.
        /// </summary>
        protected override async void OnPreviewKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                await _viewModel.SearchAsync();
            }
            base.OnPreviewKeyDown(e);
        }
        #endregion Methods
    }

}
