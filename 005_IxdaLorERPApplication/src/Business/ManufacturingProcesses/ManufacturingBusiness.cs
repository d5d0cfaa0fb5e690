/*
 * Runs manufacturing processes end to end: raw materials are drawn from inventory lots in expiry
 * order, and manufacturing expenses are posted as vouchers with balanced account lines. Finished
 * products then enter the same inventory as new lots, costed at total cost over total produced
 * base quantity. Create, Update and Delete each check a permission through
 * ManufacturingValidation, then the write guard and department ownership, stage every change on
 * UnitOfWork and call CompleteAsync once at the end. Update and Delete undo earlier effects by
 * returning lot quantities, removing finished lots and movements, and writing reversing account
 * lines found through the vouchers' process-number reference. The remaining methods are
 * permission-checked reads.
 */
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.Business;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.Contracts.Services;
using IxdaLor.ERP.Application.Dtos.Send.ManufacturingProcesses.V1;
using IxdaLor.ERP.Application.Dtos.Send.Wallets.V1;
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Application.Services;
using IxdaLor.ERP.Application.Validations.ManufacturingProcesses;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Entities.AccountingComponent.BonodAccount;
using IxdaLor.ERP.Core.Entities.InventoryDetails;
using IxdaLor.ERP.Core.Entities.ItemComponent;
using IxdaLor.ERP.Core.Entities.ItemComponent.ItemMovements;
using IxdaLor.ERP.Core.Entities.ManufacturingExpenses;
using IxdaLor.ERP.Core.Entities.ManufacturingProcesses;
using IxdaLor.ERP.Core.Entities.Vouchers;
using IxdaLor.ERP.Core.Extensions;
using IxdaLor.ERP.Core.Extensions.Accounts;
using IxdaLor.ERP.Core.Extensions.ManufacturingProcesses;
using IxdaLor.ERP.Core.Models.Enum.ItemMovements;
using IxdaLor.ERP.Core.Models.Enums;
using IxdaLor.ERP.Core.Models.Enums.BonodAccount;
using IxdaLor.ERP.Core.Models.Enums.InventoryDetails;
using IxdaLor.ERP.Core.Models.Enums.ManufacturingProcess;
using IxdaLor.ERP.Core.Models.Enums.PurchaseInvoice;
using IxdaLor.ERP.Core.Models.Enums.Vouchers;
using IxdaLor.ERP.Core.Models.ItemComponent.Item;
using IxdaLor.ERP.Core.Models.ManufacturingProcesses;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Core.Resources;
using CalculateBalanceModel = IxdaLor.ERP.Core.Models.AccountingModels.AccountDetailModels.CalculateBalanceModel;
using InputModel = IxdaLor.ERP.Core.Models.ManufacturingProcesses.InputModel;
using PreloadModel = IxdaLor.ERP.Core.Models.ManufacturingProcesses.PreloadModel;
using OutputModel = IxdaLor.ERP.Core.Models.ManufacturingProcesses.OutputModel;

namespace IxdaLor.ERP.Application.Business.ManufacturingProcesses;

/// <summary>
/// Every write method stages its changes on UnitOfWork and calls CompleteAsync only as its last
/// step, so any early return skips that call. Two user sources are used side by side: _user gives
/// the id used to load the acting user and to stamp events, while CurrentUser gives the branch id
/// written on every movement, voucher and account line.
/// </summary>
public class ManufacturingBusiness : Business, IBusiness.ManufacturingProcesses.IManufacturingBusiness
{
    /// <summary>
    /// Built from the same parameters as the base class. Every public method calls IsCorrectAsync
    /// on it first; when that returns false, the method returns the validation's own Response
    /// unchanged, so the failure text comes from the validator and not from this class.
    /// </summary>
    private readonly ManufacturingValidation _validation;
    /// <summary>
    /// Its Id loads the acting user entity, is stored on the process as the creating or modifying
    /// user, and goes to event persistence; the branch id is read from CurrentUser instead.
    /// </summary>
    private readonly ICurrentUser _user;
    /// <summary>
    /// Optional dependency. When it is null, LoadAsync passes no department to the inventory query,
    /// and IndexAsync leaves the filter's DepartmentId as the caller sent it.
    /// </summary>
    private readonly IDepartmentFilterService? _departmentFilterService;

    /// <summary>
    /// The filter service defaults to null, so callers that do not supply one get unfiltered
    /// inventories and caller-controlled department filtering.
    /// </summary>
    public ManufacturingBusiness(ApplicationParameters parameters, IDepartmentFilterService? departmentFilterService = null) : base(parameters)
    {
        _validation = new ManufacturingValidation(parameters);
        _user = parameters.CurrentUser;
        _departmentFilterService = departmentFilterService;
    }

    /// <summary>
    /// Gathers what a new-process form needs: the inventories, all items as key-value pairs, and
    /// the number the next process would get. Inventories are limited to one department when the
    /// filter service applies; otherwise a null department is passed. The number shown is the last
    /// stored number plus one, for example 41 gives 42; CreateAsync does not read it and asks the
    /// repository for its own number.
    /// </summary>
    public async Task<Response<PreloadModel>> LoadAsync()
    {
        // Loading the form is gated by the add permission, the same permission CreateAsync checks,
        // rather than a view permission.
        if (!await _validation.IsCorrectAsync(EnumPermission.AddManufacturing, fromController: false))
            return _validation.Response;
        // فلترة المخازن حسب DepartmentId إذا كان مطلوباً
        Guid? filterDepartmentId = null;
        // Both conditions must hold for filtering; an absent service or one whose
        // ShouldApplyFilter is false leaves filterDepartmentId null, and that null is passed
        // straight to GetAllByDepartmentIdAsync.
        if (_departmentFilterService != null && _departmentFilterService.ShouldApplyFilter())
        {
            filterDepartmentId = _departmentFilterService.GetFilterDepartmentId();
        }
        var inventories = await UnitOfWork.Inventory.GetAllByDepartmentIdAsync(filterDepartmentId);
        var inventoriesList = inventories.ToList();
        var items = await UnitOfWork.Item.GetAllAsync(AsItem.KeyValuePair);
        var itemsList = items.ToList();

        // Only a preview: the value sent back is this number plus one, while CreateAsync later
        // calls GetNextProcessNumberAsync itself.
        var lastProcessNumber = await UnitOfWork.Manufacturings.GetLastProcessNumberAsync();

        return Response.Success(new PreloadModel
        {
            Inventories = inventoriesList,
            Items = itemsList,
            LastProcessNumber = lastProcessNumber + 1
        });
    }

    /// <summary>
    /// Lists processes matching the filter, projected through AsManufacturing.Model. Listing is
    /// gated by the edit permission. The filter's DepartmentId is rewritten first according to the
    /// department filter service.
    /// </summary>
    public async Task<Response<IEnumerable<OutputModel>>> IndexAsync(FilterModel model)
    {
        if (!await _validation.IsCorrectAsync(EnumPermission.EditManufacturing, fromController: false))
            return _validation.Response;

        // فلترة حسب القسم (DepartmentId)
        if (_departmentFilterService != null && _departmentFilterService.ShouldApplyFilter())
        {
            // When the filter applies, whatever department the caller sent is replaced by the
            // service's department.
            model.DepartmentId = _departmentFilterService.GetFilterDepartmentId();
        }
        else if (_departmentFilterService != null)
        {
            // A present service that does not apply the filter clears DepartmentId, so no
            // department restriction reaches SearchAsync; only when no service was injected does
            // the caller's value pass through unchanged.
            model.DepartmentId = null;
        }

        var manufacturings = await UnitOfWork.Manufacturings.SearchAsync(model, AsManufacturing.Model);
        return Response.Success(manufacturings);
    }

    /// <summary>
    /// Returns one process mapped through ToModel, gated by the edit permission; an unknown id
    /// gives NotFound with a fixed message.
    /// </summary>
    public async Task<Response<OutputModel>> GetByIdAsync(Guid id)
    {
        if (!await _validation.IsCorrectAsync(EnumPermission.EditManufacturing, fromController: false))
            return _validation.Response;

        var manufacturing = await UnitOfWork.Manufacturings.FindAsync(id, true);
        if (manufacturing == null)
            return Response.Fail(ResponseState.NotFound, "عملية التصنيع غير موجودة");

        return Response.Success(manufacturing.ToModel());
    }

