/*
 * Runs the voucher entry form that opens inside a workspace tab, with a FormViewModel as its
 * DataContext. Each of the four constructors creates the view model in its own way. Each one hooks
 * Loaded to a different load step: a new voucher, an existing voucher by id, a new voucher with a
 * preset account, or a voucher built from a session or a claim. The key handlers turn Enter on the
 * combo boxes into a move to the next control. The buttons open account lists and account details
 * as modal dialogs, and they open the voucher list and the counterparty report as tabs. The report
 * tab is reused when one is already open for the same account.
 */
using DotNetKit.Windows.Controls;
using IxdaLor.ERP.Core.Models.AccountingModels.AccountModels;
using IxdaLor.ERP.Core.Models.Enums.BonodAccount;
using IxdaLor.ERP.Core.Models.Enums.Vouchers;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Wpf.Controls;
using IxdaLor.ERP.Wpf.Helpers.Background;
using IxdaLor.ERP.Wpf.Helpers.Tabs;
using IxdaLor.ERP.Wpf.Localization;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.View.DisplayAccounts;
using IxdaLor.ERP.Wpf.View.Supplier.SupplierReport;
using IxdaLor.ERP.Wpf.ViewModel;
using IxdaLor.ERP.Wpf.ViewModel.Account;
using IxdaLor.ERP.Wpf.ViewModel.Vouchers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using AutoCompleteComboBoxSetting = IxdaLor.ERP.Wpf.Controls.AutoCompleteComboBoxSetting;
using Button = System.Windows.Controls.Button;
using TextBox = System.Windows.Controls.TextBox;
using UserControl = System.Windows.Controls.UserControl;

namespace IxdaLor.ERP.Wpf.View.Voucher
{
    /// <summary>
    /// Interaction logic for VoucherForm.xaml
    /// </summary>
    public partial class VoucherForm : UserControl, IWindow
    {
        private readonly FormViewModel? _viewModel;
        /// <summary>
        /// _account and _accountType are set only by the preset-account constructor and are read in
        /// VoucherForm_Loaded.
        /// </summary>
        private readonly CustomModel? _account;
        private readonly AccountType _accountType;
        private readonly ERPServices _service;

        private Guid id;
        private string type;
        VoucherType _voucherType;

        /// <summary>
        /// Creates a form for a new voucher. On Loaded, LoadAsync is started first and focus is set
        /// second, because handlers run in the order they were added. The load is not awaited, so
        /// focus is set right away.
        /// </summary>
        public VoucherForm(VoucherType type)
        {
            InitializeComponent();
            InitVoucherIndexButton(type);
            _service = new ERPServices();
            _viewModel = new FormViewModel(this, type);
            DataContext = _viewModel;
            // Each piece of text typed into the auto-complete box is passed to the view model as
            // SearchTargetAccount.
            AutoCompleter.Setting = new AutoCompleteComboBoxSetting(s =>
    {
        _viewModel.SearchTargetAccount = s;
    });
            // With handledEventsToo set to true, this handler still runs when the combo box has
            // already marked Enter as handled inside its own logic.
            AutoCompleter.AddHandler(PreviewKeyDownEvent, new KeyEventHandler(AutoCompleter_PreviewKeyDown), handledEventsToo: true);
            Loaded += (s, e) => _viewModel.LoadAsync().GetAwaiter();
            Loaded += (s, e) => SetTxtBarcodeFocus();
        }

        /// <summary>
        /// Creates the form to edit an existing voucher. The id goes to the view model, and
        /// LoadEditAsync fetches the voucher on Loaded.
        /// </summary>
        public VoucherForm(Guid id, VoucherType type)
        {
            InitializeComponent();
            InitVoucherIndexButton(type);
            _service = new ERPServices();

            _viewModel = new FormViewModel(id, this, type);
            DataContext = _viewModel;

            AutoCompleter.Setting = new AutoCompleteComboBoxSetting(s =>
    {
        _viewModel.SearchTargetAccount = s;
    });
            AutoCompleter.AddHandler(PreviewKeyDownEvent, new KeyEventHandler(AutoCompleter_PreviewKeyDown), handledEventsToo: true);

            Loaded += (s, e) => _viewModel.LoadEditAsync().GetAwaiter();
            Loaded += (s, e) => SetTxtBarcodeFocus();
        }

