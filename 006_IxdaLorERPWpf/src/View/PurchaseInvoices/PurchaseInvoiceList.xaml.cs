/*
 * Shows the purchase invoice list and moves the selected invoice to its next stage through a
 * dialog. The view model is created with this control as argument and loads its data when the
 * control is loaded. Button_Click picks the dialog from InvoiceStatus and then clears the
 * selection.
 */
using IxdaLor.ERP.Core.Models.Enums.PurchaseInvoice;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.View.ShippedInvoice;
using IxdaLor.ERP.Wpf.ViewModel.PurchaseInvoices;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using UserControl = System.Windows.Controls.UserControl;

namespace IxdaLor.ERP.Wpf.View.PurchaseInvoices;

public partial class PurchaseInvoiceList : System.Windows.Controls.UserControl, IWindow
{
    private IxdaLor.ERP.Wpf.ViewModel.PurchaseInvoices.InitialPurchaseViewModel _viewModel = null!;

    public PurchaseInvoiceList()
    {
        InitializeComponent();
        _viewModel = new ViewModel.PurchaseInvoices.InitialPurchaseViewModel(this);
        {
            DataContext = _viewModel;
        }

        this.Loaded += (s, e) =>
        {
            // GetAwaiter alone does not wait, so loading carries on without blocking the Loaded
            // event, and any failure is not observed here.
            _viewModel.LoadAsync().GetAwaiter();
        };
    }

    public List<object> GetControles()
    {
        return new List<object>();
    }

    private void Button_Click(object sender, RoutedEventArgs e)
    {
        // With no selected row the click does nothing.
        if (_viewModel.PurchaseInvoiceSelectedRow != null)
        {
            // Each status opens the dialog of its next stage; Received and any other value open
            // nothing.
            switch (_viewModel.InvoiceStatus)
            {
                case InvoiceStatus.Initial:
                    ShippedInvoiceForm shippedInvoiceForm = new(_viewModel);
                    shippedInvoiceForm.ShowDialog();
                    break;
                case InvoiceStatus.Shipped:
                    PortProcedureInvoiceForm portProcedureInvoiceForm = new(_viewModel);
                    portProcedureInvoiceForm.ShowDialog();
                    break;
                case InvoiceStatus.PortProcedure:
                    ReceivedInvoiceForm receivedInvoiceForm = new(_viewModel);
                    receivedInvoiceForm.ShowDialog();
                    break;
                case InvoiceStatus.Received:
                    break;
                default:
                    break;
            }
            // Runs after the modal dialog closes and for every status, so the next click needs a
            // fresh selection.
            _viewModel.PurchaseInvoiceSelectedRow = null;
        }
    }
}
