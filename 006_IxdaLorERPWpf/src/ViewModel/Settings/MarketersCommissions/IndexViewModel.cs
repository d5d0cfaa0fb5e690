/*
 * Edits two commission percentages held in ERPSettingProperty. LoadAsync checks the View
 * permission and copies both values into the bound properties. EditCommand checks Edite, validates
 * both values against 0 to 100, and writes them back only when both pass. Each property rounds
 * what it receives to three decimal places.
 */
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Wpf.Service;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using TalroNex.MVVM.ViewModel;
namespace IxdaLor.ERP.Wpf.ViewModel.Settings.MarketersCommissions
{
    public class IndexViewModel:NotifyPropertyChanged
    {

        #region members
        private readonly ERPServices _services;
        #endregion

        #region Commands
        public RelayCommand EditCommand { get; }
        #endregion

        #region properties
        private decimal _ordersCommission;
        private decimal _directSellingCommission;

        public IndexViewModel()
        {
            _services = new ERPServices();

            // The command is enabled only with Edite permission, and EditAsync checks it again
            // before doing anything.
            EditCommand = new RelayCommand(EditAsync, CanEdite);
        }
        public decimal DirectSellingCommission
        {
            get => _directSellingCommission;
            set
            {
                // decimal.Round with no mode rounds midpoints to even, so 12.34567 becomes 12.346
                // and 0.0005 becomes 0.000.
                _directSellingCommission = decimal.Round(value, 3);
                OnPropertyChange();
            }
        }



        public decimal OrdersCommission
        {
            get => _ordersCommission;
            set
            {
                _ordersCommission = decimal.Round(value, 3);
                OnPropertyChange();
            }
        }

        #endregion

        private readonly ICurrentUser _currentUser = WpfCurrentUser.Shared;

        #region  Permissions

        /// <summary>
        /// Only the View permission is accepted here; a user who holds just Edite is refused on
        /// load.
        /// </summary>
        private bool CanView() => _currentUser.HasPermission(EnumPermission.View);
        private bool CanEdite() => _currentUser.HasPermission(EnumPermission.Edite);

        #endregion

        #region Public Api

        public async Task LoadAsync()
        {
            if (!CanView())
            {
                _services.DisplayMessage(Messages.DontHavePermission);
                return;
            }
            // Assigning through the properties applies the three-decimal rounding and raises
            // change notifications for the bound fields.
            DirectSellingCommission = ERPSettingProperty.DirectSellingCommission;
            OrdersCommission = ERPSettingProperty.OrdersCommission;
            await Task.CompletedTask;
        }
        #endregion

        #region CommandExcution
         private async Task EditAsync()
        {
            if (!CanEdite())
            {
                _services.DisplayMessage(Messages.DontHavePermission);
                return;
            }
            // Both bounds are inclusive, so 0 and 100 are accepted; the first invalid field is
            // reported and nothing is written.
            if (DirectSellingCommission < 0 || DirectSellingCommission > 100)
            {

                _services.DisplayMessage(Messages.DirectSellingCommissionNotValid);
                return;
            }

            if ( OrdersCommission < 0 || OrdersCommission > 100)
            {

                _services.DisplayMessage(Messages.OrdersCommissionNotValid);
                return;
            }
            // Writes happen only after both checks have passed, so a rejected value never leaves
            // one commission saved and the other not.
            ERPSettingProperty.DirectSellingCommission = DirectSellingCommission;
            ERPSettingProperty.OrdersCommission = OrdersCommission;
            _services.DisplayMessage(Messages.SuccessEdit);
            // Nothing is awaited; the completed task only keeps the Task-returning signature.
            await Task.CompletedTask;
        }
        #endregion
    }
}
