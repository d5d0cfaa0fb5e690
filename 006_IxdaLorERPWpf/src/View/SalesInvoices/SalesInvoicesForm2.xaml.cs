/*
 * Runs the sales invoice window, either for a new invoice (optionally seeded with detail rows) or
 * for an existing invoice opened by id. Each constructor builds a FormViewModel, makes it the
 * DataContext, routes autocomplete text into its search properties and subscribes to its events.
 * The Loaded handler then awaits either LoadAsync or GetSalesInvoiceAsync. Afterwards, function
 * keys F1–F5, buttons, grid clicks and the item search box act on the view model's selected rows.
 * Nearly every action ends by returning focus to TxtItemName, so the next item can be typed at
 * once.
 */
using DotNetKit.Windows.Controls;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Wpf.Controls;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.View.Customer;
using IxdaLor.ERP.Wpf.View.ItemsSameBarcod;
using IxdaLor.ERP.Wpf.View.SalesInvoices.Report;
using IxdaLor.ERP.Wpf.ViewModel.Customer;
using IxdaLor.ERP.Wpf.ViewModel.SalesInvoices;
using IxdaLor.ERP.Wpf.ViewModel.SalesInvoices.SalesInvoiceDetail;
using FormViewModel = IxdaLor.ERP.Wpf.ViewModel.SalesInvoices.FormViewModel;
using IndexViewModel = IxdaLor.ERP.Wpf.ViewModel.SalesInvoices.IndexViewModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using KeyEventArgs = System.Windows.Input.KeyEventArgs;

namespace IxdaLor.ERP.Wpf.View.SalesInvoices
{
    /// <summary>
    /// Interaction logic for SalesInvoicesForm2.xaml
    /// </summary>
    public partial class SalesInvoicesForm2 : Window, IxdaLor.ERP.Wpf.IxdaLorApp.IWindow
    {
        /// <summary>
        /// Every handler in the window reads or drives this view model, and the window passes
        /// itself into its constructor.
        /// </summary>
        private readonly FormViewModel _viewModel;
        /// <summary>
        /// Used here only to show the not-found message during barcode lookup.
        /// </summary>
        private readonly ERPServices _services;
        /// <summary>
        /// Constructor for a new invoice. When items is non-null, its rows fill the detail grid
        /// after all events are wired.
        /// </summary>
        public SalesInvoicesForm2(List<InputDetailGridRow> items=null)
        {
            InitializeComponent();
            _services = new ERPServices();
            _viewModel = new FormViewModel(this);
            DataContext = _viewModel;
            // Each text change in the account combo is pushed into SearchTargetAccount, so the
            // filtering happens in the view model.
            AutoCompleter.Setting = new Controls.AutoCompleteComboBoxSetting((string s) =>
            {
                _viewModel.SearchTargetAccount = s;
            });
            MarketerAutoCompleter.Setting = new Controls.AutoCompleteComboBoxSetting((string s) =>
            {
                _viewModel.SearchMarketerAccount = s;
            });
            // Loading is deferred to Loaded, so the constructor returns without awaiting the view
            // model's async work.
            Loaded += SalesInvoicesForm2_Loaded;
            _viewModel.RemoveSalesDetailRowComplete += ViewModel_RemoveSalesDetailRowComplete;
            _viewModel.CreateInvoiceComplete += ViewModel_CreateInvoiceComplete;
            _viewModel.OnItemAdded += _viewModel_OnItemAdded;
            _viewModel.OnSearchSelectedItemChange += _viewModel_OnSearchSelectedItemChange;
            _viewModel.OpenItemsSameBarcodeView += ViewModel_OpenItemsSameBarcodeView;
            // Seeding runs here in the constructor, so it happens before LoadAsync, which starts
            // later from Loaded.
            if (items != null)
            {
                InitialSalesItems(items);
            }
        }
        /// <summary>
        /// Constructor for a stored invoice. IsEditProcess is set before binding, and
        /// indexViewModel is handed to the view model. Unlike the other constructor, it also
        /// listens for edit success and CloseFrom, and its Loaded handler fetches the invoice.
        /// </summary>
        public SalesInvoicesForm2(Guid salesInvoiceId, bool isEditProcess = false,IndexViewModel indexViewModel=null)
        {
            InitializeComponent();
            _services = new ERPServices();
            _viewModel = new FormViewModel(salesInvoiceId,this, indexViewModel);
            _viewModel.IsEditProcess = isEditProcess;
            DataContext = _viewModel;
            AutoCompleter.Setting = new Controls.AutoCompleteComboBoxSetting((string s) =>
            {
                _viewModel.SearchTargetAccount = s;
            });
            MarketerAutoCompleter.Setting = new Controls.AutoCompleteComboBoxSetting((string s) =>
            {
                _viewModel.SearchMarketerAccount = s;
            });
            Loaded += SalesInvoicesForm2_OpenSalesInvoiceLoaded;
            _viewModel.RemoveSalesDetailRowComplete += ViewModel_RemoveSalesDetailRowComplete;
            _viewModel.CreateInvoiceComplete += ViewModel_CreateInvoiceComplete;
            _viewModel.OnItemAdded += _viewModel_OnItemAdded;
            _viewModel.OnSearchSelectedItemChange += _viewModel_OnSearchSelectedItemChange;
            _viewModel.OpenItemsSameBarcodeView += ViewModel_OpenItemsSameBarcodeView1;
            _viewModel.OnEditeInvoiceSucceded += _viewModel_OnEditeInvoiceSucceded;
            // When the view model raises CloseFrom, the window closes itself.
            _viewModel.CloseFrom += FramePopulatedHander;
        }

