/*
 * Grid row for one accounting history entry; StrOperationType is recomputed from OperationType on
 * every read and raises no change notification of its own.
 */
using IxdaLor.ERP.Core.Models.Enums.BonodAccount;
using IxdaLor.ERP.Wpf.Helpers.HelperEnum;
using TalroNex.MVVM.ViewModel;

namespace IxdaLor.ERP.Wpf.ViewModel.InventoryDetailAccountingHistories;

public class OutputModelGridRow : NotifyPropertyChanged
{
    public OperationType OperationType { get; set; }
    public string StrOperationType => OperationType.DisplayName();
    public int OperationNumber { get; set; }
    public DateTime Date { get; set; }
    public decimal TotalInventoryDetailAccounting { get; set; }
}
