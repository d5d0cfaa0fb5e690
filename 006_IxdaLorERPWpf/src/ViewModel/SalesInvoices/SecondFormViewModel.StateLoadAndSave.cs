/*
 * Holds the bindable state of a sales-invoice form and the calls that load an invoice from the ERP
 * services and save it. Property setters raise change notifications, and some start extra work:
 * typing a search term starts an item or marketer lookup, and switching the search mode swaps
 * which combo box is shown. LoadAsync prepares a new invoice with the cash customer and the
 * default inventory, while GetSalesInvoiceAsync reloads a saved invoice and copies its header and
 * rows into the form. Save paths capture IdempotentId and go through _services.SafeExcuteAsync;
 * CreateWithCashAsync and CreateWithPaymentMethodAsync return early when that id has changed since
 * capture. BuildInputModel gathers the shared form state into the model that the create, draft and
 * edit calls send.
 */
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Extensions.GeneralExtentions;
using IxdaLor.ERP.Core.Models.AccountingModels.AccountModels;
using IxdaLor.ERP.Core.Models.Enums.BonodAccount;
using IxdaLor.ERP.Core.Models.Enums.ItemDamages;
using IxdaLor.ERP.Core.Models.Inventorys;
using IxdaLor.ERP.Core.Models.SalesInvoice;
using InputModel = IxdaLor.ERP.Core.Models.SalesInvoice.InputModel;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Wpf.Extentions.SalesInvoices;
using IxdaLor.ERP.Wpf.Localization;
using IxdaLor.ERP.Wpf.ViewModel.SalesInvoices.SalesInvoiceDetail;
using System.Collections.ObjectModel;
using TalroNex.MVVM.ViewModel;

namespace IxdaLor.ERP.Wpf.ViewModel.SalesInvoices;

public partial class SecondFormViewModel : NotifyPropertyChanged, IMultiPaymentSource
{
    public event EventHandler? CloseFrom; // نقطة إغلاق الفورم
    public string SearchMarketerAccount
    {
        get => _searchMarketerAccount!;
        set
        {
            _searchMarketerAccount = value;
            OnPropertyChange();
            // Only non-blank text starts a marketer lookup, so clearing the box starts no lookup.
            if (!string.IsNullOrWhiteSpace(SearchMarketerAccount))
            {
                OnSearchMarketerAccountChange();
            }
        }
    }

    public string SearchItemName
    {
        get => _searchItemName!;
        set
        {
            _searchItemName = value;
            OnPropertyChange();
            if (!string.IsNullOrWhiteSpace(SearchItemName))
            {
                // The setter cannot await, so the lookup runs in the background and the callback
                // sets the dropdown's visibility only after the search task has completed.
                AdvancedSearchItemAsync().GetAwaiter().OnCompleted(() =>
                {
                    // An empty result keeps the dropdown hidden whatever the text is.
                    if (ItemRows.Count == 0)
                    {
                        CanDisplayItems = false;
                        return;
                    }

                    // The text is checked again because the user may have cleared the box while
                    // the search was running; in that case the dropdown stays hidden even when
                    // rows came back.
                    if (!string.IsNullOrWhiteSpace(SearchItemName))
                    {
                        CanDisplayItems = true;
                    }
                    else
                    {
                        CanDisplayItems = false;
                    }
                });
            }
            else
            {
                // Blank text clears the previous results at once and starts no search.
                ItemRows!.Clear();
                CanDisplayItems = false;
            }
        }
    }

    public string ItemBarcode
    {
        get => _itemBarcode!;
        set
        {
            _itemBarcode = value;
            OnPropertyChange();
        }
    }

    public ProductSearch SelectedProductSearch
    {
        get => _selectedProductSearch;
        set
        {
            _selectedProductSearch = value;
            // Both modes show one combo and hide the other, then raise CreateInvoiceComplete so
            // listeners can react in the same way whichever mode was picked.
            if (SelectedProductSearch == ProductSearch.ByBarcode)
            {
                CmbBarcodeVisibility = true;
                CmbNameVisibility = false;
                OnCreateInvoiceComplete();
            }
            else
            {
                CmbNameVisibility = true;
                CmbBarcodeVisibility = false;
                OnCreateInvoiceComplete();
            }
        }
    }

