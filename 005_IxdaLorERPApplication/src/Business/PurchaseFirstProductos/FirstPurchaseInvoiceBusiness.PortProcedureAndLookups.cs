/*
 * Creates a purchase invoice for a port procedure without a certificate of origin, and offers the
 * lookups an invoice entry screen needs. The create method runs in a fixed order: permission
 * validation, the financial write guard, then loading the inventory, the payment account, the
 * target account, the currency and the user. It then updates each item's stored sale prices,
 * builds one detail per input line, and constructs the invoice in Initial status with an empty
 * expense list. The invoice and a user-log entry are added and committed together by one
 * CompleteAsync. Each lookup checks a permission first and then hands the query to the matching
 * UnitOfWork repository.
 */
using IxdaLor.ERP.Application.Validations.PurchaseInvoices;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Entities;
using IxdaLor.ERP.Core.Entities.AccountingComponent.BonodAccount;
using IxdaLor.ERP.Core.Entities.ItemComponent;
using IxdaLor.ERP.Core.Entities.PurchaseExpenses;
using IxdaLor.ERP.Core.Entities.PurchaseInvoices;
using IxdaLor.ERP.Core.Entities.UserLogs;
using IxdaLor.ERP.Core.Extensions;
using IxdaLor.ERP.Core.Extensions.AccountAndBonod;
using IxdaLor.ERP.Core.Extensions.AccountAndBonod.Accounts;
using IxdaLor.ERP.Core.Models.AccountingModels.AccountDetailModels;
using IxdaLor.ERP.Core.Models.Enums.BonodAccount;
using IxdaLor.ERP.Core.Models.Enums.PurchaseInvoice;
using IxdaLor.ERP.Core.Models.Enums.UserLogs;
using IxdaLor.ERP.Core.Models.ItemComponent.Item;
using IxdaLor.ERP.Core.Models.ItemComponent.ItemMeasureUnit;
using IxdaLor.ERP.Core.Models.PurchaseInvoices;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Core.Validations;
using InputModel = IxdaLor.ERP.Core.Models.PurchaseInvoices.InputModel;

namespace IxdaLor.ERP.Application.Business.PurchaseFirstProductos
{
    public partial class FirstPurchaseInvoiceBusiness : Business
    {
        // ****************************************#PortProcessProcedure*****************************************
        #region #PortProcessProcedure

