/*
 * Hosts the customer add/edit form as a tab page. The view model receives this control and an id,
 * starts loading once the control is shown, and raises SuccessSave, which closes the hosting tab.
 * GetControles hands the entry boxes to whoever uses the IWindow contract.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using IxdaLor.ERP.Wpf.Helpers.Background;
using IxdaLor.ERP.Wpf.Helpers.Tabs;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.ViewModel.Customer;

namespace IxdaLor.ERP.Wpf.View.Customer
{
    /// <summary>
    /// Interaction logic for CustomerForm.xaml
    /// </summary>
    public partial class CustomerForm : UserControl, IWindow
    {
        private readonly FormViewModel _viewModel;

        /// <summary>
        /// Chains to the id constructor with Guid.Empty. CustomerIndex uses this constructor for
        /// its Add button and the id constructor for Edit.
        /// </summary>
        public CustomerForm() : this(Guid.Empty)
        {
                
        }
        public CustomerForm(Guid editId)
        {
            InitializeComponent();
            _viewModel = new FormViewModel(this, editId);
            _viewModel.SuccessSave += OnSuccessSave;
            DataContext = _viewModel;
            // There are two Loaded handlers. The first starts the view model's loading, and the
            // second puts the caret in the name box.
            Loaded += async (s, e) => _viewModel.LoadAsync();
            Loaded += delegate
            {
                TxtName.Focus();
            };
        }

        private void OnSuccessSave()
        {
            TabHost.CloseHost(this);
        }

        /// <summary>
        /// Lists the seven text boxes this form exposes through IWindow. Any other controls on the
        /// form are not included.
        /// </summary>
        public List<object> GetControles()
        {
            return
            [
                TxtNumber,
                TxtName,
                TxtPhoneNumber,
                TxtSeconPhoneNumber,
                TxtEmail,
                TxtAllowedValue,
                TxtMaximumPaymentPeriod
            ];
        }
    }
}