    public bool CmbBarcodeVisibility
    {
        get => _cmbBarcodeVisibility;
        set
        {
            _cmbBarcodeVisibility = value;
            OnPropertyChange();
        }
    }

    public bool CmbNameVisibility
    {
        get => _cmbNameVisibility;
        set
        {
            _cmbNameVisibility = value;
            OnPropertyChange();
        }
    }

    public bool CmbOrigenNumberVisibility
    {
        get => _cmbOrigenNumberVisibility;
        set
        {
            _cmbOrigenNumberVisibility = value;
            OnPropertyChange();
        }
    }

    public decimal NewQuantity
    {
        get => _newQuantity;
        set
        {
            _newQuantity = value;
            OnPropertyChange();
        }
    }

    public decimal NewPrice
    {
        get => _newPrice;
        set
        {
            // The stored price is always non-negative: an input of -5 is kept as 5.
            _newPrice = Math.Abs(value);
            OnPropertyChange();
        }
    }

    public decimal NewReduction
    {
        get => _newDiscount;
        set
        {
            _newDiscount = value;
            OnPropertyChange();
        }
    }

    public bool IsWindowEnable
    {
        // The getter depends only on whether a session is active; the setter ignores its value and
        // only raises a notification so bindings read the session state again.
        get => IxdaLorApp.ERPSettingProperty.ActiveSessionId != Guid.Empty;
        set
        {
            OnPropertyChange();
        }
    }

    public bool CanExcute
    {
        get => _canExcute;
        set
        {
            _canExcute = value;
            OnPropertyChange();
        }
    }

    public bool IsEditSalesPrice
    {
        get
        {
            // Each read checks the current user's EditSalesPrice permission, so the value does not
            // depend on what was last assigned.
            return _currentUser.HasPermission(EnumPermission.EditSalesPrice);
        }
        set
        {
            _isEditSalesPrice = value;
        }
    }

    // أحداث تستدعى بعد اكتمال الفاتورة و الفواتير حتى تتمكن الشاشات المستدعية من التفاعل بعد اتمام العملية
    protected virtual void OnPaymentMethodLoaded()
    {
        PaymentMethodLoaded?.Invoke();
    }

    protected virtual void OnRemoveSalesDetailRowComplete()
    {
        RemoveSalesDetailRowComplete?.Invoke();
    }

    protected virtual void OnCreateInvoiceComplete()
    {
        CreateInvoiceComplete?.Invoke();
    }

    protected virtual void OnSelectAndFoucsItemCmb()
    {
        SelectAndFoucsItemCmb?.Invoke();
    }

    protected virtual void OnSelectedItemChanged()
    {
        SelectedItemChange?.Invoke();
    }

    public bool RequireSalesPriceStop
    {
        get
        {
            // True only when the setting requires a sales price and the user lacks the pass
            // permission. For example, with the setting on and the permission held, the result is
            // false.
            return IxdaLorApp.ERPSettingProperty.MandatorySalesPrice && !_currentUser.HasPermission(EnumPermission.PassMandatorySalesPrice);
        }
    }

    public bool IsEditProcess
    {
        get => _isEditProcess;
        set
        {
            _isEditProcess = value;
            OnPropertyChange();
            // These derived properties depend on the edit flag, so they are notified here to make
            // their bindings read them again.
            OnPropertyChange(nameof(VisibilityEditProcess));
            OnPropertyChange(nameof(ShowSplitSalesLineButton));
        }
    }

    public bool VisibilityEditProcess => !IsEditProcess;

