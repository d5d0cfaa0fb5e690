/*
 * Form for creating or editing one account transfer, wired to a FormViewModel that holds the data.
 * The code-behind connects the view model to the two account auto-complete combos and closes its
 * tab when the view model reports a successful save. Pressing Enter in either combo moves focus to
 * the next control.
 */
using DotNetKit.Windows.Controls;
using IxdaLor.ERP.Wpf.Controls;
using IxdaLor.ERP.Wpf.Helpers.Tabs;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.ViewModel.AccountTransfers;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace IxdaLor.ERP.Wpf.View.AccountTransfers
{
    /// <summary>
    /// حواله حساب
    /// </summary>
    public partial class AccountTransferForm : UserControl, IWindow
    {
        private readonly FormViewModel _viewModel;

        /// <summary>
        /// Guid.Empty is passed as the edit id when the form is opened without one.
        /// </summary>
        public AccountTransferForm() : this(Guid.Empty) { }

        public AccountTransferForm(Guid editId)
        {
            InitializeComponent();
            _viewModel = new FormViewModel(this, editId);
            _viewModel.SuccessSave += OnSuccessSave;
            DataContext = _viewModel;

            DebitAccountCombo.Setting = new Controls.AutoCompleteComboBoxSetting(s => _viewModel.SearchDebitAccount = s);
            CreditAccountCombo.Setting = new Controls.AutoCompleteComboBoxSetting(s => _viewModel.SearchCreditAccount = s);

            // handledEventsToo lets the Enter handler run even when the combo has already marked
            // the key event handled.
            DebitAccountCombo.AddHandler(PreviewKeyDownEvent, new KeyEventHandler(DebitAccountCombo_PreviewKeyDown), handledEventsToo: true);
            CreditAccountCombo.AddHandler(PreviewKeyDownEvent, new KeyEventHandler(CreditAccountCombo_PreviewKeyDown), handledEventsToo: true);

            // LoadAsync is started but not awaited, so focus goes to TxtValue without waiting for
            // the data.
            Loaded += (s, e) => _viewModel.LoadAsync().GetAwaiter();
            Loaded += (s, e) => TxtValue.Focus();
        }

        private void OnSuccessSave()
        {
            TabHost.CloseHost(this);
        }

        private void DebitAccountCombo_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Enter && e.Key != Key.Return)
                return;
            // Focus is moved at Background priority, after the combo has finished its own handling
            // of the key; Wrapped lets focus go from the last control back to the first.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                var r = new TraversalRequest(FocusNavigationDirection.Next) { Wrapped = true };
                DebitAccountCombo.MoveFocus(r);
            }), DispatcherPriority.Background);
        }

        private void CreditAccountCombo_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Enter && e.Key != Key.Return)
                return;
            Dispatcher.BeginInvoke(new Action(() =>
            {
                var r = new TraversalRequest(FocusNavigationDirection.Next) { Wrapped = true };
                CreditAccountCombo.MoveFocus(r);
            }), DispatcherPriority.Background);
        }

        public List<object> GetControles() => new() { TxtNumber, TxtValue };
    }
}
