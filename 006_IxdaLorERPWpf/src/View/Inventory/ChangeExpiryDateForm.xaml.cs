/*
 * A small modal dialog for editing an expiry date, which can work on either of two view models.
 * Each constructor stores the view model it is given and binds to it, so one of the two view model
 * fields stays null. Pressing Enter or clicking the button saves the date through whichever view
 * model is set, and then closes the dialog.
 */
using MahApps.Metro.Controls;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.ViewModel.Inventory;
using IxdaLor.ERP.Wpf.ViewModel.InventoryAdjustments;
using IndexViewModel = IxdaLor.ERP.Wpf.ViewModel.Inventory.IndexViewModel;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace IxdaLor.ERP.Wpf.View.Inventory
{
    /// <summary>
    /// Interaction logic for ChangeExpiryDateForm.xaml
    /// </summary>
    public partial class ChangeExpiryDateForm : Window, IWindow
    {
        #region Properties
        /// <summary>
        /// Set only by the first constructor; a null value here is what sends saving to
        /// _formViewModel instead.
        /// </summary>
        private readonly IndexViewModel _viewModel;
        private FormViewModelV3 _formViewModel;
        private readonly ERPServices _services;
        #endregion Properties

        #region Constructor
        /// <summary>
        /// The caller owns this view model, so the update reads whatever row and date the caller's
        /// index currently holds.
        /// </summary>
        public ChangeExpiryDateForm(IndexViewModel viewModel)
        {
            InitializeComponent();
            _viewModel = viewModel;
            _services = new ERPServices();
            DataContext = viewModel;
            DateExpiryFocus();
        }


        public ChangeExpiryDateForm(FormViewModelV3 viewModel)
        {
            InitializeComponent();
            _formViewModel = viewModel;
            _services = new ERPServices();
            DataContext = viewModel;
            DateExpiryFocus();
        }
        /// <summary>
        /// Runs in the constructor, so the date field already has focus when the dialog first
        /// shows.
        /// </summary>
        private void DateExpiryFocus()
        {
            Date_Expiry.Focus();
        }

        #endregion Constructor

        #region Methods
        /// <summary>
        /// Exposes no controls through IWindow.
        /// </summary>
        public List<object> GetControles()
        {
            return new List<object>();
        }
        /// <summary>
        /// For Enter, the base call runs only after the awaited update and Close. This is because
        /// the async void handler returns to WPF at its first await. Other keys reach the base call
        /// right away.
        /// </summary>
        protected override async void OnPreviewKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                if (_viewModel != null)
                {
                    await _viewModel.UpdateExpirationDateAsync();
                }
                else
                {
                    await _formViewModel.UpdateExpirationDateAsync();
                }
                this.Close();
            }
            base.OnPreviewKeyDown(e);
        }


        /// <summary>
        /// Saves the date the same way as Enter does, then closes; the dialog is not closed until
        /// the update finishes.
        /// </summary>
        private async void Button_Click_3(object sender, RoutedEventArgs e)
        {
            if (_viewModel != null)
            {
                await _viewModel.UpdateExpirationDateAsync();
            }
            else
            {
                await _formViewModel.UpdateExpirationDateAsync();
            }
            this.Close();
        }
        #endregion Methods

    }
}