        /// <summary>
        /// Creates a new voucher with an account already chosen. Once it is saved, SuccessCreate
        /// closes this tab, because IsCloseAfterCreate is set to true. Only this constructor
        /// subscribes to that event.
        /// </summary>
        public VoucherForm(VoucherType type, CustomModel account, AccountType accountType)
        {
            InitializeComponent();
            InitVoucherIndexButton(type);
            _account = account;
            _accountType = accountType;
            _viewModel = new FormViewModel(this, type);
            DataContext = _viewModel;
            AutoCompleter.Setting = new AutoCompleteComboBoxSetting(s =>
    {
        _viewModel.SearchTargetAccount = s;
    });
            AutoCompleter.AddHandler(PreviewKeyDownEvent, new KeyEventHandler(AutoCompleter_PreviewKeyDown), handledEventsToo: true);

            Loaded += VoucherForm_Loaded;

            _viewModel.IsCloseAfterCreate = true;
            _viewModel.SuccessCreate += _viewModel_SuccessCreate;

        }

        /// <summary>
        /// Builds the voucher from a session id. The fromSession flag picks LoadFromSessionAsync
        /// when true and LoadFromClaimAsync when false.
        /// </summary>
        public VoucherForm(VoucherType type, Guid sessionId, bool fromSession)
        {
            InitializeComponent();
            InitVoucherIndexButton(type);

            _viewModel = new FormViewModel(this, type, sessionId);
            DataContext = _viewModel;
            AutoCompleter.Setting = new AutoCompleteComboBoxSetting(s =>
    {
        _viewModel.SearchTargetAccount = s;
    });
            AutoCompleter.AddHandler(PreviewKeyDownEvent, new KeyEventHandler(AutoCompleter_PreviewKeyDown), handledEventsToo: true);
            if (fromSession)
            {
                Loaded += (s, e) => _viewModel.LoadFromSessionAsync().GetAwaiter();
            }
            else
            {
                Loaded += (s, e) => _viewModel.LoadFromClaimAsync().GetAwaiter();
            }
            Loaded += (s, e) => SetTxtBarcodeFocus();
        }

        /// <summary>
        /// Puts keyboard focus in the value box.
        /// </summary>
        private void SetTxtBarcodeFocus()
        {
            TxtValue.Focus();
        }

        private void InitVoucherIndexButton(VoucherType type)
        {
            // The type is kept so that BtnVoucherIndex_Click can open the list for the same type.
            _voucherType = type;
            // The button names the list it opens, the vouchers of the form's own type.
            BtnVoucherIndex.Content = type == VoucherType.Exchange ? TranslationSource.Instance["ShowPaymentVouchersButton"] : TranslationSource.Instance["ShowReceiptVouchersButton"];
        }

        private void BtnVoucherIndex_Click(object sender, RoutedEventArgs e)
        {
            // Opens the voucher list in a tab keyed "VoucherIndex" and titled with the button's
            // own text, which InitVoucherIndexButton set.
            var userControl = new VoucherIndex(_voucherType);

            var header = BtnVoucherIndex.Content;
            TabHost.Open("VoucherIndex", userControl, (string)(header), true);
        }

        /// <summary>
        /// The load is awaited, so the preset account is added only after LoadAsync has finished. A
        /// Cash or Bank account becomes the selected payment account. For example, if _accountType
        /// is Bank, the account goes into PaymentAccounts as an AccountCustomRow. Any other type
        /// goes into TargetAccounts and becomes the selected target.
        /// </summary>
        private async void VoucherForm_Loaded(object sender, RoutedEventArgs e)
        {
            await _viewModel.LoadAsync();
            if (_accountType == AccountType.Cash || _accountType == AccountType.Bank)
            {
                var selected = new AccountCustomRow()
                {
                    Id = _account.Id,
                    Name = _account.Name,
                    Type = _accountType
                };
                _viewModel.PaymentAccounts.Add(selected);
                _viewModel.SelectedPaymentAccount = selected;
            }
            else
            {
                _viewModel.TargetAccounts.Add(_account);
                _viewModel.SelectedTargetAccount = _account;


            }
        }

        /// <summary>
        /// Closes the tab that hosts this form.
        /// </summary>
        private void _viewModel_SuccessCreate()
        {
            TabHost.CloseHost(this);
        }

        private void AutoCompleter_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Any key other than Enter is left for the combo box to handle as usual.
            if (e.Key != Key.Enter &&
                e.Key != Key.Return)
                return;