    // يتم تحميل العملية هنا إن كانت فاتورة معتمدة أو لا .. حيث ان بعض العوامل مختلفة بين النوعين
    public bool Certified
    {
        get => _certified;
        set
        {
            _certified = value;
            OnPropertyChange();
            // IsDraft and the header text are computed from Certified, so they must be notified
            // whenever it changes.
            OnPropertyChange(nameof(IsDraft));
            OnPropertyChange(nameof(InvoiceHeaderDisplay));
        }
    }

    public bool IsDraft => !Certified;

    public string InvoiceHeaderDisplay
    {
        get
        {
            // A certified invoice with Number 0 still shows the draft header. A certified invoice
            // numbered 15 shows the numbered format filled with 15.
            if (!Certified || Number <= 0)
                return TranslationSource.Instance["InvoiceHeaderDraft"];
            return string.Format(TranslationSource.Instance["InvoiceHeaderNumbered"], Number);
        }
    }

    public bool IsMeasureUnitEditQuantityVisbilty
    {
        get => _isMeasureUnitEditQuantityVisbilty;
        set
        {
            _isMeasureUnitEditQuantityVisbilty = value;
            OnPropertyChange();
            OnPropertyChange(nameof(IsNotMeasureUnitEditQuantityVisbilty));
        }
    }

    public bool IsNotMeasureUnitEditQuantityVisbilty
    {
        // Reads as the inverse of IsMeasureUnitEditQuantityVisbilty. Assigning to it only updates
        // its own field and raises a notification.
        get => !IsMeasureUnitEditQuantityVisbilty!;
        set
        {
            _isNotMeasureUnitEditQuantityVisbilty = value;
            OnPropertyChange();
        }
    }
    /// <summary>
    /// Prepares the form for a new invoice and does nothing when no session is open. The service
    /// handle is disposed when the using block ends, before any form state is set.
    /// </summary>
    public async Task LoadAsync()
    {
        if (!_services.IsSessionOpen())
            return;
        try
        {
            Response<PreLoadModel> response;

            using (var app = await _services.InitializeAsync())
            {
                response = await app.SalesInvoices.LoadAsync();
            }

            if (!response.IsValid)
            {
                _services.DisplayMessage(response);
                return;
            }

            // The customer list starts with only the cash customer, so it becomes the default
            // selection.
            TargetAccounts = new ObservableCollection<CustomerAccountModel>
            {
                response.Model.CashCustomer
            };
            SelectedTargetAccount = TargetAccounts.FirstOrDefault();
            // احتفظ بحساب الدفع الافتراضي
            _defaultPaymentAccountId = response.Model.DefaultPaymentMethod?.Key ?? Guid.Empty;

            Inventories = new ObservableCollection<InvSalesModel>(response.Model.Inventories);
            // Stays null when no inventory is flagged as default.
            SelectedInventory = Inventories
               .Where(i => i.IsDefault)
               .FirstOrDefault();

            SelectedSalesDetail = SalesDetailRows.LastOrDefault();
        }
        catch (Exception exp)
        {
            // Failures are logged, not shown, and the properties already set keep their new
            // values.
            _services.LogError($"SalesInvoice / SecondFormViewModel / LoadAsync", null, exp);
        }

    }