    /// <summary>
    /// Creates a process in four stages that must run in this order. Raw materials are drawn from
    /// lots first, because their purchase prices give the raw cost. Expenses are posted next and
    /// added to that cost. Only then is the per-unit cost known, so finished lots can be created.
    /// The process entity is built after all checks, finished details are attached to it, and
    /// everything is added and committed together.
    /// </summary>
    public async Task<Response<KeyValuePair>> CreateAsync(InputModel model)
    {
        // Validates the input model as well as the add permission; the later steps assume it
        // passed.
        if (!await _validation.IsCorrectAsync(model, EnumPermission.AddManufacturing))
            return _validation.Response;

        // The write guard runs after validation; when it blocks, its prepared response is returned
        // as is.
        if (!WriteGuard.CanPerformFinancialOperation(out var guardBlocked))
            return guardBlocked;

        // The user is loaded as an entity because the process, the vouchers and every account line
        // take the User object rather than its id.
        var user = await UnitOfWork.Users.FindAsync(_user.Id);
        if (user == null)
            return Response.Fail(ResponseState.NotFound, Messages.CurrentUserNotFound);

        // التحقق من Inventory و DepartmentId
        var inventory = await UnitOfWork.Inventory.FindAsync(model.InventoryId);
        if (inventory == null)
            return Response.Fail(ResponseState.NotFound, Messages.InventoryNotFound);
        // Ownership is judged on the chosen inventory's department; the same inventory receives
        // the finished lots later.
        if (!WriteGuard.CheckOwnership(inventory.DepartmentId, out var inventoryOwnershipBlocked))
            return inventoryOwnershipBlocked;

        // توليد الرقم تلقائياً
        var number = await UnitOfWork.Manufacturings.GetNextProcessNumberAsync();

        // الخطوة 1: معالجة المواد الخام (النزول بالمخزون)
        var processDetails = new List<ManufacturingDetail>();
        // These lists collect the entities that are added to their repositories only after every
        // check and posting below has passed.
        var itemMovements = new List<ItemMovement>();
        var inventoryDetailsToAdd = new List<InventoryDetail>();
        var inventoryDetailsToUpdate = new List<InventoryDetail>();
        var manufacturingExpenses = new List<ManufacturingExpense>();
        // Vouchers are kept here until the end; their count is also used to number each following
        // expense's voucher.
        var vouchers = new List<Voucher>();
        
        // أولاً: جلب جميع الـ InventoryDetails للمواد الخام المطلوبة قبل معالجتها
        foreach (var detailModel in model.ProcessDetails.Where(d => d.DetailType == DetailType.RawMaterial))
        {
            // Each raw-material line must name an existing item and a measure unit configured for
            // that item; the first failure returns NotFound and ends the whole creation.
            var item = await UnitOfWork.Item.FindAsync(detailModel.ItemId);
            if (item == null)
                return Response.Fail(ResponseState.NotFound, $"الصنف {detailModel.ItemId} غير موجود");

            // The unit's Quantity converts the entered amount to base units. Example: 3 boxes of a
            // unit whose Quantity is 12 give a requiredQuantity of 36, and all lot balances below
            // are compared in those base units.
            var itemMeasureUnit = await UnitOfWork.ItemMeasureUnit.GetItemMeasureUnitByMeasureUnitIdItemId(
                detailModel.ItemMeasureUnitId, detailModel.ItemId);
            
            if (itemMeasureUnit == null)
                return Response.Fail(ResponseState.NotFound, $"وحدة القياس غير موجودة");

            // حساب الكمية المطلوبة بعد التحويل
            var requiredQuantity = detailModel.Quantity * itemMeasureUnit.Quantity;

            // جلب أكثر من مفردة جرد لإدارة FIFO
            var rawMaterialLocations = new List<ManufacturingDetailLocation>();
            // Sums purchase price times quantity drawn from each lot; it becomes the Value of this
            // raw material's item movement.
            decimal totalItemMovementValue = 0;

            // جلب جميع كميات الصنف المتاحة في المخزن المحدد
            var inventoryDetails = await UnitOfWork.InventoryDetails.GetByItemId(model.InventoryId, detailModel.ItemId);

            // التحقق من توفر الكمية الكافية أولاً
            var totalAvailableQuantity = inventoryDetails.Sum(id => id.AvailableQuantity);
            // The total counts every lot of the item in the chosen inventory. If the total is
            // short, the method fails here before any lot is touched, and the message reports both
            // the available and the required base quantities.
            if (totalAvailableQuantity < requiredQuantity)
                return Response.Fail(ResponseState.BadRequest,
                    $"الكمية المتاحة غير كافية للصنف {itemMeasureUnit.Item.Name} في المخزن المحدد. المتاح: {totalAvailableQuantity}, المطلوب: {requiredQuantity}");

            // إدارة FIFO: الأقدم أولاً
            var availableDetails = inventoryDetails
                .Where(id => id.AvailableQuantity > 0)
                .OrderByDescending(id => id.ItemExpiryDate.HasValue)
                .ThenBy(id => id.ItemExpiryDate)
                .ToList();
            
            // Draw order comes from the sort above: lots with an expiry date first, earliest
            // expiry first, then lots without one. Example: need 10, lot A has 4 (earlier expiry),
            // lot B has 8 (later expiry), lot C has 5 (no expiry). A gives 4, leaving 6; B gives 6
            // and the loop breaks; C is untouched.
            decimal remainingQuantity = requiredQuantity;
            // Draw index stored on each location, counting 1, 2, … in the order lots are used.
            var locationIndex = 0;
            
            foreach (var inventoryDetail in availableDetails)
            {
                // Also covers a zero requirement: with requiredQuantity 0 no lot is drawn and the
                // location list stays empty.
                if (remainingQuantity <= 0) break;
                
                locationIndex++;
                
                decimal quantityToUse;
                
                // A lot that covers the rest ends the loop; a smaller lot is drained fully and the
                // loop moves on to the next one.
                if (inventoryDetail.AvailableQuantity >= remainingQuantity)
                {
                    // هذه المفردة تكفي لإكمال الطلب
                    quantityToUse = remainingQuantity;
                    // The lot's balance is lowered on the lot entity itself, before the process
                    // exists; if a later check returns early, CompleteAsync is never reached.
                    inventoryDetail.DecrementQuantity(quantityToUse);
                    inventoryDetailsToUpdate.Add(inventoryDetail);
                    
                    // The location has no owning detail yet (null); it records the lot, the
                    // quantity taken and the draw index, and UpdateAsync and DeleteAsync later
                    // return exactly these quantities.
                    rawMaterialLocations.Add(new ManufacturingDetailLocation(
                        null, inventoryDetail, quantityToUse, locationIndex));
                    
                    // Example: taking 6 units from a lot priced 2.50 adds 15.00 to the movement
                    // value.
                    totalItemMovementValue += inventoryDetail.PurchasePrice * quantityToUse;
                    remainingQuantity = 0;
                    break;
                }
                else if (inventoryDetail.AvailableQuantity > 0)
                {
                    // استخدام كامل المتاح من هذه المفردة وننتقل للتالية
                    quantityToUse = inventoryDetail.AvailableQuantity;
                    inventoryDetail.DecrementQuantity(quantityToUse);
                    inventoryDetailsToUpdate.Add(inventoryDetail);
                    
                    rawMaterialLocations.Add(new ManufacturingDetailLocation(
                        null, inventoryDetail, quantityToUse, locationIndex));
                    
                    totalItemMovementValue += inventoryDetail.PurchasePrice * quantityToUse;
                    remainingQuantity -= quantityToUse;
                }
            }
            
            // التحقق النهائي من توفر الكمية الكافية
            if (remainingQuantity > 0)
                return Response.Fail(ResponseState.BadRequest, 
                    $"الكمية المتاحة غير كافية للصنف {itemMeasureUnit.Item.Name}. المتبقي: {remainingQuantity}");

            // إنشاء بند العملية مع المواقع
            var processDetail = new ManufacturingDetail(null, itemMeasureUnit, detailModel.Quantity, 
                DetailType.RawMaterial, detailModel.SourceInventoryDetailId, rawMaterialLocations);
            
            // The detail keeps the entered quantity in the chosen unit, the client's
            // SourceInventoryDetailId and the lot draws. Its movement is tagged with the process
            // number, so UpdateAsync and DeleteAsync can find it again by movement type, number
            // and measure unit.
            processDetails.Add(processDetail);

            // إضافة حركة الصنف (ItemMovement) لكل مادة خام
            // ItemMovement تقيس الكمية في وحدة القياس المختارة (detailModel.Quantity)
            // أما كميات المفردات (InventoryDetails) فتقاس في الوحدة الأساسية (requiredQuantity) — متسقة مع السلوك الحالي
            // totalItemMovementValue محسوب من سعر الشراء للمفردات
            itemMovements.Add(new ItemMovement(
                itemMeasureUnit,                    // ItemMeasureUnit: الوحدة المختارة
                detailModel.Quantity,               // Quantity: الكمية في الوحدة المختارة
                "عملية تصنيع",                      // Note
                ItemMovementType.Damage,       // MovementType: خصم كحركة تصنيع (رقم 6)
                number,   // OperationTransactionId
                totalItemMovementValue,             // Value: محسوب من سعر الشراء للمفردات
                CurrentUser.CurrentBranchId!.Value  // BranchId (required)
            ));
        }

        // حساب تكلفة المواد الخام
        decimal totalRawMaterialCost = 0;

        // حساب الكمية المنتجة من المنتجات التامة لتوزيع تكلفة المصاريف
        decimal totalFinishedQuantity = 0;
        // Raw cost is recomputed from the stored draws, so for details with draws it equals the
        // sum of their movement values. The other branch prices the whole converted quantity at a
        // single source lot's purchase price; it runs only for a detail with no draws that names a
        // source lot, as happens when the quantity is zero.
        foreach (var processDetail in processDetails.Where(d => d.DetailType == DetailType.RawMaterial))
        {
            if (processDetail.RawMaterialLocations?.Any() == true)
            {
                // حساب التكلفة من المفردات المجزأة
                foreach (var location in processDetail.RawMaterialLocations!)
                {
                    // Adds price times drawn quantity; for example 4 units at 3.00 add 12.00.
                    var usedQuantity = location.InventoryDetail.PurchasePrice * location.Quantity;
                    totalRawMaterialCost += usedQuantity;
                }
            }
            else if (processDetail.SourceInventoryDetailId.HasValue)
            {
                // طريقة قديمة (للتوافق مع البيانات القديمة)
                var inventoryDetail = await UnitOfWork.InventoryDetails.FindAsync(processDetail.SourceInventoryDetailId.Value);
                // A source lot that cannot be found adds nothing to the cost instead of failing
                // the creation.
                if (inventoryDetail != null)
                {
                    // حساب التكلفة الفعلية للمواد الخام
                    var requiredQuantity = processDetail.Quantity * processDetail.ItemMeasureUnit.Quantity;
                    var usedQuantity = inventoryDetail.PurchasePrice * requiredQuantity;
                    totalRawMaterialCost += usedQuantity;
                }
            }
        }

        // حساب الكمية المنتجة من المنتجات التامة لتوزيع تكلفة المصاريف
        foreach (var detailModel in model.ProcessDetails.Where(d => d.DetailType == DetailType.FinishedProduct))
        {
            // Finished quantities are summed in base units over every finished line, whatever the
            // item; a line whose unit is not found is skipped here, while the later
            // finished-product loop returns NotFound for it.
            var finishedItemMeasureUnit = await UnitOfWork.ItemMeasureUnit.GetItemMeasureUnitByMeasureUnitIdItemId(detailModel.ItemMeasureUnitId, detailModel.ItemId);
            if (finishedItemMeasureUnit != null)
            {
                totalFinishedQuantity += detailModel.Quantity * finishedItemMeasureUnit.Quantity;
            }
        }

        // الخطوة 2: إضافة المصاريف (إن وجدت)
        decimal totalManufacturingExpenses = 0;
        // Each expense is validated, recorded, and immediately posted as one voucher plus up to
        // three account lines: a debit on the expense account, a credit on the target account for
        // an unpaid delayed remainder, and a credit on the payment account for the paid part.
        foreach (var manufacturingExpenseModel in model.ManufacturingExpenses)
        {
            // Expense and payment method are looked up by the Key of their key-value pairs; either
            // one missing returns NotFound.
            var expense = await UnitOfWork.Expenses.FindAsync(manufacturingExpenseModel.Expense.Key);
            if (expense == null)
                return Response.Fail(ResponseState.NotFound, Messages.ExpenseNotFound);

            var paymentAccount = await UnitOfWork.Accounts.FindAsync(manufacturingExpenseModel.PaymentMethod.Key);
            if (paymentAccount == null)
                return Response.Fail(ResponseState.NotFound, "طريقة الدفع غير موجودة");

            // تحقق من نوع الدفع والمبلغ المدفوع
            if (manufacturingExpenseModel.PaymentType == PaymentType.cash)
            {
                // في حالة الدفع العاجل: يجب دفع كامل المبلغ (PaidValue == Value)
                if (manufacturingExpenseModel.PaidValue != manufacturingExpenseModel.Value)
                    return Response.Fail(ResponseState.BadRequest, "في حالة الدفع العاجل، يجب أن يكون المبلغ المدفوع مساوياً للقيمة الكاملة");
            }
            else if (manufacturingExpenseModel.PaymentType == PaymentType.Delayed)
            {
                // في حالة الدفع الأجل: يجب وجود حساب مستهدف (TargetAccount)
                if (manufacturingExpenseModel.TargetAccount == null || manufacturingExpenseModel.TargetAccount.Key == Guid.Empty)
                    return Response.Fail(ResponseState.BadRequest, "في حالة الدفع الأجل، يجب تحديد الحساب المستهدف");

                // قد يكون المبلغ المدفوع (PaidValue) أقل من المبلغ الكلي (Value)
                if (manufacturingExpenseModel.PaidValue > manufacturingExpenseModel.Value)
                    return Response.Fail(ResponseState.BadRequest, "المبلغ المدفوع لا يمكن أن يكون أكبر من القيمة الكاملة");

            }

            // جلب الحساب المستهدف إذا كان موجوداً
            Account? targetAccount = null;
            // Only delayed payments load a target account; for cash the target stays null even if
            // the client sent one. Payment types other than cash and delayed pass the checks above
            // with no rule on PaidValue.
            if (manufacturingExpenseModel.PaymentType == PaymentType.Delayed && manufacturingExpenseModel.TargetAccount != null)
            {
                targetAccount = await UnitOfWork.Accounts.FindAsync(manufacturingExpenseModel.TargetAccount.Key);
                if (targetAccount == null)
                    return Response.Fail(ResponseState.NotFound, "الحساب المستهدف غير موجود");
            }

            var newManufacturingExpense = new ManufacturingExpense(
                expense,
                manufacturingExpenseModel.Value,
                manufacturingExpenseModel.PaymentType,
                paymentAccount,
                manufacturingExpenseModel.PaidValue,
                targetAccount
            );
            
            manufacturingExpenses.Add(newManufacturingExpense);
            // The full Value is added to the cost, not PaidValue, so the unpaid part of a delayed
            // expense still raises the finished products' cost.
            totalManufacturingExpenses += manufacturingExpenseModel.Value;

            // تسجيل الحركات في دفتر اليومية
            // 1. حساب المصروف الرئيسي (الجانب المدين): Debtor
            // في حالة الدفع الأجل: إذا كان هناك حساب مستهدف محدد، نضرب المصروف في حسابه؛ وإلا نضربه في حساب المصروف الرئيسي
            var expensesAccount = await UnitOfWork.Accounts.FindAsync(expense.AccountId);
            // The expense's own account is always debited the full value here, even when the
            // voucher names the target account as its debit side. CalculateNewBalance returns the
            // balance after this posting, and it is stored on both the voucher and the account
            // line.
            var mainAccountData = new CalculateBalanceModel
            {
                AccountId = expensesAccount!.Id,
                ProcessType = AccountNature.Debtor,
                Value = newManufacturingExpense.Value
            };
            var newBalance = await UnitOfWork.AccountDetails.CalculateNewBalance(mainAccountData);
            
            // حفظ حركة الحساب الرئيسي
            // The vouchers of the earlier expenses are saved with the process, so they are not in
            // the table yet and their numbers are counted here.
            var mainVoucherNumber = await UnitOfWork.Vouchers.GetMaxNumberAsync(VoucherType.Exchange) + vouchers.Count;
            // في حالة الدفع الأجل مع حساب مستهدف: نضرب المصروف في الحساب المستهدف
            var debitAccount = manufacturingExpenseModel.PaymentType == PaymentType.Delayed && targetAccount != null 
                ? targetAccount 
                : expensesAccount;
            
            // Dated with the clock (DateTime.Now) while the account lines use model.Date;
            // UpdateAsync and DeleteAsync look vouchers up by the process's save day, which relies
            // on this clock date. OperationRefrence holds the process number as text, the key
            // those methods match on. Example of numbering: if GetMaxNumberAsync returns 50, the
            // first, second and third expenses get 50, 51 and 52.
            var mainVoucher = new Voucher(
                mainVoucherNumber,
                VoucherType.Exchange,
                DateTime.Now,
                newManufacturingExpense.Value,          // Debtor (كامل القيمة)
                newManufacturingExpense.PaidValue,      // Paid (المبلغ المدفوع)
                decimal.Zero,                           // Creditor (0 للمدين)
                null,                                    // ReceiverName
                newBalance,                              // Balance
                null,                                    // Note
                null,                                    // ReceiptNumber
                debitAccount,                             // PaymentAccount (الحساب المدين - إما المصروف أو الحساب المستهدف)
                paymentAccount,                          // TargetAccount (حساب الدفع/الخزينة)
                user,                                    // User
                null,                                     // Bank
                OperationType.ExchangeVoucher,           // OperationType
                number.ToString(),     // OperationRefrence
                CurrentUser.CurrentBranchId!.Value
            );

            vouchers.Add(mainVoucher);

            // AccountDetail لحساب المصروف الرئيسي (الجانب المدين)
            // حفظ في AccountDetails - نظام دفتر اليومية المزدوج
            var expenseWallet = await UnitOfWork.WalletResolver
                .EnsureDenarWalletAsync(expensesAccount, CancellationToken.None);
            // The line's own number comes from GetMaxNumber for that account, while
            // OperationNumber ties it to the voucher; UpdateAsync and DeleteAsync find the line
            // again by voucher number and date.
            var expenseAccountDetail = new AccountDetail(
                await UnitOfWork.AccountDetails.GetMaxNumber(expensesAccount.Id),           // VoucherNumber
                newManufacturingExpense.Value,        // Debtor (كامل القيمة)
                decimal.Zero,                          // Creditor (0 للمدين)
                "مصروف عملية تصنيع رقم " + number.ToString(), // Note
                OperationType.ExchangeVoucher,        // OperationType
                mainVoucherNumber,                     // OperationNumber (رقم السند)
                newBalance,                             // NewBalance
                expensesAccount,                        // Account (الحساب المدين)
                user,                                   // User
                CurrentUser.CurrentBranchId!.Value,
                model.Date                              // Date (تاريخ العملية)
            );
            // Every line is attached to the wallet returned by EnsureDenarWalletAsync for its
            // account, and that wallet is also what gets published.
            expenseAccountDetail.SetWalletId(expenseWallet.Id);
            // A line with no department takes the current branch id as its department.
            if (!expenseAccountDetail.DepartmentId.HasValue)
                expenseAccountDetail.SetDepartmentId(CurrentUser.CurrentBranchId!.Value);
            await UnitOfWork.AccountDetails.AddAsync(expenseAccountDetail);
            // The line is added to the unit of work in every case; the wallet transaction is
            // published only when event sourcing is enabled.
            if (UnitOfWork.IsEventSourcingEnabled)
                await WalletTransactionPublisher.PublishTransactionAsync(expenseAccountDetail, expenseWallet, CurrentUser, UnitOfWork);

            // 2. حسابات أخرى (الجانب الدائن): Creditor
            if (manufacturingExpenseModel.PaymentType == PaymentType.Delayed && targetAccount != null)
            {
                // دفع أجل: سجل الدين في الحساب المستهدف
                var totalDebt = newManufacturingExpense.Value - newManufacturingExpense.PaidValue;
                // Delayed example: Value 1000 with PaidValue 400 credits the target account 600
                // here, and the payment account 400 below, balancing the 1000 debit. A fully paid
                // delayed expense writes no target line.
                if (totalDebt > 0)
                {
                    var targetAccountData = new CalculateBalanceModel
                    {
                        AccountId = targetAccount.Id,
                        ProcessType = AccountNature.Creditor,
                        Value = totalDebt
                    };
                    var targetNewBalance = await UnitOfWork.AccountDetails.CalculateNewBalance(targetAccountData);
                    
                    var targetWallet = await UnitOfWork.WalletResolver
                        .EnsureDenarWalletAsync(targetAccount, CancellationToken.None);
                    // UpdateAsync finds this line by the remaining-due wording in its note, so
                    // that text is part of the later lookup.
                    var targetDetail = new AccountDetail(
                        await UnitOfWork.AccountDetails.GetMaxNumber(targetAccount.Id),  // VoucherNumber
                        decimal.Zero,                                  // Debtor (0 للدائن)
                        totalDebt,                                     // Creditor (الدين)
                        $"باقي مستحق - مصروف عملية تصنيع رقم {number}",  // Note
                        OperationType.ExchangeVoucher,                // OperationType
                        mainVoucherNumber,                             // OperationNumber (رقم السند)
                        targetNewBalance,                               // NewBalance
                        targetAccount,                                  // Account
                        user,                                           // User
                        CurrentUser.CurrentBranchId!.Value,
                        model.Date                                      // Date (تاريخ العملية)
                    );
                    targetDetail.SetWalletId(targetWallet.Id);
                    if (!targetDetail.DepartmentId.HasValue)
                        targetDetail.SetDepartmentId(CurrentUser.CurrentBranchId!.Value);
                    await UnitOfWork.AccountDetails.AddAsync(targetDetail);
                    if (UnitOfWork.IsEventSourcingEnabled)
                        await WalletTransactionPublisher.PublishTransactionAsync(targetDetail, targetWallet, CurrentUser, UnitOfWork);
                }
            }

            // Cash example: Value 500 with PaidValue 500 credits the payment account 500. An
            // expense with nothing paid writes no payment line.
            if (newManufacturingExpense.PaidValue > 0)
            {
                var paymentAccountData = new CalculateBalanceModel
                {
                    AccountId = paymentAccount.Id,
                    ProcessType = AccountNature.Creditor,
                    Value = newManufacturingExpense.PaidValue
                };
                var paymentNewBalance = await UnitOfWork.AccountDetails.CalculateNewBalance(paymentAccountData);

                var paymentWallet = await UnitOfWork.WalletResolver
                    .EnsureDenarWalletAsync(paymentAccount, CancellationToken.None);
                // The note ends with the process-number suffix that UpdateAsync and DeleteAsync
                // match with EndsWith; changing its wording changes what those lookups find.
                var paymentDetail = new AccountDetail(
                    await UnitOfWork.AccountDetails.GetMaxNumber(paymentAccount.Id),  // VoucherNumber
                    decimal.Zero,                                 // Debtor (0 للدائن)
                    newManufacturingExpense.PaidValue,            // Creditor (المبلغ المدفوع)
                    "دفع - مصروف عملية تصنيع رقم " + number.ToString(), // Note
                    OperationType.ExchangeVoucher,                 // OperationType
                    mainVoucherNumber,                            // OperationNumber (رقم السند)
                    paymentNewBalance,                            // NewBalance
                    paymentAccount,                               // Account
                    user,                                         // User
                    CurrentUser.CurrentBranchId!.Value,
                    model.Date                                   // Date (تاريخ العملية)
                );
                paymentDetail.SetWalletId(paymentWallet.Id);
                if (!paymentDetail.DepartmentId.HasValue)
                    paymentDetail.SetDepartmentId(CurrentUser.CurrentBranchId!.Value);
                await UnitOfWork.AccountDetails.AddAsync(paymentDetail);
                if (UnitOfWork.IsEventSourcingEnabled)
                    await WalletTransactionPublisher.PublishTransactionAsync(paymentDetail, paymentWallet, CurrentUser, UnitOfWork);
            }
        }

        // الخطوة 3: حساب التكلفة الفعلية
        var totalCost = totalRawMaterialCost + totalManufacturingExpenses;
        // Example: raw cost 300 plus expenses 100 gives 400; two finished boxes of 10 base units
        // each give 20, so each base unit costs 20. A finished total of zero gives 0 instead of
        // dividing by zero.
        var actualCostPerUnit = totalFinishedQuantity > 0 ? totalCost / totalFinishedQuantity : 0;

        // الخطوة 4: معالجة المنتجات التامة (الصعود بالمخزن)
        var finishedProductData = new List<(List<InventoryDetail> inventoryDetailsList, ManufacturingDetailInputModel detailModel)>();
        // Every finished line gets the same per-unit cost, whatever its item. A missing item or
        // unit here returns NotFound after expense lines were already added to the unit of work;
        // CompleteAsync is not reached.
        foreach (var detailModel in model.ProcessDetails.Where(d => d.DetailType == DetailType.FinishedProduct))
        {
            var item = await UnitOfWork.Item.FindAsync(detailModel.ItemId);
            if (item == null)
                return Response.Fail(ResponseState.NotFound, $"الصنف {detailModel.ItemId} غير موجود");

            var itemMeasureUnit = await UnitOfWork.ItemMeasureUnit.GetItemMeasureUnitByMeasureUnitIdItemId(
                detailModel.ItemMeasureUnitId, detailModel.ItemId);
            
            if (itemMeasureUnit == null)
                return Response.Fail(ResponseState.NotFound, $"وحدة القياس غير موجودة");

            // حساب الكمية المنتجة بعد التحويل
            var producedQuantity = detailModel.Quantity * itemMeasureUnit.Quantity;

            // إعادة إضافة المنتج النهائي إلى المخزن - طبقة مفردة واحدة
            // إنشاء InventoryDetail جديد للمنتج النهائي
            var inventoryDetail = new InventoryDetail(
                inventory,
                item.Id,
                producedQuantity,
                actualCostPerUnit,
                decimal.Zero,
                null,
                ItemState.NotGood,
                decimal.Zero,
                InventorySource.Manufacturing,
                null
            );
            // One new lot per finished line, placed in the process's inventory, holding
            // producedQuantity in base units and priced at the per-unit cost; the other arguments
            // are fixed, including ItemState.NotGood and InventorySource.Manufacturing.
            inventoryDetailsToAdd.Add(inventoryDetail);
            // The lot is kept with its input line so the finished detail can be built and linked
            // once the process entity exists.
            finishedProductData.Add((new List<InventoryDetail> { inventoryDetail }, detailModel));

            // إضافة حركة الصنف (ItemMovement) للمنتج التام
            // ItemMovement تقيس الكمية في وحدة القياس المختارة (detailModel.Quantity)
            // أما كمية المفردة (InventoryDetail.AvailableQuantity) فتقاس في الوحدة الأساسية (producedQuantity) — متسقة مع السلوك الحالي
            itemMovements.Add(new ItemMovement(
                itemMeasureUnit,                           // ItemMeasureUnit: الوحدة المختارة
                detailModel.Quantity,                      // Quantity: الكمية في الوحدة المختارة
                "عملية تصنيع",                             // Note
                ItemMovementType.PurchaseBill,             // MovementType: إضافة إلى المخزن (رقم 2)
                number,          // OperationTransactionId
                actualCostPerUnit * producedQuantity,      // Value: التكلفة حسب كمية المفردة
                CurrentUser.CurrentBranchId!.Value         // BranchId (required)
            ));
        }

        // الحالة الافتراضية عند عدم تحديدها: مكتملة
        var status = model.Status == ProcessStatus.Draft ? ProcessStatus.Completed : model.Status;
        // An input Status of Draft is replaced by Completed, so a new process is never stored as a
        // draft; other statuses pass through. The constructor receives processDetails, which at
        // this point holds only raw-material details.
        var manufacturing = new Manufacturing(
                user,
                inventory,
                number,
                model.Date,
                model.Note,
                status,
                processDetails,
                _user.Id
            );

        await UnitOfWork.Manufacturings.AddAsync(manufacturing);

        // Finished details need the manufacturing as their owner, so they are built only after
        // AddAsync and appended to processDetails, the list already passed to the constructor.
        foreach (var (inventoryDetailsList, detailModel) in finishedProductData)
        {
            var item = await UnitOfWork.Item.FindAsync(detailModel.ItemId);
            var itemMeasureUnit = await UnitOfWork.ItemMeasureUnit.GetItemMeasureUnitByMeasureUnitIdItemId(
                detailModel.ItemMeasureUnitId, detailModel.ItemId);
                
            // The null-forgiving unit relies on the earlier finished-product loop, which returned
            // NotFound for any line whose unit was missing.
            var processDetail = new ManufacturingDetail(
                manufacturing, 
                itemMeasureUnit!, 
                detailModel.Quantity, 
                DetailType.FinishedProduct, 
                inventoryDetailsList);
            processDetails.Add(processDetail);

            // ربط InventoryDetails بـ ManufacturingDetail (المنتجات التامة)
            foreach (var inventoryDetail in inventoryDetailsList)
            {
                // Links each new lot back to its finished detail; UpdateAsync and DeleteAsync
                // reach these lots through the detail's InventoryDetails.
                inventoryDetail.LinkToManufacturingDetail(processDetail);
            }
        }

        foreach (var manufacturingExpense in manufacturingExpenses)
        {
            // Expenses were built before the process existed; they get their owner here, before
            // they are added.
            manufacturingExpense.SetManufacturing(manufacturing);
        }

        // Expenses, vouchers and the new lots are added before the movements are stamped, and the
        // movements are added last.
        await UnitOfWork.ManufacturingExpenses.AddRangeAsync(manufacturingExpenses);
        await UnitOfWork.Vouchers.AddRangeAsync(vouchers);
        await UnitOfWork.InventoryDetails.AddRangeAsync(inventoryDetailsToAdd);
        // StampAsync receives the movements together with the InventoryDetails repository, after
        // the new finished lots were added to it.
        await ItemMovementBalanceStamper.StampAsync(itemMovements, UnitOfWork.InventoryDetails);
        await UnitOfWork.ItemMovements.AddRangeAsync(itemMovements);
        // The created event is persisted with sequence 1 and the entity's sequence is set to
        // match; UpdateAsync and DeleteAsync then persist with NextSequence.
        await EventPersistenceExtensions.PersistAsync(ManufacturingDtoExtensions.ToCreatedDto(manufacturing), manufacturing.Id, 1L, _user, UnitOfWork, null);
        manufacturing.SetSequence(1);
        // The single commit for everything staged above: lot balances, lines, vouchers, lots,
        // movements, the process and its event.
        await UnitOfWork.CompleteAsync();

        // Key is Guid.Empty rather than the new process id; the caller gets only a message
        // carrying the number.
        return Response.Success(new KeyValuePair { Key = Guid.Empty, Value = $"تم إنشاء عملية التصنيع رقم {number} بنجاح" });
    }

