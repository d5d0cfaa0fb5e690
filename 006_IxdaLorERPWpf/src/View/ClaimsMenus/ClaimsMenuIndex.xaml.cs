/*
 * Main claims screen. It creates the IndexViewModel, loads it whenever the control is loaded, and
 * hands that same instance to every dialog it opens, so ClaimsMenuForm, ClaimsForm and
 * ChangeValueForm all read and change one shared state. Each button first checks its precondition,
 * either a selected menu row or a selected claim, and shows a message when it is not met. The
 * time-window check on adding a claim applies only when IsMaineClaimsMenusForm is set.
 */
using System;
using System.Collections.Generic;
using System.Windows;

using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.ViewModel.ClaimsMenus;

namespace IxdaLor.ERP.Wpf.View.ClaimsMenus
{
    public partial class ClaimsMenuIndex : System.Windows.Controls.UserControl, IWindow
    {
        private readonly IndexViewModel _viewModel;
        private readonly ERPServices _services;
        public ClaimsMenuIndex()
        {
            InitializeComponent();

            _services = new();

            // The view model receives this control, which implements IWindow and exposes TxtValue
            // through GetControles.
            _viewModel = new IndexViewModel(this);
            DataContext = _viewModel;

            Loaded += async (s, e) => await _viewModel.LoadAsync();
        }

        #region Interface implementation
        public List<object> GetControles() => new()
        {
            TxtValue,
        };

        #endregion Interface implementation

        #region View Logic
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if (_viewModel.SelectedRow == null)
            {
                _services.DisplayMessage(Core.Resources.Messages.SelectClaimsMenus);
                return;
            }
            // When this flag is off, ClaimsMenuForm opens with no date or hour check at all.
            if (_viewModel.IsMaineClaimsMenusForm)
            {

                // Same window as in ClaimsForm: Date must be today and the current time must lie
                // strictly between FromHour and ToHour, so for a row from 14:00 to 16:00 a click
                // at 16:00 is rejected.
                if (DateTime.Now.Date == _viewModel.Date.Date)
                {
                    if (DateTime.Now.TimeOfDay > _viewModel.SelectedRow.FromHour)
                    {
                        if (DateTime.Now.TimeOfDay < _viewModel.SelectedRow.ToHour)
                        {
                            ClaimsMenuForm claimsMenuForm = new ClaimsMenuForm(_viewModel);
                            claimsMenuForm.ShowDialog();
                            return;
                        }
                    }
                }

                _services.DisplayMessage(Core.Resources.Messages.CannotAddClaimOutOfTime);
            }
            else
            {
                ClaimsMenuForm claimsMenuForm = new ClaimsMenuForm(_viewModel);
                claimsMenuForm.ShowDialog();
            }
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            if (_viewModel.ClaimInClaimsSelect != null)
            {
                ChangeValueForm changeValueForm = new ChangeValueForm(_viewModel);
                changeValueForm.ShowDialog();
            }
            else
            {
                _services.DisplayMessage(Core.Resources.Messages.SelecteSupplier);
            }
        }
        private void Button_Click_2(object sender, RoutedEventArgs e)
        {
            if (_viewModel.ClaimInClaimsSelect != null)
            {
                new View.DisplayAccounts.DisplayAccountDetailsView(_viewModel.ClaimInClaimsSelect.SupplierAccount)
                { Background = Helpers.Background.BackgroundHelper.GetImageBrush() }.ShowDialog();
            }
            else
            {
                _services.DisplayMessage(Core.Resources.Messages.SelecteSupplier);
            }
        }

        /// <summary>
        /// Opens ClaimsForm for the selected menu row, passing this view model so its actions work
        /// on the same state as this screen.
        /// </summary>
        private void Button_Click_3(object sender, RoutedEventArgs e)
        {
            if (_viewModel.SelectedRow == null)
            {
                _services.DisplayMessage(Core.Resources.Messages.SelectClaim);
                return;
            }
            ClaimsForm claimsForm = new ClaimsForm(_viewModel);
            claimsForm.ShowDialog();
        }


        #endregion View Logic

    }
}