    public async Task GetSalesInvoiceAsync()
    {
        if (!_services.IsSessionOpen())
            return;
        try
        {
            Response<PreLoadModel> loadResponse;
            Response<ExtendOutputModel> response;

            // نستدعي التحميل والاسترجاع ضمن نفس جلسة ERP لتجنب تعدد العمليات غير المرتبطة.
            using (var app = await _services.InitializeAsync())
            {
                loadResponse = await app.SalesInvoices.LoadAsync();
                response = await app.SalesInvoices.GetSalesInvoiceAsync(_salesInvoceId);
            }

            // The preload result is checked first. If either result is invalid, a message is shown
            // and no field of the form is changed.
            if (!loadResponse.IsValid)
            {
                _services.DisplayMessage(loadResponse);
                return;
            }

            if (!response.IsValid)
            {
                _services.DisplayMessage(response);
                return;
            }
            _invoice = response.Model;
            var salesInvoicesModel = response.Model;

            // هل العملية المحملة معتمدة
            Certified = salesInvoicesModel.IsCertified;

            // الرصيد الحالي
            _originalReminder = salesInvoicesModel.IsCertified
                ? salesInvoicesModel.NetValue - salesInvoicesModel.PaidValue
                : 0m;
            // For a certified invoice with net 1000 and paid 600, the original remainder is 400;
            // for a draft it is 0. GetNextAccountBalanceAsync subtracts this remainder when
            // editing the same account.
            _originalReminderAccountId = salesInvoicesModel.SelectedTargetAccount?.AccountId ?? Guid.Empty;

            Inventories = new ObservableCollection<InvSalesModel>(loadResponse.Model.Inventories);
            if (salesInvoicesModel.SelectedInventory != null && salesInvoicesModel.SelectedInventory.Key != Guid.Empty)
            {
                // When the invoice's inventory is missing from the loaded list, a placeholder
                // built from the saved key and name is added so the selection can still show it.
                var invoiceInventory = Inventories.FirstOrDefault(i => i.Id == salesInvoicesModel.SelectedInventory.Key);
                if (invoiceInventory == null)
                {
                    invoiceInventory = new InvSalesModel
                    {
                        Id = salesInvoicesModel.SelectedInventory.Key,
                        Name = salesInvoicesModel.SelectedInventory.Value
                    };
                    Inventories.Add(invoiceInventory);
                }

                SelectedInventory = invoiceInventory;
            }
            else
            {
                SelectedInventory = Inventories.FirstOrDefault(i => i.IsDefault);
            }
            // The preserved inventory remains visible, but editing an existing row should not move it.
            CanChangeInventory = false;
            SelectedType = salesInvoicesModel.SelectedType;
            Date = salesInvoicesModel.Date;
            Note = salesInvoicesModel.Note;
            // The account lists are narrowed to the accounts stored on the invoice until the
            // payment methods are fetched again.
            TargetAccounts = new ObservableCollection<CustomerAccountModel?>
            {
                salesInvoicesModel.SelectedTargetAccount
            };
            PaymentAccounts = new ObservableCollection<KeyValuePair>
            {
                salesInvoicesModel.SelectedPaymentAccount
            };
            SelectedTargetAccount = TargetAccounts.FirstOrDefault();
            // The marketer lists are replaced only when the invoice has a marketer; otherwise
            // their earlier values stay.
            if (salesInvoicesModel.SelectedMarketerAccount != null)
            {
                MarketerAccounts = new ObservableCollection<CustomerAccountModel?>
                {
                    salesInvoicesModel.SelectedMarketerAccount
                };
                SelectedMarketerAccount = MarketerAccounts.FirstOrDefault();
            }
            Number = salesInvoicesModel.Number;
            TotalValue = salesInvoicesModel.TotalValue;
            TotalReduction = salesInvoicesModel.TotalReduction;
            NetValue = salesInvoicesModel.NetValue;
            PaidValue = salesInvoicesModel.PaidValue;

            // Rows are rebuilt with a fresh MeasureUnit pair. A detail without a unit throws here,
            // and the catch logs it, leaving the form partly loaded.
            SalesDetailRows = new ObservableCollection<InputDetailGridRow>
            (
                salesInvoicesModel.InvoiceDetails.Select(sd => new InputDetailGridRow
                {
                    Id = sd.Id,
                    Item = sd.Item,
                    MeasureUnites = sd.MeasureUnites,
                    MeasureUnit = new KeyValuePair { Key = sd.MeasureUnit!.Key, Value = sd.MeasureUnit.Value },
                    Quantity = sd.Quantity,
                    Price = sd.Price,
                    TotalPrice = sd.TotalPrice,
                    Reduction = sd.Reduction,
                    InvoicePercentageReduction = sd.InvoicePercentageReduction,
                    NetValue = sd.NetValue
                }).ToList()
            );

            SelectedSalesDetail = SalesDetailRows.LastOrDefault();
            CalculateInvoiceQuantityTotals();

            var SalesInvoiceDetailReduction = SalesDetailRows.Sum(sd => sd.Reduction);

            // The invoice-level reduction is what remains after the line reductions: a total
            // reduction of 150 with lines summing to 100 gives 50.
            InvoiceReduction = TotalReduction - SalesInvoiceDetailReduction;

            // يتم نسخ القوائم الاساسية كي يتم التعديل عليها عند التعديل في خصائص التحكم فيتم حينها تحديث قوائم العرض
            ClearEditeLists();
        }
        catch (Exception exp)
        {
            _services.LogError($"SalesInvoice / SecondFormViewModel / GetSalesInvoiceAsync ", null, exp);
        }
    }