        //إجراء وملف وفاتورة بدون شهادة منشأ
        public async Task<Response> CreatePortProcedureInvoiceUncertifiedAsync(InputModel model)
        {
            //عملية فحص
            if (!await _validation.IsCorrectAsync(model, EnumPermission.AddPurchaseInvoice))
                return _validation.Response;

            // Write guard for financial writes
            if (!WriteGuard.CanPerformFinancialOperation(out var denied)) return denied!;

            // إجراء فحص للمخزن 
            var inventory = await UnitOfWork.Inventory.FindAsync(model.InventoryId);
            // A missing inventory ends the call before anything is written, so the invoice always
            // points to an existing store.
            if (inventory is null) return Response.Fail(ResponseState.NotFound, Messages.InventoryNotFound);
            // The write guard compares the inventory's department with the caller's allowed scope
            // and returns its own denial response when they do not match.
            if (!WriteGuard.CheckOwnership(inventory.DepartmentId, out denied)) return denied!;
            //فحص طريقة الدفع
            var paymentAccount = await UnitOfWork.Accounts.FindAsync(model.PaymentMethodId);
            // The payment method is stored as an account; its id comes from model.PaymentMethodId.
            if (paymentAccount is null) return Response.Fail(ResponseState.NotFound, Messages.PaymentMethodNotFound);
            // The payment account must pass the same department ownership check as the inventory.
            if (!WriteGuard.CheckOwnership(paymentAccount.DepartmentId, out denied)) return denied!;
            var targetAccount = await UnitOfWork.Accounts.FindAsync(model.AccountId);
            // The target account from model.AccountId is checked separately from the payment
            // account, and the invoice constructor takes both.
            if (targetAccount is null) return Response.Fail(ResponseState.NotFound, Messages.AccountsNotFound);
            if (!WriteGuard.CheckOwnership(targetAccount.DepartmentId, out denied)) return denied!;
            //فحص العملة ونوعها
            var currencies = await UnitOfWork.Currencies.FindAsync(model.CurrencyId);
            // The currency entity is kept because the invoice later takes both the entity and its
            // current ExchangeRate.
            if (currencies is null) return Response.Fail(ResponseState.NotFound, Messages.CurrencyNotFound);
            //فحص وجود المستخدم
            var user = await UnitOfWork.Users.FindAsync(model.UserId);
            // The user comes from model.UserId. The log entry written later uses CurrentUser.Id
            // instead.
            if (user is null) return Response.Fail(ResponseState.NotFound, Messages.CurrentUserNotFound);
            //الحصول علي رقم الفاتورة التالي
            var invoiceNumber = await UnitOfWork.PurchaseInvoice.GetNextInvoiceNumberAsync();

            //قائمة بتفاصيل الفاتورة
            var purchaseInvoicedetails = new List<PurchaseInvoicedetail>();

            //قائمة بمصروفات الشراء
            var purchaseExpenses = new List<PurchaseExpense>();

            //معدل الصرف
            _ = currencies.ExchangeRate;

            //تكوين تفاصيل الفاتورة
            foreach (var purchaseInvoiceDetail in model.PurchaseInvoicedetails)
            {
                //البحث عن فئة (الوحدات القياسية/العبوات) عن طريق زوج ( الصنف/الوحدة القياسية ) 
                var units = await UnitOfWork.ItemMeasureUnit.GetItemMeasureUnitsByItemId(purchaseInvoiceDetail.ItemId);
                // An item with more than one measure unit is treated as having a basic unit plus a
                // package. In that case both units' sale prices are updated from the line. A zero
                // input price means "keep the stored price". For example, with PiceSalePrice 0, a
                // stored Price of 5 and SecondPiceSalePrice 7, the basic unit keeps 5 as its first
                // price and gets 7 as its second.
                if (units.Count() > 1)
                {
                    //تعديل سعر البيع للوحدة القياسية
                    units.Where(m => m.Quantity == ItemMeasureUnitType.BasicMeasureUnit).FirstOrDefault()
                         .ModifyPrice(purchaseInvoiceDetail.PiceSalePrice == 0 ? units.Where(m => m.Quantity == ItemMeasureUnitType.BasicMeasureUnit).FirstOrDefault().Price : purchaseInvoiceDetail.PiceSalePrice,
                         purchaseInvoiceDetail.SecondPiceSalePrice == 0 ? units.Where(m => m.Quantity == ItemMeasureUnitType.BasicMeasureUnit).FirstOrDefault().SecondPrice : purchaseInvoiceDetail.SecondPiceSalePrice,
                         purchaseInvoiceDetail.ThirdPiceSalePrice == 0 ? units.Where(m => m.Quantity == ItemMeasureUnitType.BasicMeasureUnit).FirstOrDefault().ThirdPrice : purchaseInvoiceDetail.ThirdPiceSalePrice);

                    // The package unit is the first unit whose Quantity is greater than the
                    // basic-unit value. If an item has several packages, only that first one gets
                    // the box prices.
                    units.Where(m => m.Quantity > ItemMeasureUnitType.BasicMeasureUnit).FirstOrDefault()
                        .ModifyPrice(purchaseInvoiceDetail.BoxSalePrice == 0 ? units.Where(m => m.Quantity > ItemMeasureUnitType.BasicMeasureUnit).FirstOrDefault().Price : purchaseInvoiceDetail.BoxSalePrice,
                        purchaseInvoiceDetail.SecondBoxSalePrice == 0 ? units.Where(m => m.Quantity > ItemMeasureUnitType.BasicMeasureUnit).FirstOrDefault().SecondPrice : purchaseInvoiceDetail.SecondBoxSalePrice,
                        purchaseInvoiceDetail.ThirdBoxSalePrice == 0 ? units.Where(m => m.Quantity > ItemMeasureUnitType.BasicMeasureUnit).FirstOrDefault().ThirdPrice : purchaseInvoiceDetail.ThirdBoxSalePrice);

                }
                else
                {
                    // Single-unit items only have their basic unit updated, using the piece prices
                    // with the same zero-means-keep rule.
                    units.Where(m => m.Quantity == ItemMeasureUnitType.BasicMeasureUnit).FirstOrDefault()
                        .ModifyPrice(purchaseInvoiceDetail.PiceSalePrice == 0 ? units.Where(m => m.Quantity == ItemMeasureUnitType.BasicMeasureUnit).FirstOrDefault().Price : purchaseInvoiceDetail.PiceSalePrice,
                        purchaseInvoiceDetail.SecondPiceSalePrice == 0 ? units.Where(m => m.Quantity == ItemMeasureUnitType.BasicMeasureUnit).FirstOrDefault().SecondPrice : purchaseInvoiceDetail.SecondPiceSalePrice,
                        purchaseInvoiceDetail.ThirdPiceSalePrice == 0 ? units.Where(m => m.Quantity == ItemMeasureUnitType.BasicMeasureUnit).FirstOrDefault().ThirdPrice : purchaseInvoiceDetail.ThirdPiceSalePrice);
                }

                //فحص وحدة القياس
                var itemsMeasureUnit = await UnitOfWork.ItemMeasureUnit.GetItemMeasureUnitByMeasureUnitIdItemId(purchaseInvoiceDetail.MeasureUnitId, purchaseInvoiceDetail.ItemId);
                // This lookup matches the line's measure unit together with its item. If no pair
                // matches, the method returns NotFound before CompleteAsync, so this call commits
                // nothing, including the price changes made above.
                if (itemsMeasureUnit is null)
                    return Response.Fail(ResponseState.NotFound, Messages.ItemMeasureunitnotfound);

                //مع نسبة خصم الصنف النهائية   / باقي المصروفات لأصناف الفاتورة | تكوين تفاصيل الفاتورة
                var pid = new PurchaseInvoicedetail(
                    itemsMeasureUnit,
                    purchaseInvoiceDetail.Quantity,
                    purchaseInvoiceDetail.TotelReduction,
                    purchaseInvoiceDetail.Expenses,
                    purchaseInvoiceDetail.Price,
                    purchaseInvoiceDetail.ExpiryDate,
                    purchaseInvoiceDetail.Reduction, purchaseInvoiceDetail.LibyPrice);
                // Details are collected in the order of model.PurchaseInvoicedetails. Each one
                // carries the line's quantity, discounts, expenses, price, expiry date and
                // LibyPrice.
                purchaseInvoicedetails.Add(pid);
            }

            //تكوين الفاتورة
            var purchaseInvoice = new Core.Entities.PurchaseInvoices.PurchaseInvoice(
                targetAccount,
                paymentAccount,
                currencies,
                user,
                inventory,
                invoiceNumber,
                model.TotelNet,
                model.TotalPurchaseLiby,
                model.NewExchangeRate,
                model.TotelReduction,
                model.Date,
                model.SupplierInvoiceDate,
                InvoiceStatus.Initial,
                model.Type,
                model.Classification,
                model.SupplierInvoiceNumber,
                model.ImagePath,
                model.Note,
                model.PaidValue,
                currencies.ExchangeRate,
                model.TotelExpenses,
                purchaseInvoicedetails,
                purchaseExpenses);


            //حفظ الفاتورة
            await UnitOfWork.PurchaseInvoice.AddAsync(purchaseInvoice);


            //حفظ العملية في سجل العمليات
            await UnitOfWork.UserLogs.AddAsync(new UserLog(CurrentUser.Id, LogProcessType.Add, string.Format(Messages.InsertMessageNumber, "فاتورة شراء", purchaseInvoice.Number)));


            //تثبيت الحركات في قاعدة البيانات
            await UnitOfWork.CompleteAsync();

            //عملية ناجحة
            return Response.SuccessCreate();
        }

