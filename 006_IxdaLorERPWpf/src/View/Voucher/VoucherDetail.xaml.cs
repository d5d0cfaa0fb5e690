/*
 * Shows one voucher's saved values in a read-only window: the constructor builds the XAML controls
 * and then copies each field of the given grid row into its matching text box.
 */
using IxdaLor.ERP.Wpf.ViewModel.Vouchers;
using System.Windows;

namespace IxdaLor.ERP.Wpf.View.Voucher
{
    /// <summary>
    /// Interaction logic for VoucherDetail.xaml
    /// </summary>
    public partial class VoucherDetail : Window
    {
        public VoucherDetail(VoucherGridRow voucher)
        {
            InitializeComponent();
            FillData(voucher);
        }

        /// <summary>
        /// Must run after InitializeComponent, since the text boxes exist only after it. Numbers
        /// are shown with ToString(), so they follow the current culture's format. Text fields are
        /// assigned as they are.
        /// </summary>
        private void FillData(VoucherGridRow voucher)
        {
            TxtNumber.Text = voucher.Number.ToString();
            TxtAccount.Text = voucher.TargetAccountName;
            TxtDate.Text = voucher.StrDate;
            TxtValue.Text = voucher.Value.ToString();
            TxtDiscount.Text = voucher.Discount.ToString();
            TxtPaid.Text = voucher.Paid.ToString();
            TxtPaymentAccountName.Text = voucher.PaymentAccountName;
            TxtUserName.Text = voucher.UserName;
            TxtBalance.Text = voucher.Balance.ToString();
            TxtCheckNumber.Text = voucher.CheckNumber;
            TxtBankName.Text = voucher.BankName;
            TxtStrIsCancel.Text = voucher.StrIsCancel;
            TxtNote.Text = voucher.Note;
        }
    }
}
