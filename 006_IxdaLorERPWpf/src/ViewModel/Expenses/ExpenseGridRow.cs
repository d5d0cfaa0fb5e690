/*
 * Holds one row of the expense grid: an Id, a Name and a Classification. StrClassification is the
 * display text derived from Classification.
 */
using IxdaLor.ERP.Core.Models.Enums.ExpenseClassifications;
using IxdaLor.ERP.Wpf.Helpers.HelperEnum;
using TalroNex.MVVM.ViewModel;
namespace IxdaLor.ERP.Wpf.ViewModel.Expenses;

public class ExpenseGridRow:NotifyPropertyChanged
{
    public Guid Id { get; set; }
    private string name;
    private Classification classification;
    public Classification Classification
    {
        get => classification;
        set
        {
            classification = value;
            // The setter raises a change notice only for StrClassification, since that derived
            // text is what changes when the classification is replaced.
            OnPropertyChange(nameof(StrClassification));
        }
    }

    public string StrClassification => Classification.DisplayName();
    public string Name
    {
        get => name;
        set
        {
            name = value;
            OnPropertyChange(nameof(Name));
        }
    }
}
