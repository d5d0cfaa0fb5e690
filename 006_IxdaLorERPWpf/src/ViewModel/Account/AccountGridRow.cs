/*
 * Bindable grid row for an account listed under a band of the accounts tree: number, name, type
 * and debit and credit totals. Setters store the value, then raise a notification; the type is
 * shown through StrType, its display name.
 */
using IxdaLor.ERP.Wpf.Helpers.HelperEnum;


namespace IxdaLor.ERP.Wpf.ViewModel.Account
{
    public class AccountGridRow:TalroNex.MVVM.ViewModel.NotifyPropertyChanged
    {
        /// <summary>
        /// default! only silences nullable warnings; the field is still null until Number is set.
        /// </summary>
        string _number = default!;
        string _name = default!;
        IxdaLor.ERP.Core.Models.Enums.BonodAccount.AccountType _type;
        decimal _debtor;
        decimal _creditor;

        public Guid Id { get; set; }
        public string Number
        {
            get { return _number; }
            set
            {
                _number = value;
                OnPropertyChange(this, nameof(Number));
            }
        }

        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                OnPropertyChange(this, nameof(Name));
            }
        }

        public IxdaLor.ERP.Core.Models.Enums.BonodAccount.AccountType Type
        {
            get { return _type; }
            set
            {
                _type = value;
                // Only StrType is announced, so bindings to the display text refresh when the type
                // changes; a binding on Type itself gets no notification.
                OnPropertyChange(this, nameof(StrType));
            }
        }
        /// <summary>
        /// Computed on each read from the enum's DisplayName, so it always matches the current
        /// Type.
        /// </summary>
        public string StrType => Type.DisplayName();
        public decimal Debtor
        {
            get { return _debtor; }
            set
            {
                _debtor = value;
                OnPropertyChange(this, nameof(Debtor));
            }
        }

        public decimal Creditor
        {
            get { return _creditor; }
            set
            {
                _creditor = value;
                OnPropertyChange(this, nameof(Creditor));
            }
        }
    }

}