        private void _viewModel_OnEditeInvoiceSucceded(object sender, EventArgs e)
        {
        }

        private void FramePopulatedHander(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Shows a modal list of items sharing one barcode. ShowDialog blocks until it closes, and
        /// a pick flows through Window_OnSelectItem into SetSelectedItem.
        /// </summary>
        private void ViewModel_OpenItemsSameBarcodeView1(object sender, System.Collections.ObjectModel.ObservableCollection<KeyValuePair> e)
        {
            ItemsSameBarcodView v = new ItemsSameBarcodView(e);
            v.OnSelectItem += Window_OnSelectItem;
            v.ShowDialog();
        }

        private void ViewModel_OpenItemsSameBarcodeView(object sender, System.Collections.ObjectModel.ObservableCollection<KeyValuePair> e)
        {
            ItemsSameBarcodView v = new ItemsSameBarcodView(e);
            v.OnSelectItem += Window_OnSelectItem;
            v.ShowDialog();
        }

        /// <summary>
        /// This is async void because it is an event handler; the awaited call resumes on the UI
        /// thread.
        /// </summary>
        private async void Window_OnSelectItem(object sender, KeyValuePair e)
        {
            await _viewModel.SetSelectedItem(e);
        }

        /// <summary>
        /// Keeps the newly added detail row visible in InvoiceItemGrid. It is skipped when nothing
        /// is selected, because there is no item to scroll to.
        /// </summary>
        private void _viewModel_OnItemAdded(object sender, EventArgs e)
        {
            if (_viewModel.SelectedSalesDetail != null)
                InvoiceItemGrid.ScrollIntoView(_viewModel.SelectedSalesDetail);


        }

        /// <summary>
        /// Does the same for the search results grid, so Up/Down selection changes stay on screen.
        /// </summary>
        private void _viewModel_OnSearchSelectedItemChange(object sender, EventArgs e)
        {
            if(_viewModel.SelectedItem != null)
            {
                ItemGrid.ScrollIntoView(_viewModel.SelectedItem);
            }
        }

        /// <summary>
        /// The totals are derived from the rows. For example, rows with NetValue 10 and 15.5 give
        /// NetValue 25.5, and TotalValue starts equal to it; an empty list gives 0 for both.
        /// </summary>
        private void InitialSalesItems(List<InputDetailGridRow> items)
        {
            _viewModel.SalesDetailRows = new System.Collections.ObjectModel.ObservableCollection<InputDetailGridRow>(items);
            _viewModel.NetValue = _viewModel.SalesDetailRows.Sum(r => r.NetValue);
            _viewModel.TotalValue= _viewModel.NetValue;
        }
        /// <summary>
        /// Focus is set only after the invoice has been fetched and bound.
        /// </summary>
        private async void SalesInvoicesForm2_OpenSalesInvoiceLoaded(object sender, RoutedEventArgs e)
        {

            await _viewModel.GetSalesInvoiceAsync();
            FocusCmb();
        }

        /// <summary>
        /// After an invoice is created, the cursor returns to the item search box for the next
        /// entry.
        /// </summary>
        private void ViewModel_CreateInvoiceComplete()
        {
            FocusCmb();
        }

        /// <summary>
        /// After a row is removed, focus goes back to the search box, matching the F5 path.
        /// </summary>
        private void ViewModel_RemoveSalesDetailRowComplete()
        {
            FocusCmb();
        }

        private async void SalesInvoicesForm2_Loaded(object sender, RoutedEventArgs e)
        {

            await _viewModel.LoadAsync();
            FocusCmb();
        }
        /// <summary>
        /// SelectAll makes the next keystrokes replace the previous search text instead of
        /// appending to it.
        /// </summary>
        private void FocusCmb()
        {
            TxtItemName.Focus();
            TxtItemName.SelectAll();
        }
        /// <summary>
        /// Enter in the account autocomplete moves focus to the next control.
        /// </summary>
        private void AutoCompleter_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter || e.Key == Key.Enter)
            {
                // The move is posted at Background priority, so the combo finishes handling the
                // key before focus leaves it.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    TraversalRequest tRequest = new TraversalRequest(FocusNavigationDirection.Next);
                    // With Wrapped set, focus moving forward from the last control in the scope
                    // goes back to the first one.
                    tRequest.Wrapped = true;
                    AutoCompleter.MoveFocus(tRequest);
                }), System.Windows.Threading.DispatcherPriority.Background);
            }
        }

        public List<object> GetControles()
        {
            return new List<object>();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // The payment method window shares this view model and is shown modally.
            var v = new PaymentMethodWindow(_viewModel);
            v.ShowDialog();
        }

        /// <summary>
        /// F1 edits quantity, F2 price, F3 changes the measure unit, F4 edits discount and F5
        /// removes the row. Each acts only when a detail row is selected, and every key then falls
        /// through to base.OnPreviewKeyDown.
        /// </summary>
        protected override async void OnPreviewKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.F1 && _viewModel.SelectedSalesDetail != null)
            {
                e.Handled = true;
                var v = new ChangeDetailsQuantity(_viewModel);
                // The window is disabled while the dialog is open and re-enabled once ShowDialog
                // returns, before refocusing.
                IsEnabled = false;
                v.ShowDialog();
                IsEnabled = true ;
                FocusCmb();
            }
            else if(e.Key == Key.F2 && _viewModel.SelectedSalesDetail != null)
            {
                var v = new ChangeDetailsPrice(_viewModel);
                IsEnabled = false;
                v.ShowDialog();
                IsEnabled = true;
                FocusCmb();
            }
            else if (e.Key == Key.F3 && _viewModel.SelectedSalesDetail != null)
            {
                
                _viewModel.ChangeSelectedSalesDetailMeasureUnite();
                FocusCmb();
            }
            else if (e.Key == Key.F4 && _viewModel.SelectedSalesDetail != null)
            {
                var v = new ChangeDetailsDiscount(_viewModel);
                IsEnabled = false;
                v.ShowDialog();
                IsEnabled = true;
                FocusCmb();
            }
            else if(e.Key == Key.F5&& _viewModel.SelectedSalesDetail != null)
            {
                // Removal is awaited, so focus moves only after the row is gone.
                await _viewModel.RemoveSalesDetailRowAsync();
                FocusCmb();
            }
            base.OnPreviewKeyDown(e);
        }

        /// <summary>
        /// Buttons 1–4 repeat F1–F4 for mouse users, with the same selected-row guard.
        /// </summary>
        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            if (_viewModel.SelectedSalesDetail != null)
            {
                var v = new ChangeDetailsQuantity(_viewModel);
                IsEnabled=false;
                v.ShowDialog();
                IsEnabled=true;
                FocusCmb();
            }
        }

        private void Button_Click_2(object sender, RoutedEventArgs e)
        {
            if (_viewModel.SelectedSalesDetail != null)
            {
                var v = new ChangeDetailsPrice(_viewModel);
                IsEnabled=false;
                v.ShowDialog();
                IsEnabled=true;
                FocusCmb();
            }
        }

        private void Button_Click_3(object sender, RoutedEventArgs e)
        {
            if (_viewModel.SelectedSalesDetail != null)
            {

                _viewModel.ChangeSelectedSalesDetailMeasureUnite();
                FocusCmb();
            }
        }

        private void Button_Click_4(object sender, RoutedEventArgs e)
        {
            if (_viewModel.SelectedSalesDetail != null)
            {
                var v = new ChangeDetailsDiscount(_viewModel);
                IsEnabled=false;
                v.ShowDialog();
                IsEnabled=true;
                FocusCmb();
            }
        }

        /// <summary>
        /// Enter on all-digit search text is treated as a barcode. The method first waits for the
        /// running search; a single match is selected directly, otherwise GetItemByBarCodeAsync is
        /// tried. For example, "12345" with two matches goes to the barcode lookup, while "12a" is
        /// ignored here. char.IsDigit also accepts non-ASCII Unicode digits.
        /// </summary>
        private async void TxtItemName_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter && !string.IsNullOrWhiteSpace(_viewModel.SearchItemName) && _viewModel.SearchItemName.All(char.IsDigit))
            {
                e.Handled = true;
                await _viewModel.WaitForCurrentSearchAsync();
                // Both zero and several matches fall through to the barcode lookup.
                if(_viewModel.ItemRows.Count == 1)
                {
                    _viewModel.SelectedItem = _viewModel.ItemRows.First();
                    await _viewModel.OnSelectedItemChange();
                }
                else if (!await _viewModel.GetItemByBarCodeAsync())
                {
                    _services.DisplayMessage(
                        Core.Resources.Messages.ItemNotFoundOrNotExistInInventory);
                    
                        // The search text is reselected for retyping only while
                        // CmbBarcodeVisibility is true.
                        if(_viewModel.CmbBarcodeVisibility)
                    {
                        TxtItemName.SelectAll();
                        TxtItemName.Focus();
                    }
                }
            }
        }

        /// <summary>
        /// Preview runs before TxtItemName_KeyDown. With no rows it returns at once, leaving Enter
        /// to the barcode logic. Up passes true and Down false to ChangeSelectedItem. Enter with a
        /// selection is marked handled, so the bubbling KeyDown barcode path does not also run.
        /// </summary>
        private async void TxtItemName_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (_viewModel.ItemRows.Count == 0) return;
            if (e.Key == Key.Up) 
                _viewModel.ChangeSelectedItem(true);
            else if (e.Key == Key.Down)
                _viewModel.ChangeSelectedItem(false);
            else if (e.Key == Key.Enter && _viewModel.SelectedItem != null)
            {
                e.Handled = true;
                await _viewModel.OnSelectedItemChange();
            }
            // Arrow keys would move the caret. After Up or Down this puts it back at the end so
            // typing continues after the current text.
            if (e.Key == Key.Up || e.Key == Key.Down)
                TxtItemName.Select(TxtItemName.Text.Length, 0);
        }


        /// <summary>
        /// Double-clicking a result row adds the item and returns focus for the next search.
        /// </summary>
        private async void DataGridRow_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            await _viewModel.OnSelectedItemChange();
            FocusCmb();
        }



        /// <summary>
        /// Opens the quick customer form modally; its success event runs before ShowDialog returns.
        /// </summary>
        private void BtnAddCustomer_Click(object sender, RoutedEventArgs e)
        {
            var v = new CustomerShortFormView();
            v.OnSuccessCreate += ShortCreateCustomer_OnSuccessCreate;
            v.ShowDialog();
            FocusCmb();
        }

        /// <summary>
        /// The new customer is appended to the account list before being selected, so the combo can
        /// show it as the current choice.
        /// </summary>
        private void ShortCreateCustomer_OnSuccessCreate(object? sender, SuccessCreateEventArgs e)
        {
           _viewModel.TargetAccounts.Add(e.Customer);
            _viewModel.SelectedTargetAccount = e.Customer;
        }

        /// <summary>
        /// Clicking a grid row sends focus back to the search box so typing continues there.
        /// </summary>
        private void DataGridRow_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            FocusCmb();
        }

        private void Button_Click_5(object sender, RoutedEventArgs e)
        {
            var v = new SalesInvoiceReport(_viewModel);
        }

        /// <summary>
        /// Enter is intercepted only while the drop-down is closed; when it is open, Enter is left
        /// to the combo to commit the highlighted entry.
        /// </summary>
        private void LookupCombo_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            var combo = sender as ComboBox;
            if (e.Key == Key.Enter && combo != null && !combo.IsDropDownOpen)
            {
                e.Handled = true;

                TraversalRequest tRequest = new TraversalRequest(FocusNavigationDirection.Next);
                tRequest.Wrapped = true;
                combo.MoveFocus(tRequest);
            }
        }
    }
}