        #endregion

        // ****************************************#Get*****************************************
        #region #_Get_Methods

        //فلتر الحسابات
        public async Task<Response<ICollection<KeyValuePair>>> FilterAccountMAsync(string accountSeacrchValue)
        {
            //عملية فحص
            if (!await _validation.IsCorrectAsync(permission: EnumPermission.AddPurchaseInvoice))
                return _validation.Response;

            // The search text and the AsAccount.GetPurchaseAccount projection go to the
            // repository. The matching accounts are then converted to key-value pairs for a
            // selection list.
            return Response.Success((await UnitOfWork.Accounts.GetPurchaseAccounts(accountSeacrchValue, AsAccount.GetPurchaseAccount)).ToKeyValuePairs());
        }
        //fetching value of balance of account
        public async Task<Response<decimal>> GetAccountBalanceAsync(Guid key)
        {
            //عملية فحص
            if (!await _validation.IsCorrectAsync(permission: EnumPermission.AddPurchaseInvoice))
                return _validation.Response;
            // This returns the account's balance as the repository computes it. The key is not
            // checked here, so an unknown id is passed straight to the repository.
            return Response.Success(await UnitOfWork.Accounts.GetAccountBalanceAsync(key));
        }
        //fetching value of next Balance 
        public async Task<Response<decimal>> GetNextAccountBalanceAsync(Guid key, decimal value)
        {
            //عملية فحص
            if (!await _validation.IsCorrectAsync(permission: EnumPermission.AddPurchaseInvoice))
                return _validation.Response;
            // The preview treats the entered value as a Creditor movement on the account. It shows
            // what the balance would become if the invoice credited that amount, without saving
            // anything.
            var result = new CalculateBalanceModel()
            {
                AccountId = key,
                ProcessType = AccountNature.Creditor,
                Value = value
            };

            // CalculateNewBalance only computes a value. CompleteAsync is never called, so this
            // request does not change the database.
            return Response.Success(await UnitOfWork.AccountDetails.CalculateNewBalance(result));
        }
        //فلتر الأصناف
        public async Task<Response<ICollection<MeasureUnitWQuntityModelCostom>>> FilterItemMAsync(string itemSeacrchValue)
        {
            //عملية فحص
            if (!await _validation.IsCorrectAsync(permission: EnumPermission.AddPurchaseInvoice)) return _validation.Response;

            // Item search returns the repository's purchase-item projection with measure-unit and
            // quantity data. There is no not-found check, so an empty result is still a success.
            return Response.Success(await UnitOfWork.Item.GetPurchaseItem(itemSeacrchValue));
        }


