/*
 * A grid row for the detail lines of a claims menu that the view can bind to. Each property with a
 * backing field raises a change notification when it is set. SupplierBalance and
 * LastExchangeVoucherDate are plain auto-properties and raise none. Status also notifies
 * StrStatus, so the yes/no text refreshes together with the flag.
 */
using IxdaLor.ERP.Core.Shared;
using System;
using System.Collections.Generic;
using TalroNex.MVVM.ViewModel;

namespace IxdaLor.ERP.Wpf.ViewModel.ClaimsMenus
{
    public class ClaimsMenuDetailsGridRow : NotifyPropertyChanged
    {
        private int number;
        private Guid id;
        private decimal _value;
        private KeyValuePair claimsMenu;
        private KeyValuePair supplierAccount;
        private bool _status;

        public Guid Id
        {
            set
            {
                id = value;
                OnPropertyChange(nameof(Id));
            }
            get { return id; }
        }

        public int Number
        {
            set
            {
                number = value;
                OnPropertyChange(nameof(Number));
            }
            get { return number; }
        }

        public decimal Value
        {
            set
            {
                _value = value;
                OnPropertyChange(nameof(Value));
            }
            get { return _value; }
        }

        public KeyValuePair ClaimsMenu
        {
            set
            {
                claimsMenu = value;
                OnPropertyChange(nameof(ClaimsMenu));
            }
            get { return claimsMenu; }
        }

        public KeyValuePair SupplierAccount
        {
            set
            {
                supplierAccount = value;
                OnPropertyChange(nameof(SupplierAccount));
            }
            get { return supplierAccount; }
        }

        /// <summary>
        /// This setter raises no change notification, so a bound view that has already read this
        /// value will not see later assignments.
        /// </summary>
        public decimal SupplierBalance { set; get; }

        public string LastExchangeVoucherDate { set; get; }

        public bool Status
        {
            set
            {
                _status = value;
                OnPropertyChange(nameof(Status));
                // StrStatus has no field of its own and is computed from Status, so it must be
                // notified here for its text to update.
                OnPropertyChange(nameof(StrStatus));
            }
            get { return _status; }
        }
        public string StrStatus
        {
            get
            {
                // false maps to the No title and true to Yes. The resource lookup runs on every
                // read, so the text follows the resource values at that moment.
                if(!Status) return Core.Resources.Titles.No;
                return Core.Resources.Titles.Yes;
            }
        }
    }
}
