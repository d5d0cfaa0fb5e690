/*
 * Bindable row of the recovered purchase master grid. It holds the supplier, the user, the date,
 * the total, the purchase invoice number and the row's own number. When the row is selected,
 * IndexViewModel passes its Id to load the detail lines.
 */
using System;
using TalroNex.MVVM.ViewModel;

namespace IxdaLor.ERP.Wpf.ViewModel.RecoveredPurchases
{
    public class RecoveredPurchaseGridRow : NotifyPropertyChanged
    {
        public RecoveredPurchaseGridRow()
        {
        }

        /// <summary>
        /// A plain property with no notification. The selection handler reads it to request the
        /// row's detail lines.
        /// </summary>
        public Guid Id { get; set; }
        private string _supplierName;
        public string SupplierName
        {
            get => _supplierName;
            set
            {
                _supplierName = value;
                OnPropertyChange(this, "SupplierName");
            }
        }
        private string _userName;
        public string UserName
        {
            get => _userName;
            set
            {
                _userName = value;
                OnPropertyChange(this, "UserName");
            }
        }
        private DateTime _date;
        public DateTime Date
        {
            get => _date; set
            {
                _date = value;
                OnPropertyChange(this, "Date");
            }
        }
        /// <summary>
        /// Computed on each read from Date, using the current culture's short date format. The Date
        /// setter raises only a "Date" notification.
        /// </summary>
        public string DateString => Date.ToShortDateString();
        private decimal _totelPrice;
        /// <summary>
        /// Stored as given: nothing in this class sums the detail lines into it.
        /// </summary>
        public decimal TotelPrice
        {
            get => _totelPrice; set
            {
                _totelPrice = value;
                OnPropertyChange(this, "TotelPrice");
            }
        }
        private int _purchaseInvoiceNumber;
        public int PurchaseInvoiceNumber
        {
            get => _purchaseInvoiceNumber;
            set
            {
                _purchaseInvoiceNumber = value;
                OnPropertyChange(this, "PurchaseInvoiceNumber");
            }
        }
        private int _number;
        public int Number
        {
            get => _number;
            set
            {
                _number = value;
                OnPropertyChange(this, "Number");
            }
        }
    }
}
