/*
 * Carries the newly created customer from ShortFromViewModel to OnSuccessCreate subscribers.
 */
using IxdaLor.ERP.Core.Models.AccountingModels.AccountModels;

namespace IxdaLor.ERP.Wpf.ViewModel.Customer
{
    public class SuccessCreateEventArgs : EventArgs
    {
        public CustomerAccountModel Customer { get; set; }
    }
}
