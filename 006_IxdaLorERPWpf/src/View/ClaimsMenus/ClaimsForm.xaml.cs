/*
 * Dialog that works on the claims view model its caller passes in and offers four actions on the
 * selected menu row or the selected claim. Adding a claim opens ClaimsMenuForm only when the view
 * model's date is today and the current time lies inside the selected row's hour range. The other
 * three buttons need a selected claim and open, in turn, the change-value dialog, the supplier's
 * account details or a claim voucher. Every child window is modal, so each handler resumes only
 * after it closes.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.ViewModel.ClaimsMenus;

namespace IxdaLor.ERP.Wpf.View.ClaimsMenus
{
    public partial class ClaimsForm : Window, IWindow
    {
        private readonly IndexViewModel _viewModel;
        /// <summary>
        /// Used here only to show a message when a precondition fails.
        /// </summary>
        private readonly ERPServices _services;

        public ClaimsForm(IndexViewModel indexViewModel)
        {
            InitializeComponent();
            _services = new();

            _viewModel = indexViewModel;
            this.DataContext = _viewModel;
        }

        #region  Interface implementation
        public List<object> GetControles() => new()
        {
        };

        #endregion  Interface implementation

        #region View Logic
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if (_viewModel.SelectedRow == null)
            {
                _services.DisplayMessage(Core.Resources.Messages.SelectClaimsMenus);
                return;
            }
            // Both bounds are strict. With FromHour 08:00 and ToHour 12:00, a click at exactly
            // 08:00 or 12:00 falls through to the out-of-time message, and so does any click when
            // Date is not today.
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
                // Opens the account details of the selected claim's supplier account, with the
                // shared image background.
                new View.DisplayAccounts.DisplayAccountDetailsView(_viewModel.ClaimInClaimsSelect.SupplierAccount)
                { Background = Helpers.Background.BackgroundHelper.GetImageBrush() }.ShowDialog();
            }
            else
            {
                _services.DisplayMessage(Core.Resources.Messages.SelecteSupplier);
            }
        }

        private void Button_Click_22(object sender, RoutedEventArgs e)
        {
            if (_viewModel.ClaimInClaimsSelect != null)
            {
                var childWindow = new System.Windows.Window();
                childWindow.Title = Localization.TranslationSource.Instance["ExchangeVoucherWindowTitle"];
                // The voucher form is hosted as the content of a plain window created here, typed
                // as a claim voucher for the selected claim's Id, plus a false flag.
                childWindow.Content = new View.Voucher.VoucherForm(Core.Models.Enums.Vouchers.VoucherType.Claim, _viewModel.ClaimInClaimsSelect.Id, false);
                childWindow.Background = Helpers.Background.BackgroundHelper.GetImageBrush();
                childWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                childWindow.ShowDialog();
            }
            else
            {
                _services.DisplayMessage(Core.Resources.Messages.SelecteSupplier);
            }
        }


        #endregion View Logic


    }
}
