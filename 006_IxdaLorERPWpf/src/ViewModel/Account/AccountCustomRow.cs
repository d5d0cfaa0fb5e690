/*
 * Bindable row for one account: its id, number, name, type and balance. Every property except Id
 * stores the new value and then raises a change notification under the property's own name, so a
 * bound view refreshes when a field is set.
 */
namespace IxdaLor.ERP.Wpf.ViewModel.Account;

public class AccountCustomRow : TalroNex.MVVM.ViewModel.NotifyPropertyChanged
{
    private IxdaLor.ERP.Core.Models.Enums.BonodAccount.AccountType _type;
    private string _name;
    private string _number;
    private decimal _balance;

    /// <summary>
    /// Plain auto-property: changing Id raises no notification.
    /// </summary>
    public Guid Id { get; set; }

    public decimal Balance
    {
        get { return _balance; }
        set
        {
            _balance = value;
            OnPropertyChange(this, "Balance");
        }
    }

    public string Number
    {
        get { return _number; }
        set
        {
            _number = value;
            OnPropertyChange(this, "Number");
        }
    }

    public string Name
    {
        get { return _name; }
        set
        {
            _name = value;
            OnPropertyChange(this, "Name");
        }
    }

    public IxdaLor.ERP.Core.Models.Enums.BonodAccount.AccountType Type
    {
        get { return _type; }
        set
        {
            _type = value;
            OnPropertyChange(this, "Type");
        }
    }
}
