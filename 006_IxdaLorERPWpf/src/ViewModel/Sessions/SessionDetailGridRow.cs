/*
 * Holds one line of a session's detail grid: account name, amount, operation number and type, with
 * plain setters that raise no change notifications.
 */
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.Service;
using IxdaLor.ERP.Wpf.Localization;
using IxdaLor.ERP.Wpf.Helpers;
using IxdaLor.ERP.Wpf.Helpers.HelperEnum;
using TalroNex.MVVM.ViewModel;
using IxdaLor.ERP.Core.Models.Enums.BonodAccount;

namespace IxdaLor.ERP.Wpf.ViewModel.Sessions
{
    public class SessionDetailGridRow : NotifyPropertyChanged
    {
        public string PaymentAccountName { get; set; }

        public decimal Value { get; set; }

        public int OperationNumber { get; set; }

        public OperationType OperationType { get; set; }

        /// <summary>
        /// Computed from OperationType on each read, so it follows whatever value was last set.
        /// </summary>
        public string StrOperationType => OperationType.DisplayName();
    }
}
