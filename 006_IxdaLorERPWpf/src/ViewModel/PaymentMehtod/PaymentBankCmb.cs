/*
 * A bindable Guid key and string value. Setting either one stores it and raises a change
 * notification for that property.
 */
using System;

namespace IxdaLor.ERP.Wpf.ViewModel.PaymentMehtod
{
    internal class PaymentBankCmb  : TalroNex.MVVM.ViewModel.NotifyPropertyChanged
    {
        private Guid _key;
        private string _value;

        public Guid Key { get => _key; set { _key = value; OnPropertyChange(); } }
        public string Value { get => _value; set { _value = value; OnPropertyChange(); } }
    }
}
