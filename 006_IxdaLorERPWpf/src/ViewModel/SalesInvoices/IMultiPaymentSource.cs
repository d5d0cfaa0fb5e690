using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using IxdaLor.ERP.Core.Shared;
using TalroNex.MVVM.ViewModel;

namespace IxdaLor.ERP.Wpf.ViewModel.SalesInvoices
{
    /// <summary>
    /// What the split-payment window needs from a sales form: the payment accounts, the split
    /// rows, the paid value they must add up to and the command that completes the invoice.
    /// </summary>
    public interface IMultiPaymentSource
    {
        ObservableCollection<KeyValuePair> PaymentMethodAccounts { get; }
        ObservableCollection<MultiPaymentRow> MultiPayments { get; }
        decimal PaidValue { get; }
        RelayCommand<Guid> PaymentMethodCommand { get; }
        event Action CreateInvoiceComplete;
        Task GetPaymentMethodAsync();
    }
}
