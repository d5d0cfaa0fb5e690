/*
 * Row model for one payment method, holding its name, account number, bank and discount; only the
 * text properties notify bound views when changed.
 */
namespace IxdaLor.ERP.Wpf.ViewModel.PaymentMehtod
{
    public class PaymentGridRow : TalroNex.MVVM.ViewModel.NotifyPropertyChanged
    {
        /// <summary>
        /// A plain auto-property, so assigning it raises no change notification.
        /// </summary>
        public Guid Id { get; set; }
        private string _name;
        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                OnPropertyChange();
            }
        }

        private string _bankAccountNumber;

        public string BankAccountNumber
        {
            get { return _bankAccountNumber; }
            set
            {
                _bankAccountNumber = value;
                OnPropertyChange();
            }
        }
        public Guid BankId { get; set; }
        private string _bankName;

        public string BankName
        {
            get { return _bankName; }
            set
            {
                _bankName = value;
                OnPropertyChange();
            }
        }
        /// <summary>
        /// Its internal setter limits changes to this assembly, and like Id and BankId it raises no
        /// notification.
        /// </summary>
        public decimal DiscountPercentage { get; internal set; }
    }
}
