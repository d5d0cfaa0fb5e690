/*
 * Shows one customer's values in a read-only style window. The constructor first builds the
 * controls and then copies each field of the given grid row into its text box, so the window
 * reflects the row as it was when the window was created.
 */
using System.Windows;
using IxdaLor.ERP.Wpf.ViewModel.Customer;

namespace IxdaLor.ERP.Wpf.View.Customer
{
    /// <summary>
    /// Interaction logic for CustomerDetail.xaml
    /// </summary>
    public partial class CustomerDetail : Window
    {
        public CustomerDetail(CustomerGridRow customer)
        {
            InitializeComponent();
            FillData(customer);
        }

        /// <summary>
        /// Numbers are turned into text with ToString, while the date and the flags use the row's
        /// ready-made Str text. A null customer throws on the first field access.
        /// </summary>
        private void FillData(CustomerGridRow customer)
        {
            TxtNumber.Text = customer.Number.ToString();
            TxtName.Text = customer.Name;
            TxtPhoneNumber.Text = customer.PhoneNumber;
            TxtSecondPhoneNumber.Text = customer.SecondPhoneNumber;
            TxtEmail.Text = customer.Email;
            TxtAllowedValue.Text = customer.AllowedValue.ToString();
            TxtMaximumPaymentPeriod.Text = customer.MaximumPaymentPeriod.ToString();
            TxtStartDate.Text = customer.StrStartDate;
            TxtState.Text = customer.StrIsActive;
            TxtAllowState.Text = customer.StrIsVIP;
            TxtCompleteState.Text = customer.StrIsCompletedData;
            TxtNote.Text = customer.Note;
        }
    }
}
