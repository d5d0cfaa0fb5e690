/*
 * Shows one transfer voucher grid row read-only in a dialog window: the constructor builds the
 * XAML controls, then copies each field of the row into its text box.
 */
using System.Windows;
using IxdaLor.ERP.Wpf.ViewModel.TransferVouchers;

namespace IxdaLor.ERP.Wpf.View.TransferVouchers
{
    public partial class TransferVoucherDetail : Window
    {
        public TransferVoucherDetail(TransferVoucherGridRow TransferVoucher)
        {
            // Must run before FillData, because the named text boxes only exist after the XAML has
            // been loaded.
            InitializeComponent();
            FillData(TransferVoucher);
        }
        private void FillData(TransferVoucherGridRow TransferVoucher)
        {
            // Numeric fields become text through ToString, so they follow the current culture's
            // number format; string fields are assigned as they are.
            TxtNumber.Text = TransferVoucher.Number.ToString();
            TxtAccount.Text = TransferVoucher.TargetAccountName;
            TxtDate.Text = TransferVoucher.StrDate;
            TxtValue.Text = TransferVoucher.Value.ToString();
            TxtDiscount.Text = TransferVoucher.Discount.ToString();
            TxtPaid.Text = TransferVoucher.Paid.ToString();
            TxtPaymentAccountName.Text = TransferVoucher.PaymentAccountName;
            TxtUserName.Text = TransferVoucher.UserName;
            TxtBalance.Text = TransferVoucher.Balance.ToString();
            TxtCheckNumber.Text = TransferVoucher.CheckNumber;
            TxtBankName.Text = TransferVoucher.BankName;
            TxtStrIsCancel.Text = TransferVoucher.StrIsCancel;
            TxtNote.Text = TransferVoucher.Note;
        }
    }
}
