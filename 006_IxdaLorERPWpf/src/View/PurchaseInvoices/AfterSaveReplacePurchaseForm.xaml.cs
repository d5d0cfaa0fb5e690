/*
 * Hosts the review grid of replacement items from an import, all bound to one shared
 * FormImportViewModel that every child form opened here also edits. While a grid row is selected,
 * F1 to F5 open modal forms that change that row's sale price, purchase price, quantity, expiry
 * date or reduction. The save button writes the list into the invoice and closes the window.
 * Another button opens the replace form for the row selected in the item list.
 */
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.ViewModel.PurchaseInvoices;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace IxdaLor.ERP.Wpf.View.PurchaseInvoices
{
    /// <summary>
    /// Interaction logic for AfterSaveReplacePurchaseForm.xaml
    /// </summary>
    public partial class AfterSaveReplacePurchaseForm : Window, IWindow
    {
        /// <summary>
        /// Shared with every child form opened from here, so their edits show in this window's
        /// bindings once they close.
        /// </summary>
        private FormImportViewModel _viewModel;
        ERPServices _service;
        public AfterSaveReplacePurchaseForm(FormImportViewModel viewModel)
        {
            InitializeComponent();
            _viewModel = viewModel;
            _service = new ERPServices();
            DataContext = _viewModel;
        }
        public List<object?> GetControles()
        {
            return new List<object?> { };
        }
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// The function keys act only while AfterSaveReplaceItemSelectedRow is set. Each child form
        /// is shown with ShowDialog, so this window waits until that form closes.
        /// </summary>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            if (_viewModel.AfterSaveReplaceItemSelectedRow != null)
            {
                switch (e.Key)
                {
                    case Key.F1:
                        // Only F1 marks the key as handled. The other function keys still reach
                        // the base handler after their dialog closes.
                        e.Handled = true;
                        var frm = new ChangeSalePriceImportForm(_viewModel);
                        frm.ShowDialog();
                        break;
                    case Key.F2:
                        var purchasePriceForm = new ChangePurchasePriceImportForm(_viewModel);
                        purchasePriceForm.ShowDialog();
                        break;
                    case Key.F3:
                        var quantityForm = new ChangeQuantityImportForm(_viewModel);
                        quantityForm.ShowDialog();
                        break;
                    case Key.F4:
                        var expiryDateForm = new ChangeExpiryDateImportForm(_viewModel);
                        expiryDateForm.ShowDialog();
                        break;
                    case Key.F5:
                        var reductionForm = new ChangeReductionmportForm(_viewModel);
                        reductionForm.ShowDialog();
                        break;
                    default:
                        break;
                }

            }
            base.OnPreviewKeyDown(e);
        }

        private async void Button_Click_1(object sender, RoutedEventArgs e)
        {
            // An empty list is refused with a message and the window stays open.
            if (_viewModel.AfterSaveReplaceItemGridRows.Count > 0)
            {
                // The window closes only after the insert finishes, so the view model is not left
                // mid-update.
                await _viewModel.InsertITemInInvoiceASync();
                this.Close();
            }
            else
            {
                _service.DisplayMessage(Core.Resources.Messages.CannotSaveTheListIsEmpty);
            }
        }

        private void Button_Click_2(object sender, RoutedEventArgs e)
        {
            // Needs a selected row in the item list, not in the replace grid. Without one, a
            // message is shown instead.
            if (_viewModel.ItemListSelectedRow != null)
            {
                ReplaceBoxForm frm = new ReplaceBoxForm(_viewModel);
                frm.ShowDialog();
                return;
            }
            _service.DisplayMessage(Core.Resources.Messages.SelectItem);
        }

        /// <summary>
        /// Loads the background from the application's resources with a pack URI. It returns null
        /// when the image cannot be created.
        /// </summary>
        private static ImageBrush? GetImageBrush()
        {
            try
            {
                var image = new ImageBrush(new BitmapImage(new Uri("pack://application:,,,/Image/background.png")));
                image.Opacity = 1;
                return image;
            }
            catch (Exception)
            {
                return null;
            }
        }
        private async void Window_Closing(object sender, CancelEventArgs e)
        {
            await Task.CompletedTask;
        }
    }
}