    /// <summary>
    /// Rebuilds an existing process in place. It first undoes the stored process's stock effects
    /// and expense postings, then applies the input the way CreateAsync does, and finally replaces
    /// the details through Modify. It uses the add permission, like CreateAsync, and commits once
    /// at the end.
    /// </summary>
    public async Task<Response<KeyValuePair>> UpdateAsync(Guid id, InputModel model)
    {
        if (!await _validation.IsCorrectAsync(model, EnumPermission.AddManufacturing))
            return _validation.Response;

        if (!WriteGuard.CanPerformFinancialOperation(out var guardBlocked))
            return guardBlocked;

        var process = await UnitOfWork.Manufacturings.FindAsync(id, true);
        if (process == null)
            return Response.Fail(ResponseState.NotFound, "عملية التصنيع غير موجودة");
        // Ownership is checked on the stored process's inventory; a null Inventory passes a null
        // department to the guard.
        if (!WriteGuard.CheckOwnership(process.Inventory?.DepartmentId, out var processOwnershipBlocked))
            return processOwnershipBlocked;

        var user = await UnitOfWork.Users.FindAsync(_user.Id);
        if (user == null)
            return Response.Fail(ResponseState.NotFound, Messages.CurrentUserNotFound);

        // التحقق من Inventory و DepartmentId
        var inventory = await UnitOfWork.Inventory.FindAsync(model.InventoryId);
        if (inventory == null)
            return Response.Fail(ResponseState.NotFound, Messages.InventoryNotFound);
        // The new inventory must pass its own ownership check, so moving a process to another
        // inventory needs both departments to be accepted.
        if (!WriteGuard.CheckOwnership(inventory.DepartmentId, out var inventoryOwnershipBlocked))
            return inventoryOwnershipBlocked;

        // الخطوة 1: حساب الكميات القديمة وإرجاعها للمخزن
        var inventoryDetailsToUpdate = new List<InventoryDetail>();
        // Snapshot taken before ProcessDetails is cleared later, so the old details stay available
        // for the reversal steps.
        var oldProcessDetails = process.ProcessDetails.ToList();
        
        // Raw materials go back to exactly the lots and quantities recorded in their draws; a
        // detail without draws returns its converted quantity to its single source lot, if that
        // lot still exists.
        foreach (var processDetail in oldProcessDetails.Where(d => d.DetailType == DetailType.RawMaterial))
        {
            // إذا كان هناك تسجيل تفصيلي للمواقع
            if (processDetail.RawMaterialLocations?.Any() == true)
            {
                foreach (var location in processDetail.RawMaterialLocations)
                {
                    // Example: a draw of 6 from lot B raises lot B's available quantity by 6.
                    location.InventoryDetail.InecrementQuantity(location.Quantity);
                    inventoryDetailsToUpdate.Add(location.InventoryDetail);
                }
            }
            else if (processDetail.SourceInventoryDetailId.HasValue)
            {
                // طريقة قديمة (للتوافق مع البيانات القديمة)
                var inventoryDetail = await UnitOfWork.InventoryDetails.FindAsync(processDetail.SourceInventoryDetailId.Value);
                if (inventoryDetail != null)
                {
                    var requiredQuantity = processDetail.Quantity * processDetail.ItemMeasureUnit.Quantity;
                    inventoryDetail.InecrementQuantity(requiredQuantity);
                    inventoryDetailsToUpdate.Add(inventoryDetail);
                }
            }
        }
        
        // حذف المنتجات التامة من المخزن (إذا كانت موجودة)
        var finishedProductInventoryDetails = new List<InventoryDetail>();
        // Each finished lot is reloaded and must still hold at least the quantity stored on the
        // process's lot; otherwise the update stops with NotFound or BadRequest. The raw-material
        // lots were already raised above, but CompleteAsync is not reached on these returns.
        foreach (var processDetail in oldProcessDetails.Where(d => d.DetailType == DetailType.FinishedProduct))
        {
            if (processDetail.InventoryDetails != null && processDetail.InventoryDetails.Any())
            {
                // التحقق من وجود المنتج في المخزن
                foreach (var inventoryDetail in processDetail.InventoryDetails)
                {
                    var inventoryDetailFromDb = await UnitOfWork.InventoryDetails.FindAsync(inventoryDetail.Id);
                    if (inventoryDetailFromDb == null)
                        return Response.Fail(ResponseState.NotFound, $"المنتج النهائي {processDetail.ItemMeasureUnit.Item?.Name} غير موجود في المخزن");

                    // التحقق من توفر الكمية
                    if (inventoryDetailFromDb.AvailableQuantity < inventoryDetail.AvailableQuantity)
                        return Response.Fail(ResponseState.BadRequest, 
                            $"الكمية المتاحة للمنتج النهائي {processDetail.ItemMeasureUnit.Item?.Name} غير كافية. المتاح: {inventoryDetailFromDb.AvailableQuantity}, المطلوب: {inventoryDetail.AvailableQuantity}");
                    
                    finishedProductInventoryDetails.Add(inventoryDetailFromDb);
                }
            }
        }

        // حذف المنتج النهائي من المخزن
        if (finishedProductInventoryDetails.Any())
        {
            // The finished lots are removed as a whole, not reduced.
            await UnitOfWork.InventoryDetails.RemoveRangeAsync(finishedProductInventoryDetails);
        }

        // الخطوة 2: حذف حركات الصنف القديمة وما يرتبط بها
        var oldItemMeasureUnitIds = oldProcessDetails.Select(d => d.ItemMeasureUnitId).ToList();
        // Consumption movements are found as Damage movements carrying the old process number,
        // searched across all old measure units, finished ones included. The finished products'
        // PurchaseBill movements are fetched separately and added to the same list.
        var oldItemMovements = await UnitOfWork.ItemMovements
            .FindAllAsync(ItemMovementType.Damage, process.Number, oldItemMeasureUnitIds);
        
        // البحث أيضاً عن حركات الزيادة (CreateMainMa) للمنتجات التامة القديمة
        var oldFinishedProductMeasureUnitIds = oldProcessDetails
            .Where(d => d.DetailType == DetailType.FinishedProduct)
            .Select(d => d.ItemMeasureUnitId)
            .ToList();
        if (oldFinishedProductMeasureUnitIds.Any())
        {
            var oldFinishedProductMovements = await UnitOfWork.ItemMovements
                .FindAllAsync(ItemMovementType.PurchaseBill, process.Number, oldFinishedProductMeasureUnitIds);
            oldItemMovements.AddRange(oldFinishedProductMovements);
        }
        
        if (oldItemMovements.Any())
        {
            // Removal happens only when something matched.
            await UnitOfWork.ItemMovements.RemoveRangeAsync(oldItemMovements);
        }

        // الخطوة 3: حذف المصاريف القديمة والقيود المرتبطة بها
        AccountDetail? expenseAccountDetail;
        // Old expense postings are reversed by writing counter-lines rather than deleting the
        // original lines; the expenses and their vouchers themselves are then removed.
        if (process.ManufacturingExpenses != null && process.ManufacturingExpenses.Any())
        {
            // The number as text matches the OperationRefrence written on the vouchers.
            var processNumberStr = process.Number.ToString();
            // Candidate vouchers are only general journal vouchers dated on the day of the process's
            // last save, its creation or last update, which wrote them with the clock's date. They
            // are then narrowed to manufacturing-expense vouchers that reference this process
            // number as text.
            var vouchersEnumerable = await UnitOfWork.Vouchers.SearchAsync(
                VoucherType.Exchange,
                new Core.Models.Voucher.FilterModel
                {
                    StartDate = (process.UpdatedAt ?? process.CreatedAt).Date,
                    EndDate = (process.UpdatedAt ?? process.CreatedAt).Date.AddDays(1)
                }, 
                v => v
            );
            // Only vouchers of the manufacturing-expense operation type that reference this
            // process number remain.
            var relatedVouchers = vouchersEnumerable.Where(v =>
                v.OperationType == OperationType.ExchangeVoucher &&
                v.OperationRefrence == processNumberStr
            ).ToList();
            
            // حذف حركات الحساب المرتبطة بالمصاريف القديمة
            foreach (var oldExpense in process.ManufacturingExpenses)
            {
                // When the expense account is missing, this expense is not reversed, but the
                // vouchers found above are still removed further down.
                var expenseAccount = await UnitOfWork.Accounts.FindAsync(oldExpense.Expense.AccountId);
                if (expenseAccount != null)
                {
                    // البحث عن السند المرتبط بهذا المصروف
                    // ملاحظة: في Update لا يوجد targetAccount في InputModel، نستخدم TargetAccountId من ManufacturingExpense
                    var voucher = relatedVouchers.FirstOrDefault(v =>
                        v.PaymentAccount.Id == oldExpense.PaymentAccountId &&
                        v.Value == oldExpense.Value &&
                        v.Paid == oldExpense.PaidValue &&
                        ((oldExpense.PaymentType == PaymentType.cash && v.TargetAccount.Id == expenseAccount.Id) ||
                         (oldExpense.PaymentType == PaymentType.Delayed && oldExpense.TargetAccountId.HasValue && v.TargetAccount.Id == oldExpense.TargetAccountId.Value))
                    );
                    
                    // The voucher is matched on the stored PaymentAccountId against the voucher's
                    // PaymentAccount, on equal Value and Paid, and on the voucher's TargetAccount
                    // equal to the expense account for cash or the stored target for delayed. When
                    // nothing matches, none of this expense's lines is reversed.
                    if (voucher != null)
                    {
                        // عكس قيد المصروف الرئيسي (المدين)
                        expenseAccountDetail = await UnitOfWork.AccountDetails.GetSpecificAccountDetailAsync(
                            expenseAccount.Id, OperationType.ExchangeVoucher, voucher.Number,voucher.Date);
                        
                        // The expense line is found by account, operation type, voucher number and
                        // voucher date. Only a line with a positive debit is reversed, by
                        // crediting the same amount; for example a debit of 1000 gets a credit of
                        // 1000, with the balance computed as a creditor posting.
                        if (expenseAccountDetail != null && expenseAccountDetail.Debtor > 0)
                        {
                            var reverseData = new CalculateBalanceModel
                            {
                                AccountId = expenseAccount.Id,
                                ProcessType = AccountNature.Creditor,
                                Value = expenseAccountDetail.Debtor
                            };
                            var expenseReverseBalance = await UnitOfWork.AccountDetails.CalculateNewBalance(reverseData);

                            var expenseReverseWallet = await UnitOfWork.WalletResolver
                                .EnsureDenarWalletAsync(expenseAccount, CancellationToken.None);
                            // Reversal lines are dated model.Date, the new date, not the date of
                            // the original posting, and they reuse the voucher number as
                            // OperationNumber.
                            var expenseReverseDetail = new AccountDetail(
                                await UnitOfWork.AccountDetails.GetMaxNumber(expenseAccount.Id),
                                decimal.Zero,
                                expenseAccountDetail.Debtor,
                                "تسوية عكسية - مصروف عملية تصنيع رقم " + process.Number,
                                OperationType.ExchangeVoucher,
                                voucher.Number,
                                expenseReverseBalance,
                                expenseAccount,
                                user,
                                CurrentUser.CurrentBranchId!.Value,
                                model.Date
                            );
                            expenseReverseDetail.SetWalletId(expenseReverseWallet.Id);
                            if (!expenseReverseDetail.DepartmentId.HasValue)
                                expenseReverseDetail.SetDepartmentId(CurrentUser.CurrentBranchId!.Value);
                            await UnitOfWork.AccountDetails.AddAsync(expenseReverseDetail);
                            if (UnitOfWork.IsEventSourcingEnabled)
                                await WalletTransactionPublisher.PublishTransactionAsync(expenseReverseDetail, expenseReverseWallet, CurrentUser, UnitOfWork);
                        }
                    
                        // عكس قيد الحساب الدائن (حساب الدفع/الخزينة)
                        if (oldExpense.PaidValue > 0)
                        {
                            // The note tells this process's line from a receipt voucher's line of the
                            // same number on the payment account.
                            var paymentReverseDetail = (await UnitOfWork.AccountDetails.GetAccountDetailsByAccountIdAndDate(oldExpense.PaymentAccount.Id,
                                    new Core.Models.AccountingModels.AccountDetailModels.FilterModel { StartDate = voucher.Date.Date, EndDate = voucher.Date.Date.AddDays(1) }))
                                .FirstOrDefault(ad => ad.OperationType == OperationType.ExchangeVoucher && ad.OperationNumber == voucher.Number
                                                      && ad.Note != null && ad.Note.EndsWith("عملية تصنيع رقم " + process.Number));
                            
                            // A credited payment line gets an equal debit; for example paid 400
                            // gives a debit of 400 on the payment account.
                            if (paymentReverseDetail != null && paymentReverseDetail.Creditor > 0)
                            {
                                var reverseData = new CalculateBalanceModel
                                {
                                    AccountId = oldExpense.PaymentAccount.Id,
                                    ProcessType = AccountNature.Debtor,
                                    Value = paymentReverseDetail.Creditor
                                };
                                var paymentReverseBalance = await UnitOfWork.AccountDetails.CalculateNewBalance(reverseData);

                                var paymentReverseWallet = await UnitOfWork.WalletResolver
                                    .EnsureDenarWalletAsync(oldExpense.PaymentAccount, CancellationToken.None);
                                var paymentReverseDetail2 = new AccountDetail(
                                    await UnitOfWork.AccountDetails.GetMaxNumber(oldExpense.PaymentAccount.Id),
                                    paymentReverseDetail.Creditor,
                                    decimal.Zero,
                                    "تسوية عكسية - دفع مصروف عملية تصنيع رقم " + process.Number,
                                    OperationType.ExchangeVoucher,
                                    voucher.Number,
                                    paymentReverseBalance,
                                    oldExpense.PaymentAccount,
                                    user,
                                    CurrentUser.CurrentBranchId!.Value,
                                    model.Date
                                );
                                paymentReverseDetail2.SetWalletId(paymentReverseWallet.Id);
                                if (!paymentReverseDetail2.DepartmentId.HasValue)
                                    paymentReverseDetail2.SetDepartmentId(CurrentUser.CurrentBranchId!.Value);
                                await UnitOfWork.AccountDetails.AddAsync(paymentReverseDetail2);
                                if (UnitOfWork.IsEventSourcingEnabled)
                                    await WalletTransactionPublisher.PublishTransactionAsync(paymentReverseDetail2, paymentReverseWallet, CurrentUser, UnitOfWork);
                            }
                        }
                    
                        // عكس قيد الحساب المستهدف (في حالة الدفع الأجل)
                        if (oldExpense.PaymentType == PaymentType.Delayed && oldExpense.TargetAccountId.HasValue)
                        {
                            // The remainder is recomputed from the stored expense; for example
                            // Value 1000 with PaidValue 400 gives 600. Nothing is reversed when it
                            // is zero.
                            var totalDebt = oldExpense.Value - oldExpense.PaidValue;
                            if (totalDebt > 0)
                            {

                                var targetAccount = await UnitOfWork.Accounts.FindAsync(oldExpense.TargetAccountId.Value);
                                if (targetAccount != null)
                                {
                                    // البحث عن حركة الحساب المستهدف المرتبطة بالسند
                                    var targetDetails = await UnitOfWork.AccountDetails.GetAccountDetailsByAccountIdAndDate(
                                        targetAccount.Id,
                                        new Core.Models.AccountingModels.AccountDetailModels.FilterModel
                                        {
                                            StartDate = voucher.Date.Date,
                                            EndDate = voucher.Date.Date.AddDays(1)
                                        }
                                    );
                                    
                                    // The target line must be a credit on the voucher's number and
                                    // date, with the remaining-due wording that CreateAsync writes
                                    // in its note.
                                    var targetReverseDetail = targetDetails.FirstOrDefault(ad =>
                                        ad.OperationType == OperationType.ExchangeVoucher &&
                                        ad.OperationNumber == voucher.Number &&
                                        ad.Creditor > 0 &&
                                        ad.Note != null && ad.Note.Contains("باقي مستحق")
                                    );
                                    
                                    if (targetReverseDetail != null && targetReverseDetail.Creditor > 0)
                                    {
                                        var reverseData = new CalculateBalanceModel
                                        {
                                            AccountId = targetAccount.Id,
                                            ProcessType = AccountNature.Debtor,
                                            Value = targetReverseDetail.Creditor
                                        };
                                        var targetReverseBalance = await UnitOfWork.AccountDetails.CalculateNewBalance(reverseData);

                                        var targetReverseWallet = await UnitOfWork.WalletResolver
                                            .EnsureDenarWalletAsync(targetAccount, CancellationToken.None);
                                        // The debit mirrors the found credit exactly, so the
                                        // target account's remaining due for this expense is
                                        // cancelled.
                                        var targetReverseDetail2 = new AccountDetail(
                                            await UnitOfWork.AccountDetails.GetMaxNumber(targetAccount.Id),
                                            targetReverseDetail.Creditor,
                                            decimal.Zero,
                                            "تسوية عكسية - باقي مستحق مصروف عملية تصنيع رقم " + process.Number,
                                            OperationType.ExchangeVoucher,
                                            voucher.Number,
                                            targetReverseBalance,
                                            targetAccount,
                                            user,
                                            CurrentUser.CurrentBranchId!.Value,
                                            model.Date
                                        );
                                        targetReverseDetail2.SetWalletId(targetReverseWallet.Id);
                                        if (!targetReverseDetail2.DepartmentId.HasValue)
                                            targetReverseDetail2.SetDepartmentId(CurrentUser.CurrentBranchId!.Value);
                                        await UnitOfWork.AccountDetails.AddAsync(targetReverseDetail2);
                                        if (UnitOfWork.IsEventSourcingEnabled)
                                            await WalletTransactionPublisher.PublishTransactionAsync(targetReverseDetail2, targetReverseWallet, CurrentUser, UnitOfWork);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            
            // حذف المصاريف القديمة
            await UnitOfWork.ManufacturingExpenses.RemoveRangeAsync(process.ManufacturingExpenses.ToList());
            
            // حذف السندات المرتبطة
            if (relatedVouchers.Any())
            {
                // Each voucher is reloaded by id and the reloaded entity is removed, rather than
                // the search result itself.
                foreach (var relatedVoucher in relatedVouchers)
                    await UnitOfWork.Vouchers.RemoveAsync(await UnitOfWork.Vouchers.FindAsync(relatedVoucher.Id));
            }
        }

        // الخطوة 4: معالجة المواد الخام الجديدة (نفس منطق إضافة صنف جديد)
        var newProcessDetails = new List<ManufacturingDetail>();
        // From here the method repeats CreateAsync's raw-material, expense and finished-product
        // steps into fresh lists; differences from CreateAsync are noted where they occur.
        var newItemMovements = new List<ItemMovement>();
        var newInventoryDetailsToAdd = new List<InventoryDetail>();
        var newInventoryDetailsToUpdate = new List<InventoryDetail>();
        var newManufacturingExpenses = new List<ManufacturingExpense>();
        var newVouchers = new List<Voucher>();
        
        // أولاً: جلب جميع الـ InventoryDetails للمواد الخام المطلوبة قبل معالجتها
        foreach (var detailModel in model.ProcessDetails.Where(d => d.DetailType == DetailType.RawMaterial))
        {
            // Same checks as in CreateAsync: a missing item or unit returns NotFound, after the
            // old postings above were already staged but before any commit.
            var item = await UnitOfWork.Item.FindAsync(detailModel.ItemId);
            if (item == null)
                return Response.Fail(ResponseState.NotFound, $"الصنف {detailModel.ItemId} غير موجود");

            var itemMeasureUnit = await UnitOfWork.ItemMeasureUnit.GetItemMeasureUnitByMeasureUnitIdItemId(
                detailModel.ItemMeasureUnitId, detailModel.ItemId);
            
            if (itemMeasureUnit == null)
                return Response.Fail(ResponseState.NotFound, $"وحدة القياس غير موجودة");

            // حساب الكمية المطلوبة بعد التحويل
            var requiredQuantity = detailModel.Quantity * itemMeasureUnit.Quantity;

            // جلب أكثر من مفردة جرد لإدارة FIFO
            var rawMaterialLocations = new List<ManufacturingDetailLocation>();
            decimal totalItemMovementValue = 0;

            // جلب جميع كميات الصنف المتاحة في المخزن المحدد
            var inventoryDetails = await UnitOfWork.InventoryDetails.GetByItemId(model.InventoryId, detailModel.ItemId);

            // التحقق من توفر الكمية الكافية أولاً
            var totalAvailableQuantity = inventoryDetails.Sum(id => id.AvailableQuantity);
            // Availability is checked against the lots as GetByItemId returns them, after the
            // earlier steps have raised the old draws' lots.
            if (totalAvailableQuantity < requiredQuantity)
                return Response.Fail(ResponseState.BadRequest,
                    $"الكمية المتاحة غير كافية للصنف {itemMeasureUnit.Item.Name} في المخزن المحدد. المتاح: {totalAvailableQuantity}, المطلوب: {requiredQuantity}");

            // إدارة FIFO: الأقدم أولاً
            var availableDetails = inventoryDetails
                .Where(id => id.AvailableQuantity > 0)
                .OrderByDescending(id => id.ItemExpiryDate.HasValue)
                .ThenBy(id => id.ItemExpiryDate)
                .ToList();
            
            // Same expiry-ordered drawing as in CreateAsync, with the same draw-index numbering
            // from 1.
            decimal remainingQuantity = requiredQuantity;
            var locationIndex = 0;
            
            foreach (var inventoryDetail in availableDetails)
            {
                if (remainingQuantity <= 0) break;
                
                locationIndex++;
                
                decimal quantityToUse;
                
                if (inventoryDetail.AvailableQuantity >= remainingQuantity)
                {
                    // هذه المفردة تكفي لإكمال الطلب
                    quantityToUse = remainingQuantity;
                    inventoryDetail.DecrementQuantity(quantityToUse);
                    newInventoryDetailsToUpdate.Add(inventoryDetail);
                    
                    rawMaterialLocations.Add(new ManufacturingDetailLocation(
                        null, inventoryDetail, quantityToUse, locationIndex));
                    
                    totalItemMovementValue += inventoryDetail.PurchasePrice * quantityToUse;
                    remainingQuantity = 0;
                    break;
                }
                else if (inventoryDetail.AvailableQuantity > 0)
                {
                    // استخدام كامل المتاح من هذه المفردة وننتقل للتالية
                    quantityToUse = inventoryDetail.AvailableQuantity;
                    inventoryDetail.DecrementQuantity(quantityToUse);
                    newInventoryDetailsToUpdate.Add(inventoryDetail);
                    
                    rawMaterialLocations.Add(new ManufacturingDetailLocation(
                        null, inventoryDetail, quantityToUse, locationIndex));
                    
                    totalItemMovementValue += inventoryDetail.PurchasePrice * quantityToUse;
                    remainingQuantity -= quantityToUse;
                }
            }
            
            // التحقق النهائي من توفر الكمية الكافية
            if (remainingQuantity > 0)
                return Response.Fail(ResponseState.BadRequest, 
                    $"الكمية المتاحة غير كافية للصنف {itemMeasureUnit.Item.Name}. المتبقي: {remainingQuantity}");

            // إنشاء بند العملية مع المواقع
            var processDetail = new ManufacturingDetail(null, itemMeasureUnit, detailModel.Quantity, 
                DetailType.RawMaterial, detailModel.SourceInventoryDetailId, rawMaterialLocations);
            
            // The movement, the vouchers and the notes written here carry model.Number, the number
            // sent in the input, which is also passed to Modify.
            newProcessDetails.Add(processDetail);

            // إضافة حركة الصنف (ItemMovement) لكل مادة خام
            newItemMovements.Add(new ItemMovement(
                itemMeasureUnit,
                detailModel.Quantity,
                "عملية تصنيع",
                ItemMovementType.Damage,
                model.Number,
                totalItemMovementValue,
                CurrentUser.CurrentBranchId!.Value  // BranchId (required)
            ));
        }

        // حساب تكلفة المواد الخام
        decimal totalRawMaterialCost = 0;

        // حساب التكلفة من بنود المواد الخام
        foreach (var processDetail in newProcessDetails.Where(d => d.DetailType == DetailType.RawMaterial))
        {
            // Only draws are priced here; there is no SourceInventoryDetailId branch as in
            // CreateAsync, so a detail without draws adds nothing to the raw cost.
            if (processDetail.RawMaterialLocations?.Any() == true)
            {
                // حساب التكلفة من المفردات المجزأة
                foreach (var location in processDetail.RawMaterialLocations!)
                {
                    var usedQuantity = location.InventoryDetail.PurchasePrice * location.Quantity;
                    totalRawMaterialCost += usedQuantity;
                }
            }
        }

        // حساب الكمية المنتجة من المنتجات التامة لتوزيع تكلفة المصاريف
        decimal totalFinishedQuantity = 0;
        // Base-unit total over all finished lines, skipping lines whose unit is not found, as in
        // CreateAsync.
        foreach (var detailModel in model.ProcessDetails.Where(d => d.DetailType == DetailType.FinishedProduct))
        {
            var finishedItemMeasureUnit = await UnitOfWork.ItemMeasureUnit.GetItemMeasureUnitByMeasureUnitIdItemId(detailModel.ItemMeasureUnitId, detailModel.ItemId);
            if (finishedItemMeasureUnit != null)
            {
                totalFinishedQuantity += detailModel.Quantity * finishedItemMeasureUnit.Quantity;
            }
        }

        // الخطوة 5: معالجة المصاريف الجديدة
        decimal totalManufacturingExpenses = 0;
        // Same validation and three-way posting as in CreateAsync: debit the expense account,
        // credit the target for any unpaid delayed remainder, and credit the payment account for
        // the paid part.
        foreach (var manufacturingExpenseModel in model.ManufacturingExpenses)
        {
            var expense = await UnitOfWork.Expenses.FindAsync(manufacturingExpenseModel.Expense.Key);
            if (expense == null)
                return Response.Fail(ResponseState.NotFound, Messages.ExpenseNotFound);

            var paymentAccount = await UnitOfWork.Accounts.FindAsync(manufacturingExpenseModel.PaymentMethod.Key);
            if (paymentAccount == null)
                return Response.Fail(ResponseState.NotFound, "طريقة الدفع غير موجودة");

            // تحقق من نوع الدفع والمبلغ المدفوع
            if (manufacturingExpenseModel.PaymentType == PaymentType.cash)
            {
                // في حالة الدفع العاجل: يجب دفع كامل المبلغ (PaidValue == Value)
                if (manufacturingExpenseModel.PaidValue != manufacturingExpenseModel.Value)
                    return Response.Fail(ResponseState.BadRequest, "في حالة الدفع العاجل، يجب أن يكون المبلغ المدفوع مساوياً للقيمة الكاملة");
            }
            else if (manufacturingExpenseModel.PaymentType == PaymentType.Delayed)
            {
                // في حالة الدفع الأجل: يجب وجود حساب مستهدف (TargetAccount)
                if (manufacturingExpenseModel.TargetAccount == null || manufacturingExpenseModel.TargetAccount.Key == Guid.Empty)
                    return Response.Fail(ResponseState.BadRequest, "في حالة الدفع الأجل، يجب تحديد الحساب المستهدف");

                // قد يكون المبلغ المدفوع (PaidValue) أقل من المبلغ الكلي (Value)
                if (manufacturingExpenseModel.PaidValue > manufacturingExpenseModel.Value)
                    return Response.Fail(ResponseState.BadRequest, "المبلغ المدفوع لا يمكن أن يكون أكبر من القيمة الكاملة");

            }

            // جلب الحساب المستهدف إذا كان موجوداً
            Account? targetAccount = null;
            // Only delayed payments load a target account; other payment types leave it null.
            if (manufacturingExpenseModel.PaymentType == PaymentType.Delayed && manufacturingExpenseModel.TargetAccount != null)
            {
                targetAccount = await UnitOfWork.Accounts.FindAsync(manufacturingExpenseModel.TargetAccount.Key);
                if (targetAccount == null)
                    return Response.Fail(ResponseState.NotFound, "الحساب المستهدف غير موجود");
            }

            var newManufacturingExpense = new ManufacturingExpense(
                expense,
                manufacturingExpenseModel.Value,
                manufacturingExpenseModel.PaymentType,
                paymentAccount,
                manufacturingExpenseModel.PaidValue,
                targetAccount
            );
            
            newManufacturingExpenses.Add(newManufacturingExpense);
            totalManufacturingExpenses += manufacturingExpenseModel.Value;

            // تسجيل الحركات في دفتر اليومية
            // حساب المصروف الرئيسي (الجانب المدين): Debtor
            // في حالة الدفع الأجل: إذا كان هناك حساب مستهدف محدد، نضرب المصروف في حسابه؛ وإلا نضربه في حساب المصروف الرئيسي
            var expensesAccount = await UnitOfWork.Accounts.FindAsync(expense.AccountId);
            var mainAccountData = new CalculateBalanceModel
            {
                AccountId = expensesAccount!.Id,
                ProcessType = AccountNature.Debtor,
                Value = newManufacturingExpense.Value
            };
            // The new balance is computed after the reversals above were staged; what
            // CalculateNewBalance sees of them depends on that method.
            var newBalance = await UnitOfWork.AccountDetails.CalculateNewBalance(mainAccountData);
            
            // حفظ حركة الحساب الرئيسي
            // The vouchers of the earlier expenses are saved with the process, so they are not in
            // the table yet and their numbers are counted here.
            var mainVoucherNumber = await UnitOfWork.Vouchers.GetMaxNumberAsync(VoucherType.Exchange) + newVouchers.Count;
            // في حالة الدفع الأجل مع حساب مستهدف: نضرب المصروف في الحساب المستهدف
            var debitAccount = manufacturingExpenseModel.PaymentType == PaymentType.Delayed && targetAccount != null 
                ? targetAccount 
                : expensesAccount;
            
            // Dated with the clock like in CreateAsync, so a later update or delete finds it by
            // the process's new save day.
            var mainVoucher = new Voucher(
                mainVoucherNumber,
                VoucherType.Exchange,
                DateTime.Now,
                newManufacturingExpense.Value,          // Debtor (كامل القيمة)
                newManufacturingExpense.PaidValue,      // Paid (المبلغ المدفوع)
                decimal.Zero,                           // Creditor (0 للمدين)
                null,                                    // ReceiverName
                newBalance,                              // Balance
                null,                                    // Note
                null,                                    // ReceiptNumber
                debitAccount,                             // PaymentAccount (الحساب المدين - إما المصروف أو الحساب المستهدف)
                paymentAccount,                          // TargetAccount (حساب الدفع/الخزينة)
                user,                                    // User
                null,                                     // Bank
                OperationType.ExchangeVoucher,           // OperationType
                model.Number.ToString(),     // OperationRefrence
                CurrentUser.CurrentBranchId!.Value
            );

            newVouchers.Add(mainVoucher);

            // AccountDetail لحساب المصروف الرئيسي (الجانب المدين)
            // حفظ في AccountDetails - نظام دفتر اليومية المزدوج
            var expenseWallet = await UnitOfWork.WalletResolver
                .EnsureDenarWalletAsync(expensesAccount, CancellationToken.None);
            // A forward posting that debits the expense account by the full value, as in
            // CreateAsync, with its note ending in the process-number suffix.
            var expenseReverseDetail = new AccountDetail(
                await UnitOfWork.AccountDetails.GetMaxNumber(expensesAccount.Id),           // VoucherNumber
                newManufacturingExpense.Value,        // Debtor (كامل القيمة)
                decimal.Zero,                          // Creditor (0 للمدين)
                "مصروف عملية تصنيع رقم " + model.Number.ToString(), // Note
                OperationType.ExchangeVoucher,        // OperationType
                mainVoucherNumber,                     // OperationNumber (رقم السند)
                newBalance,                             // NewBalance
                expensesAccount,                        // Account (الحساب المدين)
                user,                                   // User
                CurrentUser.CurrentBranchId!.Value,
                model.Date                              // Date (تاريخ العملية)
            );
            expenseReverseDetail.SetWalletId(expenseWallet.Id);
            if (!expenseReverseDetail.DepartmentId.HasValue)
                expenseReverseDetail.SetDepartmentId(CurrentUser.CurrentBranchId!.Value);
            await UnitOfWork.AccountDetails.AddAsync(expenseReverseDetail);
            if (UnitOfWork.IsEventSourcingEnabled)
                await WalletTransactionPublisher.PublishTransactionAsync(expenseReverseDetail, expenseWallet, CurrentUser, UnitOfWork);

            // حسابات أخرى (الجانب الدائن): Creditor
            if (manufacturingExpenseModel.PaymentType == PaymentType.Delayed && targetAccount != null)
            {
                // دفع أجل: سجل الدين في الحساب المستهدف
                var totalDebt = newManufacturingExpense.Value - newManufacturingExpense.PaidValue;
                // Example: Value 800 with PaidValue 300 credits the target 500; a fully paid
                // delayed expense writes no target line.
                if (totalDebt > 0)
                {
                    var targetAccountData = new CalculateBalanceModel
                    {
                        AccountId = targetAccount.Id,
                        ProcessType = AccountNature.Creditor,
                        Value = totalDebt
                    };
                    var targetNewBalance = await UnitOfWork.AccountDetails.CalculateNewBalance(targetAccountData);
                    
                    var targetWallet = await UnitOfWork.WalletResolver
                        .EnsureDenarWalletAsync(targetAccount, CancellationToken.None);
                    var targetDetail = new AccountDetail(
                        await UnitOfWork.AccountDetails.GetMaxNumber(targetAccount.Id),  // VoucherNumber
                        decimal.Zero,                                  // Debtor (0 للدائن)
                        totalDebt,                                     // Creditor (الدين)
                        $"باقي مستحق - مصروف عملية تصنيع رقم {model.Number}",  // Note
                        OperationType.ExchangeVoucher,                // OperationType
                        mainVoucherNumber,                             // OperationNumber (رقم السند)
                        targetNewBalance,                               // NewBalance
                        targetAccount,                                  // Account
                        user,                                           // User
                        CurrentUser.CurrentBranchId!.Value,
                        model.Date                                      // Date (تاريخ العملية)
                    );
                    targetDetail.SetWalletId(targetWallet.Id);
                    if (!targetDetail.DepartmentId.HasValue)
                        targetDetail.SetDepartmentId(CurrentUser.CurrentBranchId!.Value);
                    await UnitOfWork.AccountDetails.AddAsync(targetDetail);
                    if (UnitOfWork.IsEventSourcingEnabled)
                        await WalletTransactionPublisher.PublishTransactionAsync(targetDetail, targetWallet, CurrentUser, UnitOfWork);
                }
            }

            // The paid part is credited to the payment account only when it is positive.
            if (newManufacturingExpense.PaidValue > 0)
            {
                var paymentAccountData = new CalculateBalanceModel
                {
                    AccountId = paymentAccount.Id,
                    ProcessType = AccountNature.Creditor,
                    Value = newManufacturingExpense.PaidValue
                };
                var paymentNewBalance = await UnitOfWork.AccountDetails.CalculateNewBalance(paymentAccountData);

                var paymentWallet = await UnitOfWork.WalletResolver
                    .EnsureDenarWalletAsync(paymentAccount, CancellationToken.None);
                var paymentReverseDetail = new AccountDetail(
                    await UnitOfWork.AccountDetails.GetMaxNumber(paymentAccount.Id),  // VoucherNumber
                    decimal.Zero,                                 // Debtor (0 للدائن)
                    newManufacturingExpense.PaidValue,            // Creditor (المبلغ المدفوع)
                    "دفع - مصروف عملية تصنيع رقم " + model.Number.ToString(), // Note
                    OperationType.ExchangeVoucher,                 // OperationType
                    mainVoucherNumber,                            // OperationNumber (رقم السند)
                    paymentNewBalance,                            // NewBalance
                    paymentAccount,                               // Account
                    user,                                         // User
                    CurrentUser.CurrentBranchId!.Value,
                    model.Date                                   // Date (تاريخ العملية)
                );
                paymentReverseDetail.SetWalletId(paymentWallet.Id);
                if (!paymentReverseDetail.DepartmentId.HasValue)
                    paymentReverseDetail.SetDepartmentId(CurrentUser.CurrentBranchId!.Value);
                await UnitOfWork.AccountDetails.AddAsync(paymentReverseDetail);
                if (UnitOfWork.IsEventSourcingEnabled)
                    await WalletTransactionPublisher.PublishTransactionAsync(paymentReverseDetail, paymentWallet, CurrentUser, UnitOfWork);
            }
        }

        // الخطوة 6: حساب التكلفة الفعلية
        var totalCost = totalRawMaterialCost + totalManufacturingExpenses;
        // Same formula as in CreateAsync: raw cost plus full expense values, divided by the total
        // finished base quantity, or 0 when that total is zero.
        var actualCostPerUnit = totalFinishedQuantity > 0 ? totalCost / totalFinishedQuantity : 0;

        // الخطوة 7: معالجة المنتجات التامة الجديدة (الصعود بالمخزن)
        var finishedProductData = new List<(List<InventoryDetail> inventoryDetailsList, ManufacturingDetailInputModel detailModel)>();
        // Each finished line again gets one new lot at the shared per-unit cost, in the inventory
        // from the input.
        foreach (var detailModel in model.ProcessDetails.Where(d => d.DetailType == DetailType.FinishedProduct))
        {
            var item = await UnitOfWork.Item.FindAsync(detailModel.ItemId);
            if (item == null)
                return Response.Fail(ResponseState.NotFound, $"الصنف {detailModel.ItemId} غير موجود");

            var itemMeasureUnit = await UnitOfWork.ItemMeasureUnit.GetItemMeasureUnitByMeasureUnitIdItemId(
                detailModel.ItemMeasureUnitId, detailModel.ItemId);
            
            if (itemMeasureUnit == null)
                return Response.Fail(ResponseState.NotFound, $"وحدة القياس غير موجودة");

            // حساب الكمية المنتجة بعد التحويل
            var producedQuantity = detailModel.Quantity * itemMeasureUnit.Quantity;

            // إعادة إضافة المنتج النهائي إلى المخزن - طبقة مفردة واحدة
            // إنشاء InventoryDetail جديد للمنتج النهائي
            var inventoryDetail = new InventoryDetail(
                inventory,
                item.Id,
                producedQuantity,
                actualCostPerUnit,
                decimal.Zero,
                null,
                ItemState.NotGood,
                decimal.Zero,
                InventorySource.Manufacturing,
                null
            );
            // Kept with its input line so the finished detail can be built against the existing
            // process below.
            newInventoryDetailsToAdd.Add(inventoryDetail);
            finishedProductData.Add((new List<InventoryDetail> { inventoryDetail }, detailModel));

            // ItemMovement for finished product
            // ItemMovement تقيس الكمية في وحدة القياس المختارة (detailModel.Quantity)
            // أما كمية المفردة (InventoryDetail.AvailableQuantity) فتقاس في الوحدة الأساسية (producedQuantity) — متسقة مع السلوك الحالي
            newItemMovements.Add(new ItemMovement(
                itemMeasureUnit,                           // ItemMeasureUnit: الوحدة المختارة
                detailModel.Quantity,                      // Quantity: الكمية في الوحدة المختارة
                "عملية تصنيع",                              // Note
                ItemMovementType.PurchaseBill,             // MovementType (2)
                model.Number,          // OperationTransactionId
                actualCostPerUnit * producedQuantity,      // Value: التكلفة حسب كمية المفردة
                CurrentUser.CurrentBranchId!.Value         // BranchId (required)
            ));
        }

        // الخطوة 7: تحديث العملية
        // تنظيف البنود القديمة والبدء من جديد
        process.ProcessDetails.Clear();

        // Clone ProcessDetails to avoid reference conflicts
        var rawMaterialProcessDetails = new List<ManufacturingDetail>();
        // Raw details are rebuilt with process as their owner, and their draws are copied into
        // fresh location objects numbered from 1 that point at the same lots and quantities.
        foreach (var detail in newProcessDetails.Where(d => d.DetailType == DetailType.RawMaterial))
        {
            // A detail with null draws gets an empty list.
            var locationsCopy = detail.RawMaterialLocations?.ToList() ?? new List<ManufacturingDetailLocation>();
            var clonedLocations = new List<ManufacturingDetailLocation>();
            var clonedIndex = 0;
            foreach (var location in locationsCopy)
            {
                clonedIndex++;
                clonedLocations.Add(new ManufacturingDetailLocation(null, location.InventoryDetail, location.Quantity, clonedIndex));
            }
            var detailCopy = new ManufacturingDetail(
                process,
                detail.ItemMeasureUnit,
                detail.Quantity,
                detail.DetailType,
                detail.SourceInventoryDetailId,
                clonedLocations
            );
            rawMaterialProcessDetails.Add(detailCopy);
        }

        var finishedProductProcessDetails = new List<ManufacturingDetail>();
        foreach (var (inventoryDetailsList, detailModel) in finishedProductData)
        {
            var item = await UnitOfWork.Item.FindAsync(detailModel.ItemId);
            var itemMeasureUnit = await UnitOfWork.ItemMeasureUnit.GetItemMeasureUnitByMeasureUnitIdItemId(
                detailModel.ItemMeasureUnitId, detailModel.ItemId);

            // The null-forgiving unit relies on the earlier finished-product loop, which returned
            // NotFound for any missing unit.
            var processDetail = new ManufacturingDetail(
                process,
                itemMeasureUnit!,
                detailModel.Quantity,
                DetailType.FinishedProduct,
                inventoryDetailsList
            );
            finishedProductProcessDetails.Add(processDetail);

            // Link InventoryDetails with the new ManufacturingDetail
            foreach (var inventoryDetail in inventoryDetailsList)
            {
                // Links each new finished lot to its new detail, so a later update or delete can
                // find and remove it.
                inventoryDetail.LinkToManufacturingDetail(processDetail);
            }
        }

        // Combine both lists
        var allProcessDetails = new List<ManufacturingDetail>();
        allProcessDetails.AddRange(rawMaterialProcessDetails);
        // Raw-material details come before finished ones in the list handed to Modify. The status
        // passed there is model.Status as sent; unlike CreateAsync, Draft is not replaced by
        // Completed.
        allProcessDetails.AddRange(finishedProductProcessDetails);

        // Update Manufacturing using Modify method
        process.Modify(
            user,
            inventory,
            model.Number,
            model.Date,
            model.Note,
            model.Status,
            allProcessDetails,
            _user.Id
        );
        
        foreach (var manufacturingExpense in newManufacturingExpenses)
        {
            // New expenses get the existing process as their owner before they are added.
            manufacturingExpense.SetManufacturing(process);
        }

        // إضافة الكميات المحدثة إلى InventoryDetails وحركات الصنف
        newInventoryDetailsToUpdate.AddRange(inventoryDetailsToUpdate);

        // Same add order as in CreateAsync: expenses, vouchers and new lots first, then the
        // movements are stamped and added.
        await UnitOfWork.ManufacturingExpenses.AddRangeAsync(newManufacturingExpenses);
        await UnitOfWork.Vouchers.AddRangeAsync(newVouchers);
        await UnitOfWork.InventoryDetails.AddRangeAsync(newInventoryDetailsToAdd);
        await ItemMovementBalanceStamper.StampAsync(newItemMovements, UnitOfWork.InventoryDetails);
        await UnitOfWork.ItemMovements.AddRangeAsync(newItemMovements);
        // The updated event takes the entity's next sequence, following the 1 used at creation.
        await EventPersistenceExtensions.PersistAsync(ManufacturingDtoExtensions.ToUpdatedDto(process), process.Id, process.NextSequence(), _user, UnitOfWork, null);

        // Commits the reversals, removals, new postings and the modified process together.
        await UnitOfWork.CompleteAsync();

        // Key is Guid.Empty; the message carries the number from the input.
        return Response.Success(new KeyValuePair { Key = Guid.Empty, Value = $"تم تعديل عملية التصنيع رقم {model.Number} بنجاح" });
    }

    /// <summary>
    /// Deletes a process after returning its raw materials, removing its finished lots and item
    /// movements, and reversing every account line its expense vouchers wrote. Gated by the delete
    /// permission, the write guard and ownership of the process's inventory. Everything is
    /// committed once at the end.
    /// </summary>
    public async Task<Response<bool>> DeleteAsync(Guid id)
    {
        if (!await _validation.IsCorrectAsync(EnumPermission.DeleteManufacturing, fromController: false))
            return _validation.Response;

        if (!WriteGuard.CanPerformFinancialOperation(out var guardBlocked))
            return guardBlocked;

        var process = await UnitOfWork.Manufacturings.FindAsync(id, true);
        if (process == null)
            return Response.Fail(ResponseState.NotFound, "عملية التصنيع غير موجودة");
        // A null Inventory passes a null department to the ownership check.
        if (!WriteGuard.CheckOwnership(process.Inventory?.DepartmentId, out var processOwnershipBlocked))
            return processOwnershipBlocked;

        // التحقق من أن العملية مكتملة
        if (process.Status != ProcessStatus.Completed)
            return Response.Fail(ResponseState.Conflict, "لا يمكن حذف عملية التصنيع بعد إكمالها");

        // إرجاع الكميات للمخزن
        var inventoryDetailsToUpdate = new List<InventoryDetail>();

        // Only a process whose Status is Completed gets here; any other status returned Conflict
        // above. Raw materials go back to their recorded draws, or to their single source lot when
        // a detail has no draws.
        foreach (var processDetail in process.ProcessDetails.Where(d => d.DetailType == DetailType.RawMaterial))
        {
            // إذا كان هناك تسجيل تفصيلي للمواقع
            if (processDetail.RawMaterialLocations?.Any() == true)
            {
                foreach (var location in processDetail.RawMaterialLocations)
                {
                    // Example: a draw of 4 from lot A raises lot A's available quantity by 4.
                    location.InventoryDetail.InecrementQuantity(location.Quantity);
                    inventoryDetailsToUpdate.Add(location.InventoryDetail);
                }
            }
            else if (processDetail.SourceInventoryDetailId.HasValue)
            {
                // طريقة قديمة
                var inventoryDetail = await UnitOfWork.InventoryDetails.FindAsync(processDetail.SourceInventoryDetailId.Value);
                if (inventoryDetail != null)
                {
                    var requiredQuantity = processDetail.Quantity * processDetail.ItemMeasureUnit.Quantity;
                    inventoryDetail.InecrementQuantity(requiredQuantity);
                    inventoryDetailsToUpdate.Add(inventoryDetail);
                }
            }
        }

        // حذف المنتجات التامة من المخزن
        var inventoryDetailsToDelete = new List<InventoryDetail>();
        // Finished lots are taken exactly as linked to the process, with no check of their current
        // quantity, unlike UpdateAsync.
        foreach (var processDetail in process.ProcessDetails.Where(d => d.DetailType == DetailType.FinishedProduct))
        {
            if (processDetail.InventoryDetails != null && processDetail.InventoryDetails.Any())
            {
                // إضافة inventory details للحذف
                inventoryDetailsToDelete.AddRange(processDetail.InventoryDetails);
            }
        }

        // حذف inventory details المرتبطة بالمنتجات التامة
        if (inventoryDetailsToDelete.Any())
        {
            await UnitOfWork.InventoryDetails.RemoveRangeAsync(inventoryDetailsToDelete);
        }

        // حذف حركات الصنف المرتبطة
        var itemMeasureUnitIds = process.ProcessDetails.Select(d => d.ItemMeasureUnitId).ToList();
        // Same movement lookup as in UpdateAsync: Damage movements by process number over all
        // measure units, plus the finished products' PurchaseBill movements.
        var itemMovements = await UnitOfWork.ItemMovements
            .FindAllAsync(ItemMovementType.Damage, process.Number, itemMeasureUnitIds);
        
        // البحث أيضاً عن حركات الزيادة (CreateMainMa) للمنتجات التامة
        var finishedProductMeasureUnitIds = process.ProcessDetails
            .Where(d => d.DetailType == DetailType.FinishedProduct)
            .Select(d => d.ItemMeasureUnitId)
            .ToList();
        if (finishedProductMeasureUnitIds.Any())
        {
            var finishedProductMovements = await UnitOfWork.ItemMovements
                .FindAllAsync(ItemMovementType.PurchaseBill, process.Number, finishedProductMeasureUnitIds);
            itemMovements.AddRange(finishedProductMovements);
        }
        
        if (itemMovements.Any())
        {
            await UnitOfWork.ItemMovements.RemoveRangeAsync(itemMovements);
        }

        // حذف المصاريف المرتبطة
        if (process.ManufacturingExpenses != null && process.ManufacturingExpenses.Any())
        {
            // The expense vouchers are found as Update finds them. Each account line that a voucher
            // wrote for this process is reversed, and the voucher is removed. The note tells these
            // lines from a receipt voucher's line of the same number.
            var processNumberStr = process.Number.ToString();
            // Vouchers are found the same way as in UpdateAsync: general vouchers of the process's
            // last save day that reference this process number as text.
            var relatedVouchers = (await UnitOfWork.Vouchers.SearchAsync(
                VoucherType.Exchange,
                new Core.Models.Voucher.FilterModel
                {
                    StartDate = (process.UpdatedAt ?? process.CreatedAt).Date,
                    EndDate = (process.UpdatedAt ?? process.CreatedAt).Date.AddDays(1)
                },
                v => v
            )).Where(v => v.OperationType == OperationType.ExchangeVoucher && v.OperationRefrence == processNumberStr).ToList();
            var user = await UnitOfWork.Users.FindAsync(_user.Id);
            // Every account an expense could have posted to: its expense account, its payment
            // account, and its target account, or the payment account again when there is no
            // target. Distinct removes repeats, so each account is queried once per voucher.
            var accountIds = process.ManufacturingExpenses
                .SelectMany(e => new[] { e.Expense.AccountId, e.PaymentAccountId, e.TargetAccountId ?? e.PaymentAccountId })
                .Distinct()
                .ToList();
            foreach (var voucher in relatedVouchers)
            {
                // For each voucher and each account, the lines on the voucher's date that carry
                // the voucher number and end with the process-number note suffix are reversed one
                // by one.
                foreach (var accountId in accountIds)
                foreach (var line in (await UnitOfWork.AccountDetails.GetAccountDetailsByAccountIdAndDate(accountId,
                             new Core.Models.AccountingModels.AccountDetailModels.FilterModel { StartDate = voucher.Date.Date, EndDate = voucher.Date.Date.AddDays(1) }))
                         .Where(ad => ad.OperationType == OperationType.ExchangeVoucher && ad.OperationNumber == voucher.Number
                                      && ad.Note != null && ad.Note.EndsWith("عملية تصنيع رقم " + process.Number)).ToList())
                {
                    var account = await UnitOfWork.Accounts.FindAsync(accountId);
                    // The reversal swaps sides: a debit line gets an equal credit, and a credit
                    // line an equal debit. The value adds both sides, which assumes one side is
                    // zero. Example: a credit of 600 on the target gives a debit of 600, with the
                    // balance computed as a debtor posting.
                    var reverseBalance = await UnitOfWork.AccountDetails.CalculateNewBalance(new CalculateBalanceModel
                    {
                        AccountId = accountId,
                        ProcessType = line.Debtor > 0 ? AccountNature.Creditor : AccountNature.Debtor,
                        Value = line.Debtor + line.Creditor
                    });
                    var reverseWallet = await UnitOfWork.WalletResolver.EnsureDenarWalletAsync(account!, CancellationToken.None);
                    // Dated process.Date, the process's own date. No department is set on these
                    // lines, unlike the lines written in CreateAsync and UpdateAsync.
                    var reverseDetail = new AccountDetail(
                        await UnitOfWork.AccountDetails.GetMaxNumber(accountId),
                        line.Creditor,
                        line.Debtor,
                        "تسوية عكسية - حذف عملية تصنيع رقم " + process.Number,
                        OperationType.ExchangeVoucher,
                        voucher.Number,
                        reverseBalance,
                        account!,
                        user,
                        CurrentUser.CurrentBranchId!.Value,
                        process.Date
                    );
                    reverseDetail.SetWalletId(reverseWallet.Id);
                    await UnitOfWork.AccountDetails.AddAsync(reverseDetail);
                    if (UnitOfWork.IsEventSourcingEnabled)
                        await WalletTransactionPublisher.PublishTransactionAsync(reverseDetail, reverseWallet, CurrentUser, UnitOfWork);
                }
                // The voucher is removed only after all of its lines have been reversed, and it is
                // reloaded by id first.
                await UnitOfWork.Vouchers.RemoveAsync(await UnitOfWork.Vouchers.FindAsync(voucher.Id));
            }

            // The expense records go once all their vouchers are handled.
            await UnitOfWork.ManufacturingExpenses.RemoveRangeAsync(process.ManufacturingExpenses.ToList());
        }

        // حذف العملية وجميع البيانات المرتبطة بها
        process.Delete();
        // The entity is marked through Delete, and the deleted event is persisted with the next
        // sequence before the single commit.
        await EventPersistenceExtensions.PersistAsync(ManufacturingDtoExtensions.ToDeletedDto(process), process.Id, process.NextSequence(), _user, UnitOfWork, null);
        await UnitOfWork.CompleteAsync();

        return Response.Success(true);
    }

    /// <summary>
    /// Returns the items that GetPurchaseItem finds for the search text, gated by the add
    /// permission.
    /// </summary>
    public async Task<Response<ICollection<MeasureUnitWQuntityModelCostom>>> FilterItemMAsync(string? itemSearchValue, DetailType? detailType = null)
    {
        if (!await _validation.IsCorrectAsync(EnumPermission.AddManufacturing, fromController: false))
            return _validation.Response;

        var items = await UnitOfWork.Item.GetPurchaseItem(itemSearchValue, CancellationToken.None);
        
        return Response.Success(items);
    }

    /// <summary>
    /// Lists the accounts offered as payment methods for expenses, gated by the add permission.
    /// </summary>
    public async Task<Response<IEnumerable<KeyValuePair>>> GetPaymentMethodsAsync()
    {
        if (!await _validation.IsCorrectAsync(EnumPermission.AddManufacturing, fromController: false))
            return _validation.Response;

        // No first-argument filter is passed; the predicate keeps payment and treasury accounts,
        // and KeyVal projects them to key-value pairs whose Key is later sent back as
        // PaymentMethod.Key.
        var paymentMethods = await UnitOfWork.Accounts.GetAccountsAsync(
            null,
            AsAccount.KeyVal,
            AsAccount.GetPaymentAndTreasuryAccounts);
        return Response.Success(paymentMethods);
    }

    /// <summary>
    /// Lists users as key-value pairs, gated by the edit permission.
    /// </summary>
    public async Task<Response<IEnumerable<KeyValuePair>>> GetUsersAsync()
    {
        if (!await _validation.IsCorrectAsync(EnumPermission.EditManufacturing, fromController: false))
            return _validation.Response;

        // AsUser.IgnoreDeleted is passed as the search's filter next to the key-value projection.
        var users = await UnitOfWork.Users.SearchAsync(AsUser.KeyValuePairModel, AsUser.IgnoreDeleted);
        return Response.Success(users);
    }
}