    /// <summary>
    /// Computes the balance the account would have after this invoice's unpaid remainder. When
    /// editing on the same account, the original remainder is removed first: net 1000, paid 500 and
    /// original 400 give a remainder of 100.
    /// </summary>
    private async Task GetNextAccountBalanceAsync()
    {
        bool isSameAccount = SelectedTargetAccount != null && SelectedTargetAccount.AccountId == _originalReminderAccountId;
        var reminder = NetValue - PaidValue - (IsEditProcess && isSameAccount ? _originalReminder : 0m);
        // Each call takes a new request number, so only the latest call may write NextBalance.
        var request = ++_nextBalanceRequest;
        // When there is no account or nothing is left unpaid, the next balance equals the stored
        // previous balance and no service call is made.
        if (SelectedTargetAccount is null || reminder == 0)
        {
            NextBalance = previousBalance;
            return;
        }

        try
        {
            using var app = await _services.InitializeAsync();
            // The balance is requested through the PurchaseInvoice service, passing the remainder
            // with AccountNature.Debtor.
            var response = await app.PurchaseInvoice.GetNextAccountBalanceAsync(SelectedTargetAccount.AccountId, reminder, AccountNature.Debtor);
            if (!response.IsValid)
            {
                _services.DisplayMessage(response);
                return;
            }

            // A response that arrives after a newer request has started is dropped, so an older
            // lookup finishing late cannot overwrite a newer result.
            if (request != _nextBalanceRequest)
                return;

            NextBalance = response.Model;
        }
        catch (Exception exp)
        {
            _services.LogError($"SalesInvoice / GetNextAccountBalanceAsync ", null, exp);
        }
    }

    private async Task GetAccountBalanceAsync()
    {
        try
        {
            using var app = await _services.InitializeAsync();
            // Needs a selected account; a null account throws and the catch logs it.
            var response = await app.PurchaseInvoice.GetAccountBalanceAsync(SelectedTargetAccount!.AccountId);
            if (!response.IsValid)
            {
                _services.DisplayMessage(response);
                return;
            }
            PreviousBalance = response.Model;
        }
        catch (Exception exp)
        {
            _services.LogError($"SalesInvoice / GetAccountBalanceAsync ", null, exp);
        }
    }

    private async Task SafeCreateWithCashAsync()
    {
        // The id is captured when the action starts and passed on, so the target method can see
        // whether a newer operation has replaced it.
        var idempotentId = IdempotentId;
        await _services.SafeExcuteAsync(CreateWithCashAsync, idempotentId);
    }

    private async Task SafeCreateWithPaymentMethodAsync(Guid paymentMethodId)
    {
        var idempotentId = IdempotentId;
        // In edit mode the same payment method is routed to EditAsync instead of a create.
        if (IsEditProcess)
        {
            await _services.SafeExcuteAsync(EditAsync, idempotentId, paymentMethodId);
        }
        else
        {
            await _services.SafeExcuteAsync(CreateWithPaymentMethodAsync, idempotentId, paymentMethodId);
        }
    }