        /// <summary>
        /// This reports the number the next invoice would receive.
        /// </summary>
        public async Task<Response<int>> GetLastInvoiceNumberAsync()
        {
            //عملية فحص
            if (!await _validation.IsCorrectAsync(permission: EnumPermission.AddPurchaseInvoice)) return _validation.Response;

            //الحصول على رقم الفاتورة التالي لآخر فاتورة تم تثبيت حركاتها
            return Response.Success(await UnitOfWork.PurchaseInvoice.GetLastInvoiceNumberAsync() + 1);
        }
        //fetching value of product Field By Bar Code
        public async Task<Response<IEnumerable<MeasureUnitWQuntityModelCostom>>> GetProductByBarCodeAsync(string itemBarcode)
        {
            //عملية فحص
            if (!await _validation.IsCorrectAsync(permission: EnumPermission.AddPurchaseInvoice)) return _validation.Response;

            // Guid.Empty is passed as the second argument to the barcode query.
            var items = await UnitOfWork.Item.GetProductByBarCodeAsync(itemBarcode, Guid.Empty);
            // Only a null result counts as not found. An empty collection is still returned as a
            // success.
            if (items == null) return Response.Fail(ResponseState.NotFound, Messages.ItemNotFound);

            return Response.Success(items);
        }
        //fetching items value by bar code 
        public async Task<Response<IEnumerable<MeasureUnitWQuntityModelCostom>>> GetItemsByBarCodeAsync(string itemBarcode)
        {
            //عملية فحص
            if (!await _validation.IsCorrectAsync(permission: EnumPermission.AddPurchaseInvoice)) return _validation.Response;

            // This differs from the product barcode lookup above only in the repository method it
            // calls. The second argument is again Guid.Empty.
            var items = await UnitOfWork.Item.GetItemsByBarCodeAsync(itemBarcode, Guid.Empty);
            if (items == null) return Response.Fail(ResponseState.NotFound, Messages.ItemNotFound);

            return Response.Success(items);
        }
        //fetching item value by id 
        public async Task<Response<IEnumerable<MeasureUnitWQuntityModelCostom>>> GetItemByIdAsync(Guid itemId)
        {
            //عملية فحص
            if (!await _validation.IsCorrectAsync(permission: EnumPermission.AddPurchaseInvoice)) return _validation.Response;

            // The item id lookup may return several rows, one shape per measure unit, so the
            // result is a collection rather than a single item.
            var items = await UnitOfWork.Item.GetItemByIdAsync(itemId);
            if (items == null) return Response.Fail(ResponseState.NotFound, Messages.ItemNotFound);

            return Response.Success(items);
        }
        //fetching product value by id 
        public async Task<Response<IEnumerable<MeasureUnitWQuntityModelCostom>>> GetProductByIdAsync(Guid itemId)
        {
            //عملية فحص
            if (!await _validation.IsCorrectAsync(permission: EnumPermission.AddPurchaseInvoice)) return _validation.Response;
            // The id here goes to GetItemByProductIdAsync, so it is used as a product id rather
            // than an item id.
            var product = await UnitOfWork.Item.GetItemByProductIdAsync(itemId);
            if (product == null) return Response.Fail(ResponseState.NotFound, Messages.ItemNotFound);

            return Response.Success(product);
        }
        //fetching item field By Bar Code
        public async Task<Response<MeasureUnitWQuntityModel>> GetItemByBarCodeAsync(string itemBarcode)
        {
            //عملية فحص
            if (!await _validation.IsCorrectAsync(permission: EnumPermission.AddPurchaseInvoice)) return _validation.Response;
            // A single-item barcode lookup uses the AsItem.MeasureUnitWQuntityModel projection and
            // returns one model instead of a collection.
            var result = await UnitOfWork.Item.GetItemByBarCodeAsync(itemBarcode, AsItem.MeasureUnitWQuntityModel);
            // A null result gives NotFound with the same ItemNotFound message as the collection
            // lookups.
            if (result is null) return Response.Fail(ResponseState.NotFound, Messages.ItemNotFound);

            return Response.Success(result);
        }