            // بعد از اینکه ComboBox عملیات داخلی‌اش تموم شد
            Dispatcher.BeginInvoke(new Action(() =>
    {
        // Queued at Background priority, so it runs after the work the dispatcher already has
        // pending. Wrapped lets focus go from the last control back to the first.
        var tr = new TraversalRequest(FocusNavigationDirection.Next);
        tr.Wrapped = true;
        AutoCompleter.MoveFocus(tr);
    }), System.Windows.Threading.DispatcherPriority.Background);
        }

        private void PaymentAccountCombo_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Enter)
                return;

            // اگر لیست باز است، Enter را برای باز/بستن لیست بگذار
            if (cboAccount.IsDropDownOpen)
                return;

            // Marking the key as handled stops the combo box from acting on Enter any further, and
            // focus moves on instead.
            e.Handled = true;

            var request = new TraversalRequest(FocusNavigationDirection.Next);
            request.Wrapped = true;
            cboAccount.MoveFocus(request);

        }

        private void BankCombo_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Enter)
                return;

            // اگر لیست باز است، Enter را برای باز/بستن لیست بگذار
            if (BankCombo.IsDropDownOpen)
                return;

            // This has the same effect as in PaymentAccountCombo_PreviewKeyDown, but for the bank
            // combo box.
            e.Handled = true;

            var request = new TraversalRequest(FocusNavigationDirection.Next);
            request.Wrapped = true;
            BankCombo.MoveFocus(request);

        }
        /// <summary>
        /// Returns the number, value and discount boxes in that order, through the IWindow
        /// interface.
        /// </summary>
        public List<object> GetControles()
        {
            return new List<object>
            {
                TxtNumber,
                TxtValue,
                TxtDiscount
            };
        }

        private void BtnBank_Click(object sender, RoutedEventArgs e)
        {
            // Shows the account list for this code as a modal dialog with the shared background
            // image. ShowDialog blocks until the dialog is closed.
            var accountWindow = new DisplayAccountsView("10202")
            {
                Background = BackgroundHelper.GetImageBrush()
            };
            accountWindow.ShowDialog();
        }

        private void BtnCash_Click(object sender, RoutedEventArgs e)
        {
            // This works like BtnBank_Click, but with a different account code.
            var accountWindow = new DisplayAccountsView("10201")
            {
                Background = BackgroundHelper.GetImageBrush()
            };
            accountWindow.ShowDialog();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            var button = (System.Windows.Controls.Button)sender;
            // The clicked button's DataContext becomes the selected target, even when it is not a
            // CustomModel. In that case the "as" cast gives null and the select-account message is
            // shown.
            _viewModel.SelectedTargetAccount = button.DataContext as CustomModel;
            if (_viewModel.SelectedTargetAccount != null)
            {
                var accountWindow = new DisplayAccountDetailsView(new KeyValuePair()
                {
                    Key = _viewModel.SelectedTargetAccount.Id,
                    Value = _viewModel.SelectedTargetAccount.Name
                })
                {
                    Background = BackgroundHelper.GetImageBrush()
                };
                accountWindow.ShowDialog();
            }
            else
            {
                _service.DisplayMessage(Messages.SelectAccount);
            }
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            var button = (System.Windows.Controls.Button)sender;
            // This overwrites the selection in the same way as Button_Click.
            _viewModel.SelectedTargetAccount = button.DataContext as CustomModel;
            if (_viewModel.SelectedTargetAccount != null)
            {
                // The tab key holds the account id. For example, an id of G gives
                // "CounterpartyReport:G", so each account can have at most one report tab opened
                // from here.
                var key = $"CounterpartyReport:{_viewModel.SelectedTargetAccount.Id}";

                // چک می‌کنیم تب از قبل باز هست یا نه
                var existingTab = TabPanelViewModel.Current?.WorkspaceTabs
                    .FirstOrDefault(t => t.Key == key);

                if (existingTab != null)
                {
                    // تب موجوده → فقط بیاد جلو، نسازه
                    TabPanelViewModel.Current.SelectedWorkspaceTab = existingTab;
                    return;
                }

                var userControl = new SupplierReportIndex(new KeyValuePair()
                {
                    Key = _viewModel.SelectedTargetAccount.Id,
                    Value = _viewModel.SelectedTargetAccount.Name
                })
                {
                    Background = BackgroundHelper.GetImageBrush()
                };
                // No tab with this key was found, so a new report tab is opened under the
                // translated title.
                TabHost.Open(key, userControl, TranslationSource.Instance["CounterpartyReportTabTitle"], true);
            }
            else
            {
                _service.DisplayMessage(Messages.SelectAccount);
            }
        }
    }
}