    private async Task CreateWithCashAsync(Guid idempotentId)
    {
        // A call whose captured id no longer matches is ignored.
        if (idempotentId != IdempotentId)
            return;

        // Cash saving needs an approved treasury account; without one only a message is shown.
        if (_treasuryAccountId != Guid.Empty)
        {
            // Disables further save commands before the save runs.
            CanExcute = false;
            if (IsEditProcess)
            {
                await EditAsync(idempotentId, _treasuryAccountId);
            }
            else
            {
                await CreateAsync(_treasuryAccountId);
            }

        }
        else
        {
            _services.DisplayMessage(Messages.NoApprovedTreasury);
        }
    }

    private async Task CreateWithPaymentMethodAsync(Guid idempotentId, Guid paymentMethodId)
    {
        if (idempotentId != IdempotentId)
            return;

        CanExcute = false;
        await CreateAsync(paymentMethodId);
        // Both completion events are raised after CreateAsync returns.
        OnCreateInvoiceComplete();
        OnRemoveSalesDetailRowComplete();
    }

    // حفظ سريع للفاتورة المسودة تلقائيا
    private async Task AutoDraftAsync()
    {
        if (Certified)
            return;

        // لا يوجد حفظ مبدئي فالأفضل هو كانت فاتورة جديدة أو مسودة جديدة
        if (_salesInvoceId == Guid.Empty)
        {
            await CreateUncertifiedAsync();
        }
        // إن كانت فاتورة مسودة محفوظة مسبقا
        else
        {
            await EditUncertifiedAsync();
        }
    }

    // هذه الدالة تحتوي على اهم الخيارات التي يتم تمريرها للدوال لحفظ الفاتورة في العدل والمسودة
    protected InputModel BuildInputModel(Guid paymentAccountId)
    {
         // Reads SelectedInventory without a null check, so callers must ensure an inventory is
         // selected; CreateUncertifiedAsync checks this before building.
         var model = new InputModel
        {
            Type = SelectedType,
            Date = Date,
            Note = Note,

            // التفاصيل
            TargetAccount = SelectedTargetAccount,
                PaymentAccountId = paymentAccountId,
                InventoryId = SelectedInventory!.Id,
            MarketerAccount = SelectedMarketerAccount,
                UserId = _currentUser.Id,

                TotalValue = TotalValue,
                TotalReduction = TotalReduction,
                NetValue = NetValue,
                PaidValue = PaidValue,
                InvoiceDetails = SalesDetailRows.ToModels(),
                DirectSellingCommission = _directSellingCommission,
                OrdersCommission = _ordersCommission,
                JumletAljumlaCommission = _jumletAljumlaCommission,
                JumlaCommission = _jumlaCommission,
                SectoralCommission = _sectoralCommission,
                SessionId = IxdaLorApp.ERPSettingProperty.ActiveSessionId,
                CommissionCalculationType = (Core.Models.Enums.CommissionCalculationType)IxdaLorApp.ERPSettingProperty.CommissionCalculationType,
                IsCommissionCalculater = IxdaLorApp.ERPSettingProperty.IsCommissionCalculater
            };

        // Payment lines are filled only in multi-payment mode; otherwise Payments keeps the
        // model's default.
        if (IsMultiPaymentMode)
        {
            model.Payments = MultiPayments.Select(p => new PaymentInputModel
            {
                PaymentAccountId = p.PaymentAccountId,
                Value = p.Value
            }).ToList();
        }

        // السماح للنماذج الوراثية باضافة خواصها بدون التأثير على النموذج الأساسي
        ApplyActivityFields(model);
        return model;
    }

    /// <summary>
    /// Empty here; subclasses override it to add their own fields to the model.
    /// </summary>
    protected virtual void ApplyActivityFields(InputModel model)
    {
    }

    /// <summary>
    /// Empty here; a counterpart hook for subclasses to clear their own fields.
    /// </summary>
    protected virtual void ResetActivityFields()
    {
    }

