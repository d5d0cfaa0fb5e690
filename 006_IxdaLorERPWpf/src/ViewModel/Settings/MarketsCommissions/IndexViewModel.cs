/*
 * Edits three commission percentages held in ERPSettingProperty. LoadAsync checks the View
 * permission and copies the values into the bound properties, whose setters round to three decimal
 * places. EditCommand checks Edite, then validates each value against 0 to 100 in turn. It stops
 * at the first invalid value and writes all three only when every check passes.
 */
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Wpf.Service;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using TalroNex.MVVM.ViewModel;
namespace IxdaLor.ERP.Wpf.ViewModel.Settings.MarketsCommissions
{
    public class IndexViewModel: NotifyPropertyChanged
    {

        #region members
        private readonly ERPServices _services;
        #endregion

        #region Commands
        public RelayCommand EditCommand { get; }
        #endregion

        #region properties
        private decimal _jumletAljumlaCommission;

        public IndexViewModel()
        {
            _services = new ERPServices();

            // The command is enabled only with Edite permission, and EditAsync checks it again
            // before doing anything.
            EditCommand = new RelayCommand(EditAsync, CanEdite);
        }
        public decimal JumletAljumlaCommission
        {
            get => _jumletAljumlaCommission;
            set
            {
                // decimal.Round with no mode rounds midpoints to even, so a typed 7.12345 is
                // stored as 7.123 and 7.1235 as 7.124.
                _jumletAljumlaCommission = decimal.Round(value, 3);
                OnPropertyChange();
            }
        }



        private decimal _jumlaCommission;

        public decimal JumlaCommission
        {
            get => _jumlaCommission;
            set
            {
                _jumlaCommission = decimal.Round(value, 3);
                OnPropertyChange();
            }
        }



        private decimal _sectoralCommission;

        public decimal SectoralCommission
        {
            get => _sectoralCommission;
            set
            {
                _sectoralCommission = decimal.Round(value, 3);
                OnPropertyChange();
            }
        }

        #endregion

        private readonly ICurrentUser _currentUser = WpfCurrentUser.Shared;

        #region  Permissions

        /// <summary>
        /// Only the View permission is accepted for loading; Edite alone does not let the values be
        /// shown.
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
            // Assigning through the properties applies the rounding and raises change
            // notifications for all three fields.
            JumletAljumlaCommission = ERPSettingProperty.JumletAljumlaCommission;
            JumlaCommission = ERPSettingProperty.JumlaCommission;
            SectoralCommission = ERPSettingProperty.SectoralCommission;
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
            // Both bounds are inclusive, so 0 and 100 pass; the checks run in this order and only
            // the first failure is reported.
            if (JumletAljumlaCommission < 0 || JumletAljumlaCommission > 100)
            {

                _services.DisplayMessage(Messages.JumletAljumlaCommissionNotValid);
                return;
            }

            if (JumlaCommission < 0 || JumlaCommission > 100)
            {

                _services.DisplayMessage(Messages.JumlaCommissionNotValid);
                return;
            }
            if (SectoralCommission < 0 || SectoralCommission > 100)
            {

                _services.DisplayMessage(Messages.SectoralCommissionNotValid);
                return;
            }
            // All three values are written only after every range check has passed, so a rejected
            // field never leaves the set half saved.
            ERPSettingProperty.JumletAljumlaCommission = JumletAljumlaCommission;
            ERPSettingProperty.JumlaCommission = JumlaCommission;
            ERPSettingProperty.SectoralCommission = SectoralCommission;
            _services.DisplayMessage(Messages.SuccessEdit);
            // Nothing is awaited; the completed task only keeps the Task-returning signature.
            await Task.CompletedTask;
        }
        #endregion
    }
}