        /// <summary>
        /// Returns the prices of each measure unit of an item. The create method overwrites these
        /// same stored prices when an invoice is saved.
        /// </summary>
        public async Task<Response<PricesItemMeasuerUnits>> GetPricesMeasureUnitsByItemId(Guid itemId)
        {
            //عملية فحص
            if (!await _validation.IsCorrectAsync(permission: EnumPermission.AddPurchaseInvoice)) return _validation.Response;
            // There is no null check, so any repository result, null included, is wrapped as a
            // success.
            return Response.Success(await UnitOfWork.ItemMeasureUnit.GetPricesMeasureUnitsByItemId(itemId));
        }
        //fetching invoice by id 
        public async Task<Response<CustemExtendOutputModel>> GetExtendPurchaseWithDetailsById(Guid id)
        {
            //عملية فحص
            if (!await _validation.IsCorrectAsync(permission: EnumPermission.ViewPurchaseInvoice))
                return _validation.Response;
            // Reading a full invoice with its details requires ViewPurchaseInvoice, unlike the
            // other lookups here, which require AddPurchaseInvoice.
            var invoice = await UnitOfWork.PurchaseInvoice.GetExtendPurchaseWithDetailsById(id);

            // An unknown id returns NotFound with the purchase-invoice message.
            if (invoice is null) return Response.Fail(ResponseState.NotFound, Messages.PurchaseInvoiceNotFound);

            return Response.Success(invoice);
        }
        #endregion
    }
}