    private async Task CreateUncertifiedAsync()
    {
        #region Validations

        // Incomplete drafts are skipped silently, with no message.
        if (SelectedTargetAccount == null)
            return;
        if (SalesDetailRows.Count == 0)
            return;
        if (SelectedInventory == null)
            return;

        // A reduction larger than the total, such as 120 on 100, is not saved.
        if (TotalReduction > TotalValue)
            return;

        #endregion
        // The draft's payment account is the default payment method if there is one, otherwise the
        // treasury account, otherwise Guid.Empty.
        var reminderAccountId = _defaultPaymentAccountId != Guid.Empty
            ? _defaultPaymentAccountId
            : _treasuryAccountId != Guid.Empty
                ? _treasuryAccountId
                : Guid.Empty;
        // Built before the try block so the catch can log the model that failed.
        var model = BuildInputModel(reminderAccountId);
        try
        {
            CanExcute = false;
            Response<KeyValuePair<int, Guid>> response;
            using (var app = await _services.InitializeAsync())
            {
                response = await app.SalesInvoices.CreateUncertifiedAsync(model);
            }
            if (!response.IsValid)
            {
                _services.DisplayMessage(response);
                return;
            }
            // The number and id are kept so later auto-saves edit this draft instead of creating
            // another.
            Number = response.Model.Key;
            _salesInvoceId = response.Model.Value;
            Certified = false;
        }
        catch (Exception exp)
        {
            var message = exp.InnerException;
            _services.LogError($"SalesInvoice / SecondFormViewModel / CreateUncertifiedAsync", model, exp);
        }
        finally
        {
            // Saving is re-enabled whether the call succeeded, failed or threw.
            CanExcute = true;
        }
    }

    public async Task GetPaymentMethodAsync()
    {
        try
        {
            Response<IEnumerable<KeyValuePair>> response;
            using (var app = await _services.InitializeAsync())
            {
                response = await app.SalesInvoices.GetPaymentMethodAsync();
            }
            if (!response.IsValid)
            {
                _services.DisplayMessage(response);
                return;
            }

            // Replaces the single saved account set during load with the full list, then notifies
            // listeners.
            PaymentAccounts.Replace(response.Model);
            OnPaymentMethodLoaded();

        }
        catch (Exception exp)
        {
            _services.LogError($"SalesInvoice / FormViewModel / GetPaymentMethodAsync", null, exp);
        }
    }

    // جلب وسائل الدفع فقط
    public async Task GetPaymentMethodsOnlyAsync()
    {
        try
        {
            Response<IEnumerable<KeyValuePair>> response;
            using (var app = await _services.InitializeAsync())
            {
                response = await app.SalesInvoices.GetPaymentMethodsOnlyAsync();
            }
            if (!response.IsValid)
            {
                _services.DisplayMessage(response);
                return;
            }

            // Fills PaymentMethodAccounts rather than PaymentAccounts, but raises the same event,
            // so listeners cannot tell which list was loaded.
            PaymentMethodAccounts.Replace(response.Model);
            OnPaymentMethodLoaded();

        }
        catch (Exception exp)
        {
            _services.LogError($"SalesInvoice / SecondFormViewModel / GetPaymentMethodsOnlyAsync", null, exp);
        }
    }

    /// <summary>
    /// Routes the save by invoice state: never saved creates with the payment method, certified
    /// edits the invoice, and a saved draft goes to EditSaveUnCertifiedAsync. All three use the id
    /// captured here.
    /// </summary>
    private async Task SafeEditAsync(Guid paymentMethodId)
    {
        var idempotentId = IdempotentId;
        // فاتورة جديدة لم تحفظ بعد
        if (_salesInvoceId == Guid.Empty)
        {
            await _services.SafeExcuteAsync(CreateWithPaymentMethodAsync, idempotentId, paymentMethodId);
        }
        // تعديل فاتورة معتمدة
        else if (Certified)
        {
            await _services.SafeExcuteAsync(EditAsync, idempotentId, paymentMethodId);

        }
        // تعديل فاتورة مسودة
        else
        {
            await _services.SafeExcuteAsync(EditSaveUnCertifiedAsync, idempotentId, paymentMethodId);
        }
    }
}
