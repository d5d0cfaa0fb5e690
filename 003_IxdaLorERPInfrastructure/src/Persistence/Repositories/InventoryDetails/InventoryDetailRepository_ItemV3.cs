using LinqKit;
using Microsoft.EntityFrameworkCore;
using IxdaLor.ERP.Application.IRepositories.InventoryDetails;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Entities.InventoryDetails;
using IxdaLor.ERP.Core.Entities.ItemComponent;
using IxdaLor.ERP.Core.Entities.PurchaseInvoices;
using IxdaLor.ERP.Core.Extension;
using IxdaLor.ERP.Core.Models;
using IxdaLor.ERP.Core.Models.AccountingModels;
using IxdaLor.ERP.Core.Models.Enums.InventoryDetails;
using IxdaLor.ERP.Core.Models.InventoryDetails;
using IxdaLor.ERP.Core.Models.ItemComponent.Item;
using IxdaLor.ERP.Core.Models.Pagination;
using IxdaLor.ERP.Core.Models.SalesInvoiceDetail;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using OutputModel = IxdaLor.ERP.Core.Models.InventoryDetails.OutputModel;
using FilterModel = IxdaLor.ERP.Core.Models.InventoryDetails.FilterModel;

namespace IxdaLor.ERP.Infrastructure.Persistence.Repositories.InventoryDetails
{
    public partial class InventoryDetailRepository : Repository<Core.Entities.InventoryDetails.InventoryDetail>, IInventoryDetailRepository
    {
        /// <summary>
        /// Filters are combined with AND. A null filter value turns its own condition off.
        /// IgnoreQueryFilters removes the global filters, so the deleted state is chosen here by
        /// DeletedInventory.
        /// </summary>
        public async Task<PaginationModel<CustomAdjustmentModelV3>> SearchV3Async(FilterModelV3 model )
        {
            model.LoadOptions?.Normalize<InventoryDetailConfiguration>();
            // Both the date bounds are inclusive. ReferenceType is compared as an int against the
            // requested list.
            var q =  _context.InventoryDetails.IgnoreQueryFilters().AsNoTracking()
                .Where(i=>i.IsDeleted==model.DeletedInventory)
                // 1) الفلاتر
                .Where(i => model.InventoryId== null || i.InventoryId==model.InventoryId )
                .Where(i => model.ToDate == null || i.TransDate <= model.ToDate)
                .Where(i => model.FromDate == null || i.TransDate >= model.FromDate)
                .Where(i => model.ItemsId == null || (model.ItemsId!.Contains(i.ItemId)))
                .Where(i => model.ReferenceType == null || (model.ReferenceType!.Contains((int)i.ReferenceType)));
                

            // The first projection is the shape the loader works on for filtering and sorting; the
            // second shapes the rows that are returned.
            var result = await q.ProjectToWithDxAsync(
                p => new CustomAdjustmentModelV3
                {
                    Id = p.Id,
                    TransDate = p.TransDate,
                    BatchNumber = p.BatchNumber,
                    BarCode = p.BarCode,
                    Notes = p.Notes,
                    CreatedByName = p.CreatedAuditEntry != null ? p.CreatedAuditEntry.UserName : null,
                    UpdatedByName = p.UpdatedAuditEntry != null ? p.UpdatedAuditEntry.UserName : null,

                    Inventory = p.Inventory != null && p.Inventory.Name!="default"? new DropdownWithUnitsModelV3 { Id = p.Inventory.Id, Name = p.Inventory.Name } : null,

                    Item = p.Item != null ? new ItemDropdownModel { Id = p.Item.Id, Name = p.Item.Name, ExpireBasedOnBatches = p.Item.ExpireBasedOnBatches } : null,
                    Quantity = p.AvailableQuantity==null?0: p.AvailableQuantity,

                    MeasureUnit = p.ItemMeasureUnit != null && p.ItemMeasureUnit.MeasureUnit != null
                                    ? new MeasureUnitDropdownModel { Id = p.ItemMeasureUnit.MeasureUnit.Id, Name = p.ItemMeasureUnit.MeasureUnit.Name }
                                    : null,

                    DamageType = p.DamagesType != null
                                    ? new DamageTypeLookupV3 { Id = p.DamagesType.Id, Name = p.DamagesType.Type }
                                    : null,

                    PurchaseInvoice = p.PurchaseInvoicedetail != null && p.PurchaseInvoicedetail.PurchaseInvoice != null
                                    ? new DropdownModel { Id = p.PurchaseInvoicedetail.PurchaseInvoice.Id, Name = p.PurchaseInvoicedetail.PurchaseInvoice.No }
                                    : null,

                    PricePerUnit = p.PurchasePrice,
                    ItemExpiryDate = (DateTime)p.ItemExpiryDate!,

                    Department = p.Inventory != null && p.Inventory.Department != null
                                    ? new DepartmentLookupModel3 { Id = p.Inventory.Department.Id, Name = p.Inventory.Department.Name }
                                    : null
                },
                model.LoadOptions,
                p => p.Select(i => new CustomAdjustmentModelV3
                    {
                        Id = i.Id,
                        TransDate = i.TransDate,
                        Inventory = new DropdownWithUnitsModelV3 { Id = (Guid)i.InventoryId!, Name = i.Inventory!.Name },
                        Item = new ItemDropdownModel { Id = (Guid)i.ItemId!, Name = i.Item!.Name, Code = i.Item.Code, ExpireBasedOnBatches = i.Item.ExpireBasedOnBatches },
                        MeasureUnit = new MeasureUnitDropdownModel { Id = (Guid)i.ItemMeasureUnitId!, Name = i.ItemMeasureUnit!.MeasureUnit!.Name },
                        Quantity = i.AvailableQuantity,
                        BarCode = i.BarCode,
                        BatchNumber = i.BatchNumber,
                        CreatedByName = i.CreatedAuditEntry!.UserName,
                        UpdatedByName = i.UpdatedAuditEntry!.UserName,
                        PurchaseInvoice = i.PurchaseInvoicedetail != null ? new DropdownModel { Id = (Guid)i.PurchaseInvoicedetail.PurchaseInvoiceId!, Name = i.PurchaseInvoicedetail.PurchaseInvoice!.No } : null,
                        DamageType = new DamageTypeLookupV3 { Id = (Guid)i.DamagesTypeId!, Name = i.DamagesType!.Type },
                        Department = new DepartmentLookupModel3 { Id = (Guid)i.Inventory!.DepartmentId!, Name = i.Inventory.Department!.Name },
                        DepartmentType = i.Inventory.Department.DepartmentType,
                        PricePerUnit = i.PurchasePrice!.GetValueOrDefault(),
                        ItemExpiryDate = i.ItemExpiryDate!.Value  
                    }));

            return new PaginationModel<CustomAdjustmentModelV3>
            {
                Data = result.Data,
                TotalCount = result.TotalCount,
                Summary = result.Summary
            };
        }
        /// <summary>
        /// Unlike the other overloads, this one keeps only entries whose ReferenceType is 1, on top
        /// of the filters below.
        /// </summary>
        public async Task<IEnumerable<TResult>> SearchAsync<TResult>(FilterModel model, Expression<Func<InventoryDetail, TResult>> target)
        {
            var q =  _context.InventoryDetails.IgnoreQueryFilters().AsNoTracking()
                .Where(i => i.IsDeleted == model.DeletedInventory && (int)i.ReferenceType==1)
                // 1) الفلاتر
                .Where(i => model.InventoryId == null || i.InventoryId == model.InventoryId)
                .Where(i => model.ToDate == null || i.TransDate <= model.ToDate)
                .Where(i => model.FromDate == null || i.TransDate >= model.FromDate)
                .Where(i => model.ItemsId == null || (model.ItemsId!.Contains(i.ItemId)))
                .Where(i => model.ReferenceType == null || (model.ReferenceType!.Contains((int)i.ReferenceType)));
                

            // 2) الإسقاط
            var projected = q.Select(target);

            // 3) الفرز
            if (projected is IQueryable<TResult> qq)
                projected = qq.OrderByDescending("Id");

            // 4) التنفيذ
            var list = await projected.ToListAsync();
            return list;
        }

        public async Task<IEnumerable<OutputModel>> SearchAsync(FilterModel model)
        {
            var q = _context.InventoryDetails.IgnoreQueryFilters().AsNoTracking()
                .Where(i => i.IsDeleted == model.DeletedInventory)
                // 1) الفلاتر
                .Where(i => model.InventoryId == null || i.InventoryId == model.InventoryId)
                .Where(i => model.ToDate == null || i.TransDate <= model.ToDate)
                .Where(i => model.FromDate == null || i.TransDate >= model.FromDate)
                .Where(i => model.ItemsId == null || (model.ItemsId!.Contains(i.ItemId)))
                .Where(i => model.ReferenceType == null || (model.ReferenceType!.Contains((int)i.ReferenceType)));

            // AsDropDown and AsDropdown must be translatable by EF for this query to run on the
            // server.
            var result = q.Select(i => new OutputModel
            {
                Inventory=i.Inventory!.AsDropDown(),
                Item = i.Item!.AsDropDown(),
                ItemsUnit=i.ItemMeasureUnit!.MeasureUnit!.AsDropdown(),
                Quantity=i.AvailableQuantity,
                PurchasePrice = i.PurchasePrice,
                BarCode = i.BarCode,
                BatchNumber = i.BatchNumber,
                ExpiryDate=i.ItemExpiryDate,
                // آمن مع TPH
                DamagesId = i.DamagesTypeId,
                DamageType = i.DamagesType!.Type,
                CreatedByName = i.CreatedAuditEntry!.UserName??"",
                UpdatedByName = i.UpdatedAuditEntry!.UserName??"",
                Department =i.Inventory!.Department!.AsDropDown(),
                DepartmentType = i.Inventory.Department != null ? i.Inventory.Department.DepartmentType : null
            });
            return await result.ToListAsync();
        }

        /// <summary>
        /// Finds entries whose expiry falls within the item's AlertDaysInSales. The day count
        /// truncates toward zero, so an entry that expired 0.9 days ago counts as 0 days and is
        /// included. With isExpiry set, only items that expire by batches qualify; otherwise only
        /// entries whose DamagesTypeId is 3 do.
        /// </summary>
        public async Task<IEnumerable<TResult>> GetExpirationAlertItemAsync<TResult>(Expression<Func<InventoryDetail, TResult>> target,bool isExpiry)
        {
            var q =  _context.InventoryDetails.IgnoreQueryFilters().AsNoTracking().Where(p=>p.Item.AlertDaysInSales>0&& p.ItemExpiryDate!=null)
                               .Where(i => (DiffDays((DateTime)i.ItemExpiryDate!, DateTime.Now) <= i.Item.AlertDaysInSales)
                               && (isExpiry ? i.Item.ExpireBasedOnBatches : i.DamagesTypeId == 3));
            // الإسقاط
            var projected = q.Select(target);
            var list = await projected.ToListAsync();
            return list;
        }
        public async Task<IEnumerable<OutputModel>> GetExpirationAlertItemAsync(bool isExpiry)
        {
            var q = _context.InventoryDetails.IgnoreQueryFilters().AsNoTracking().Where(p => p.Item.AlertDaysInSales > 0 && p.ItemExpiryDate != null)
                               .Where(i => (DiffDays((DateTime)i.ItemExpiryDate!, DateTime.Now) <= i.Item.AlertDaysInSales)
                               && (isExpiry ? i.Item.ExpireBasedOnBatches : i.DamagesTypeId == 3));

            var result = q.Select(i => new OutputModel
            {
                Inventory = i.Inventory!.AsDropDown(),
                Item = i.Item!.AsDropDown(),
                ItemsUnit = i.ItemMeasureUnit!.MeasureUnit!.AsDropdown(),
                Quantity = i.AvailableQuantity,
                PurchasePrice = i.PurchasePrice,
                BarCode = i.BarCode,
                BatchNumber = i.BatchNumber,
                ExpiryDate = i.ItemExpiryDate,
                // آمن مع TPH
                DamagesId = i.DamagesTypeId,
                DamageType = i.DamagesType!.Type,
                CreatedByName = i.CreatedAuditEntry!.UserName ?? "",
                UpdatedByName = i.UpdatedAuditEntry!.UserName ?? "",
                Department = i.Inventory!.Department!.AsDropDown(),
                DepartmentType = i.Inventory.Department != null ? i.Inventory.Department.DepartmentType : null
            });
            return await result.ToListAsync();
        }
        /// <summary>
        /// The cast truncates toward zero. For example, 2.9 days gives 2 and -1.5 days gives -1.
        /// </summary>
        int DiffDays(DateTime date1, DateTime date2)
        {
            return (int)(date1 - date2).TotalDays;
        }
        public async Task<IEnumerable<ItemNearFinishModel>> GetItemNearFinishAsync(Guid? departmentId = null)
        {
            // Includes load Item with its units, the purchase invoice chain down to TargetAccount,
            // and Inventory, because the grouping after this reads them as objects. Only items
            // with AlertInSales set and MinimumQuantity above zero are considered.
            var query = _context.InventoryDetails.Include(p=>p.Item).ThenInclude(p=>p.ItemMeasureUnits).ThenInclude(p=>p.MeasureUnit)
                .Include(p=>p.PurchaseInvoicedetail)
                .ThenInclude(p=>p.PurchaseInvoice)
                .ThenInclude(p=>p.TargetAccount).Include(p=>p.Inventory).Where(p=>p.Item.AlertInSales  && p.Item.MinimumQuantity>0);
            // With no department given, entries from every department are pooled into one total
            // per item.
            if (departmentId.HasValue)
            {
                query = query.Where(p=>p.Inventory.DepartmentId ==  departmentId);
            }
            // The group filter and projection run in memory after ToListAsync, because grouping by
            // the Item entity and reading ItemMeasureUnits is done on loaded objects. Because rows
            // come sorted by ItemExpiryDate descending, g.First() takes the entry with the latest
            // expiry, so ExpiryDate, TargetAccountName and PicePrice all come from that one entry.
            // An item shows only when its total is above zero and at or below MinimumQuantity:
            // with MinimumQuantity 10, entries of 4 and 5 (total 9) show, but a total of 0 or 12
            // does not.
            var list= (await query.OrderByDescending(p=>p.ItemExpiryDate).ToListAsync()).GroupBy(p=>p.Item).Where(g=>g.Sum(p=>p.AvailableQuantity)>0&& g.Sum(p => p.AvailableQuantity) <= g.Key.MinimumQuantity)
                .Select(g => new ItemNearFinishModel { ExpiryDate =g.First().ItemExpiryDate, Name=g.Key.Name,Quantity=g.Sum(k=>k.AvailableQuantity).TrimDecimal(), TargetAccountName=g.First().PurchaseInvoicedetail?.PurchaseInvoice?.TargetAccount?.Name??string.Empty, Item = new Core.Shared.KeyValuePair { Key = g.Key.Id, Value = g.Key.Name },
                    MeasureUnit =new Core.Shared.KeyValuePair { Key= g.Key.ItemMeasureUnits.Where(i=>i.Quantity==1).FirstOrDefault()?.MeasureUnitId?? Guid.Empty, Value= g.Key.ItemMeasureUnits.Where(i => i.Quantity == 1).FirstOrDefault()?.MeasureUnit?.Name?? string.Empty },PicePrice=g.First().PurchasePrice }).ToList();
            return list;
        }
        public async Task<IEnumerable<InventoriesPriceModel>> CalculateInventoriesPrice(CalculationType calculationType)
        {
            var invPrice = await GetInventoriesPriceAsync(calculationType);
            return
                [
                    new InventoriesPriceModel
                    {
                        // The amount is formatted with the current culture's default decimal
                        // format.
                        Text = $"{Messages.InventoriesPrice}: {invPrice} {Messages.PoundCurrency}"

                    }
                ];
        }
        public async Task<decimal> GetInventoriesPriceAsync(CalculationType calculationType)
        {
            // Any value other than AveragePrice and RealPrice, including new enum members, falls
            // back to the last purchase price.
            decimal invPrice = calculationType switch
            {
                CalculationType.AveragePrice => await CalculateAveragePriceAsync(),
                CalculationType.RealPrice => await CalculateRealPriceAsync(),
                _ => await CalculateLastPurchasePriceAsync()
            };
            return invPrice;
        }

        public async Task<IEnumerable<SalesModel>> GetItemsByNameAsync(string name, Guid inventoryId, bool inclusive = false, bool IncludeSpace = false, bool AnyWord = false, CancellationToken cancellationToken = default)
        {
            // Only entries in the given inventory with a nonzero quantity are searched; negative
            // quantities are included.
            var query = _context.InventoryDetails.IgnoreQueryFilters().Where(i => i.AvailableQuantity != 0 && i.InventoryId == inventoryId);
            #region Data
            // Diacritics are removed from the term only. Names stored with diacritics are compared
            // unchanged.
            var nameClean = name.Trim().DiacriticsInsensitive();
            // Builds the item filter as an expression so EF can translate it. A term made only of
            // digits, or one holding any dash character, is matched against Code; anything else is
            // matched against Name. An empty or blank term yields a predicate that matches
            // nothing.
            Func<string, Expression<Func<Item, bool>>> buildNamePredicate = searchTerm =>
            {
                var nameClean = searchTerm.Trim();
                if (string.IsNullOrWhiteSpace(nameClean))
                    return p => false;

                // These are the hyphen and the Unicode dash characters, so a code typed with any
                // of them is treated as a code search.
                string dashVariants = "-‐‑‒–—―";

                bool hasDash = dashVariants.Any(d => nameClean.Contains(d));
                bool isCode = hasDash || nameClean.All(char.IsDigit);

                if (isCode)
                {
                    // With IncludeSpace, spaces are removed from both sides before comparing, so a
                    // term "AB 12" also matches a code "AB12".
                    if (IncludeSpace)
                    {
                        return p =>
                            p.Code != null && (
                                p.Code.Contains(nameClean) ||
                                p.Code.ToLower().Contains(nameClean.ToLower()) ||
                                p.Code.Replace(" ", "").Contains(nameClean.Replace(" ", "")) ||
                                p.Code.Replace(" ", "").ToLower().Contains(nameClean.Replace(" ", "").ToLower())
                            );
                    }
                    else
                    {
                        return p =>
                            p.Code != null && (
                                p.Code.Contains(nameClean) ||
                                p.Code.ToLower().Contains(nameClean.ToLower())
                            );
                    }
                }
                else
                {
                    // With AnyWord, an item matches when its name holds any single word of the
                    // term. For example, "red box" matches both "red pen" and "box lid".
                    if (AnyWord)
                    {
                        // Splitting on spaces with RemoveEmptyEntries means repeated spaces do not
                        // produce empty words. An empty word would match every name.
                        var words = nameClean.Split([' '], StringSplitOptions.RemoveEmptyEntries);
                        return p => words.Any(word =>
                            p.Name.Contains(word) || p.Name.ToLower().Contains(word.ToLower())
                        );
                    }
                    else
                    {
                        if (IncludeSpace)
                        {
                            return p =>
                                p.Name.Contains(nameClean) ||
                                p.Name.ToLower().Contains(nameClean.ToLower()) ||
                                p.Name.Replace(" ", "").Contains(nameClean.Replace(" ", "")) ||
                                p.Name.Replace(" ", "").ToLower().Contains(nameClean.Replace(" ", "").ToLower());
                        }
                        else
                        {
                            return p =>
                                p.Name.Contains(nameClean) ||
                                p.Name.ToLower().Contains(nameClean.ToLower());
                        }
                    }
                }
            };
            var predicateItems = buildNamePredicate(nameClean);
            #endregion

            // AsExpandable lets LinqKit inline predicateItems.Invoke into SQL. Without it, EF
            // cannot translate the invoked expression.
            var q = await query
      .AsNoTracking()
      .AsExpandable()
      .Where(i => predicateItems.Invoke(i.Item!))
      .Select(item => new SalesModel()
      {
          Item = item.Item!.AsDropDown(),
          ItemId = (Guid)item.ItemId!,
          InventoryId = item.Inventory!.AsDropDown(),
          ItemsUnit = item.ItemMeasureUnit!.MeasureUnit!.AsDropdown(),
          Barcode = item.Item.Barcode,
          QtyAvailable = item.AvailableQuantity,
          ItemUnitId = item.ItemMeasureUnit!.MeasureUnitId!.Value,
          PriceAfterDiscount = item.SalesPrice ?? 0,
          HasTax = true,
          ItemTaxes = item.Item.ItemTaxes.Select(it => new ItemTaxDropdownModel
          {
              Id = it.Id,
              Percentage = it.Percentage ?? 0,
          }).ToList(),
          Code = item.Item.Code,
          ExpireBasedOnBatches = item.Item.ExpireBasedOnBatches,
          MustHaveExpiry = item.ItemExpiryDate != null && item.Item.ExpireBasedOnBatches,
          ExpiryData = item.ItemExpiryDate,
          BatchNumber = item.BatchNumber,
          SalesPrice = item.SalesPrice ?? 0,
          Quantity = 1
      })
      .Distinct()
      .Take(900)
      .ToListAsync(cancellationToken);


            return q;
        }
        public async Task<IEnumerable<SalesModel>> AdvancedSearchOrigenNumberAsync(string name, Guid inventoryId)
        {
            var result = await _context.InventoryDetails.IgnoreQueryFilters().Where(i => i.AvailableQuantity != 0
                                                    && i.InventoryId == inventoryId
                                                    && i.Item.Name.Contains(name)).Select(item => new SalesModel()
                                                    {
                                                        Item = item.Item!.AsDropDown(),
                                                        ItemId = (Guid)item.ItemId!,
                                                        InventoryId = item.Inventory!.AsDropDown(),
                                                        ItemsUnit = item.ItemMeasureUnit!.MeasureUnit!.AsDropdown(),
                                                        Barcode = item.Item.Barcode,
                                                        QtyAvailable = item.AvailableQuantity,
                                                        ItemUnitId = item.ItemMeasureUnit!.MeasureUnitId!.Value,
                                                        PriceAfterDiscount = item.SalesPrice ?? 0,
                                                        HasTax = true,
                                                        ItemTaxes = item.Item.ItemTaxes.Select(it => new ItemTaxDropdownModel
                                                        {
                                                            Id = it.Id,
                                                            Percentage = it.Percentage ?? 0,
                                                        }).ToList(),
                                                        Code = item.Item.Code,
                                                        ExpireBasedOnBatches = item.Item.ExpireBasedOnBatches,
                                                        MustHaveExpiry = item.ItemExpiryDate != null && item.Item.ExpireBasedOnBatches,
                                                        ExpiryData = item.ItemExpiryDate,
                                                        BatchNumber = item.BatchNumber,
                                                        SalesPrice = item.SalesPrice ?? 0,
                                                        Quantity = 1
                                                    })
                                                    ?.Distinct()
                                                    .Take(900)
                                                    .ToListAsync();
            return result;
        }


        /// <summary>
        /// Sums AvailableQuantity across all units and batches of the item in one inventory,
        /// including soft-deleted rows. An empty match sums to 0.
        /// </summary>
        public async Task<decimal> GetItemAvailableQuantityAsync(Guid inventoryId, Guid itemId)
            => await _context.InventoryDetails.IgnoreQueryFilters().Where(i => i.InventoryId == inventoryId && i.ItemId == itemId).SumAsync(i => i.AvailableQuantity);
        /// <summary>
        /// Same total as above but across every inventory.
        /// </summary>
        public async Task<decimal> GetGlobalOnHandBaseQuantityAsync(Guid itemId,  CancellationToken cancellationToken = default)
        {
            return await _context.InventoryDetails
                                 .IgnoreQueryFilters()
                                 .Where(i => i.ItemId == itemId)
                                 .SumAsync(i => i.AvailableQuantity, cancellationToken);
        }
        /// <summary>
        /// Values the stock as the sum over entries of AvailableQuantity times BaseConversionFactor
        /// times PurchasePrice divided by BaseConversionFactor. For example, 5 units, factor 12 and
        /// price 24 give 5 * 12 * (24 / 12) = 120. Entries without a purchase price or item are
        /// skipped. Grouping by a constant lets both sums come back in one row. On an empty table
        /// FirstOrDefaultAsync gives null, and the method returns 0.
        /// </summary>
        private async Task<decimal> CalculateAveragePriceAsync()
        {
            var summary = await _context.InventoryDetails.IgnoreQueryFilters()
                .Where(id => id.PurchasePrice != null && id.Item != null)
                .GroupBy(id => 1)
                .Select(g => new
                {
                    TotalQuantity = g.Sum(id => id.AvailableQuantity * id.Item.BaseConversionFactor),
                    TotalValue = g.Sum(id =>
                        id.AvailableQuantity * id.Item.BaseConversionFactor *
                        (id.PurchasePrice /id.Item.BaseConversionFactor))
                })
                .FirstOrDefaultAsync();
            // Only TotalValue is returned. TotalQuantity is computed but not read here.
            decimal totalValue = (decimal)(summary?.TotalValue ?? 0);
            return totalValue;
        }


        private static readonly ConcurrentDictionary<string, int> _barcodesNumericByDatabase = new();
        private async Task<decimal> CalculateRealPriceAsync()
        {
            var query = _context.InventoryDetails.IgnoreQueryFilters().Include(id => id.PurchasePrice);
            var total = await query.SumAsync(i => i.AvailableQuantity * i.PurchasePrice);
            return total ?? 0;
        }
        private async Task<decimal> CalculateLastPurchasePriceAsync()
        {
            var query = _context.InventoryDetails.IgnoreQueryFilters().Include(id => id.PurchasePrice);
            var total = await query.SumAsync(i => i.AvailableQuantity * i.PurchasePrice); ;
            return total??0;
        }


        /// <summary>
        /// Reports per item and measure unit the purchase invoice quantity received minus the
        /// on-hand quantity. For example, 100 received and 70 still on hand gives 30. Both sides
        /// use the same inventory, date and item filters, the purchase side by InvoiceDate and the
        /// on-hand side by TransDate.
        /// </summary>
        public async Task<PaginationModel<CustomDamageModelV3>> SearchItemAggregatedV3Async(FilterModelV3 model)
        {
            // Normalize load options with model-specific configuration
            model.LoadOptions?.Normalize<InventoryDetailConfiguration>();

            // Subquery: Total received quantities from purchase invoices
            var receivedSubQ = _context.PurchaseInvoicedetails.IgnoreQueryFilters().AsNoTracking()
                .Where(pii => (model.InventoryId == null || pii.PurchaseInvoice!.InventoryId == model.InventoryId))
                .Where(pii => (model.ToDate == null || pii.PurchaseInvoice!.InvoiceDate <= model.ToDate))
                .Where(pii => (model.FromDate == null || pii.PurchaseInvoice!.InvoiceDate >= model.FromDate))
                .Where(pii => (model.ItemsId == null || model.ItemsId.Contains(pii.ItemId)))
                .GroupBy(pii => new
                {
                    pii.ItemId,
                    pii.ItemMeasureUnitId,
                    ItemName = pii.Item!.Name,
                    ItemCode = pii.Item.Code,
                    pii.Item.ExpireBasedOnBatches,
                    MeasureUnitId = pii.ItemMeasureUnit!.MeasureUnitId,
                    MeasureUnitName = pii.ItemMeasureUnit.MeasureUnit!.Name
                })
                .Select(g => new
                {
                    g.Key.ItemId,
                    g.Key.ItemMeasureUnitId,
                    g.Key.ItemName,
                    g.Key.ItemCode,
                    g.Key.ExpireBasedOnBatches,
                    g.Key.MeasureUnitId,
                    g.Key.MeasureUnitName,
                    Received = g.Sum(x => x.Quantity)
                });

            // Subquery: Current on-hand quantities from inventory details
            var onHandSubQ = _context.InventoryDetails.IgnoreQueryFilters().AsNoTracking()
                .Where(id => (int)id.ReferenceType == 1)
                .Where(id => (model.InventoryId == null || id.InventoryId == model.InventoryId))
                .Where(id => (model.ToDate == null || id.TransDate <= model.ToDate))
                .Where(id => (model.FromDate == null || id.TransDate >= model.FromDate))
                .Where(id => (model.ItemsId == null || model.ItemsId.Contains(id.ItemId)))
                .GroupBy(id => new { id.ItemId, id.ItemMeasureUnitId })
                .Select(g => new
                {
                    g.Key.ItemId,
                    g.Key.ItemMeasureUnitId,
                    OnHandSum = g.Sum(x => x.AvailableQuantity)
                });

            // Main query: Calculate net quantities (received - on-hand) per item/unit combination
            var q = from x in receivedSubQ
                    join y in onHandSubQ
                        on new { x.ItemId, x.ItemMeasureUnitId }
                        equals new { y.ItemId, y.ItemMeasureUnitId } into joined
                    from y in joined.DefaultIfEmpty()
                    let qty = (x.Received ?? 0m) - (y != null ? y.OnHandSum : 0m)
                    where (model.NonAvailableQuantity!.AsBool() || qty > 0)
                    where (model.ItemsId == null || model.ItemsId.Contains(x.ItemId))
                          && (model.DamagesTypesId == null || !model.DamagesTypesId.Any() || model.DamagesTypesId.Contains(ConstantValues.DamagesTypes.Damaged))
                    select new CustomDamageModelV3
                    {
                        // The damage type is filled in only when exactly one damage type was
                        // requested.
                        DamagesType = new DamageTypeLookupV3
                        {
                            Id = (model.DamagesTypesId != null && model.DamagesTypesId!.Count() == 1) ? ConstantValues.DamagesTypes.Damaged : null as Guid?,
                            Name = (model.DamagesTypesId != null && model.DamagesTypesId!.Count() == 1) ? "تالف" : null!
                        },
                        Item = new ItemDropdownModel
                        {
                            Id = (Guid)x.ItemId!,
                            Name = x.ItemName,
                            Code = x.ItemCode,
                            ExpireBasedOnBatches = x.ExpireBasedOnBatches
                        },
                        ItemMeasureUnit = new MeasureUnitDropdownModel
                        {
                            Id = (Guid)x.MeasureUnitId!,
                            Name = x.MeasureUnitName
                        },
                        Quantity = qty
                    };

            // Apply loader with normalized options
            var loadOpts = model.LoadOptions;
            var result = await q.ProjectToWithDxAsync(
                p => new CustomDamageModelV3
                {
                    Item = new ItemDropdownModel
                    {
                        Id = p.Item.Id,
                        Name = p.Item.Name,
                        Code = p.Item.Code,
                        ExpireBasedOnBatches = p.Item.ExpireBasedOnBatches
                    },
                    ItemMeasureUnit = p.ItemMeasureUnit,
                    Quantity = p.Quantity,
                },
                loadOpts,
                p => p.Select(i => new CustomDamageModelV3
                {
                    Item = new ItemDropdownModel
                    {
                        Id = i.Item.Id,
                        Name = i.Item.Name,
                        Code = i.Item.Code,
                        ExpireBasedOnBatches = i.Item.ExpireBasedOnBatches
                    },
                    ItemMeasureUnit = i.ItemMeasureUnit,
                    Quantity = i.Quantity
                }));

            return new PaginationModel<CustomDamageModelV3>
            {
                Data = result.Data,
                TotalCount = result.TotalCount,
                Summary=result.Summary
            };
        }


        /// <summary>
        /// Returns batches with stock above zero in the order: entries with an expiry date first,
        /// then earliest expiry, then the earliest created. Entries with no expiry date come last.
        /// </summary>
        public async Task<IEnumerable<InventoryDetail>> GetBatchesForItemInInventoryAsync(Guid itemId, Guid inventoryId)
        {
            return await _context.InventoryDetails.IgnoreQueryFilters()
                .Where(i => i.ItemId == itemId && i.InventoryId == inventoryId && i.AvailableQuantity > 0)
                .OrderBy(i => i.ItemExpiryDate == null)
                .ThenBy(i => i.ItemExpiryDate)
                .ThenBy(i => i.CreatedAuditEntry!.Created)
                .ToListAsync();
        }

        /// <summary>
        /// The barcode must equal the item's Barcode exactly.
        /// </summary>
        public async Task<IEnumerable<SalesModel>> GetItemsByBarCodeAsync(string barcode, Guid inventoryId, CancellationToken cancellationToken = default)
        {
            var result = await _context.InventoryDetails.IgnoreQueryFilters().Where(i => i.AvailableQuantity != 0
                                                    && i.InventoryId == inventoryId
                                                    && i.Item.Barcode==barcode)
                .Select(item => new SalesModel()
                {
                    Item = item.Item!.AsDropDown(),
                    ItemId = (Guid)item.ItemId!,
                    InventoryId = item.Inventory!.AsDropDown(),
                    ItemsUnit = item.ItemMeasureUnit!.MeasureUnit!.AsDropdown(),
                    Barcode = item.Item.Barcode,
                    QtyAvailable = item.AvailableQuantity,
                    ItemUnitId = item.ItemMeasureUnit!.MeasureUnitId!.Value,
                    PriceAfterDiscount = item.SalesPrice ?? 0,
                    HasTax = true,
                    ItemTaxes = item.Item.ItemTaxes.Select(it => new ItemTaxDropdownModel
                    {
                        Id = it.Id,
                        Percentage = it.Percentage ?? 0,
                    }).ToList(),
                    Code = item.Item.Code,
                    ExpireBasedOnBatches = item.Item.ExpireBasedOnBatches,
                    MustHaveExpiry = item.ItemExpiryDate != null && item.Item.ExpireBasedOnBatches,
                    ExpiryData = item.ItemExpiryDate,
                    BatchNumber = item.BatchNumber,
                    SalesPrice = item.SalesPrice ?? 0,
                    Quantity = 1
                })
                ?.Distinct()
                .Take(900)
                .ToListAsync(cancellationToken);
            return result;
        }

        public async Task<IEnumerable<SalesModel>> GetItemsByNameAsync1(string name, Guid inventoryId, bool inclusive = false, bool IncludeSpace = false, bool AnyWord = false, CancellationToken cancellationToken = default)
        {
            var query = _context.InventoryDetails.IgnoreQueryFilters().Where(i => i.AvailableQuantity != 0
                                                    && i.InventoryId == inventoryId);
            #region Data
            var nameClean =name.Trim().DiacriticsInsensitive();
            // Unlike the other overload, this builder tests the outer nameClean and ignores
            // searchTerm, so the argument passed below is what is used only because both values
            // are the same.
            Func<string, Expression<Func<Item, bool>>> buildNamePredicate = searchTerm =>
            {
                if (string.IsNullOrWhiteSpace(nameClean))
                {
                    return p => false;
                }

                string dashVariants = DashHelper.GetDashVariants();

                bool hasDash = dashVariants.Any(d => nameClean.Contains(d));
                bool isCode = hasDash || nameClean.All(char.IsDigit);

                if (isCode)
                {
                    if (IncludeSpace)
                    {
                        // With inclusive set, the code search is a plain case-sensitive Contains
                        // with no lowercase or space-stripping variants.
                        if (inclusive)
                            return p => p.Code != null && p.Code.Contains(nameClean);
                        else
                            return p => p.Code != null &&
                                (
                                    p.Code.Contains(nameClean) ||
                                    p.Code.ToLower().Contains(nameClean.ToLower()) ||
                                    p.Code.Replace(" ", "").Contains(nameClean.Replace(" ", "")) ||
                                    p.Code.Replace(" ", "").ToLower().Contains(nameClean.Replace(" ", "").ToLower()) 
                                );
                    }
                    else
                    {
                        if (inclusive)
                            return p => p.Code != null && p.Code.Contains(nameClean);
                        else
                            return p => p.Code != null &&
                                (p.Code.Contains(nameClean) ||
                                 p.Code.ToLower().Contains(nameClean.ToLower()));
                    }
                }
                else
                {
                    if (AnyWord)
                    {
                        var words = nameClean.Split([' '], StringSplitOptions.RemoveEmptyEntries);

                        return p => words.Any(word =>
                              p.Name.Contains(word) ||
                             p.Name.ToLower().Contains(word.ToLower())
                        );
                    }
                    else
                    {
                        if (IncludeSpace)
                        {
                            // The name search here also checks FullDedication. With inclusive set,
                            // only plain Contains is used on both fields.
                            if (inclusive)
                                return p => p.Name.Contains(nameClean) || p.FullDedication.Contains(nameClean);
                            else
                                return p => p.Name.Contains(nameClean) ||
                                            p.Name.ToLower().Contains(nameClean.ToLower()) || p.FullDedication.Contains(nameClean) || p.FullDedication.ToLower().Contains(nameClean.ToLower()) ||
                                            p.Name.Replace(" ", "").Contains(nameClean.Replace(" ", "")) ||
                                            p.Name.Replace(" ", "").ToLower().Contains(nameClean.Replace(" ", "").ToLower()) || p.FullDedication.Replace(" ", "").ToLower().Contains(nameClean.Replace(" ", "").ToLower()) ||

                                                p.FullDedication.Replace(" ", "").ToLower().Contains(nameClean.Replace(" ", "").ToLower());
                        }
                        else
                        {
                            // Without IncludeSpace, FullDedication must equal the term exactly
                            // rather than contain it.
                            if (inclusive)
                                return p => p.Name.Contains(nameClean) || p.FullDedication==(nameClean);
                            else
                                return p => p.Name.Contains(nameClean) ||
                                            p.Name.ToLower().Contains(nameClean.ToLower())
                                             || p.FullDedication == (nameClean);
                        }
                    }
                }
            };
            var predicateItems = buildNamePredicate(nameClean);
            #endregion
            return await query
              .AsExpandable()
              .Where(i => predicateItems.Invoke(i.Item!))
                .Select(item => new SalesModel()
                {
                    Item = item.Item!.AsDropDown(),
                    ItemId = (Guid)item.ItemId!,
                    InventoryId = item.Inventory!.AsDropDown(),
                    ItemsUnit = item.ItemMeasureUnit!.MeasureUnit!.AsDropdown(),
                    Barcode = item.Item.Barcode,
                    QtyAvailable = item.AvailableQuantity,
                    Balance = item.AvailableQuantity/item.ItemMeasureUnit!.Quantity!.Value.Abs(),
                    ItemUnitId = item.ItemMeasureUnit!.MeasureUnitId!.Value,
                    PriceAfterDiscount = item.SalesPrice ?? 0,
                    HasTax = true,
                    ItemTaxes = item.Item.ItemTaxes.Select(it => new ItemTaxDropdownModel
                    {
                        Id = it.Id,
                        Percentage = it.Percentage ?? 0,
                    }).ToList(),
                    Code =item.Item.Code,
                    ExpireBasedOnBatches = item.Item.ExpireBasedOnBatches,
                    MustHaveExpiry = item.ItemExpiryDate != null && item.Item.ExpireBasedOnBatches,
                    ExpiryData = item.ItemExpiryDate ,
                    BatchNumber = item.BatchNumber,
                    PricePurchase=item.PurchasePrice??0,
                    SalesPrice = item.SalesPrice ?? 0,
                    Quantity = 1
                })
                ?.Distinct()
                .Take(900)
                .ToListAsync(cancellationToken);
        }
        
        /// <summary>
        /// This overload uses a plain Contains on Name, with no code detection or space handling.
        /// </summary>
        public async Task<IEnumerable<SalesModel>> GetItemsByNameAsync(string name, Guid inventoryId)
        {
            return await _context.InventoryDetails.IgnoreQueryFilters()
                .Where(i => i.AvailableQuantity != 0
                         && i.InventoryId == inventoryId
                         && i.Item!.Name.Contains(name))
                .Select(item => new SalesModel()
                {
                    Item = item.Item!.AsDropDown(),
                    ItemId = (Guid)item.ItemId!,
                    InventoryId = item.Inventory!.AsDropDown(),
                    ItemsUnit = item.ItemMeasureUnit!.MeasureUnit.AsDropdown(),
                    Barcode = item.Item.Barcode,
                    QtyAvailable = item.AvailableQuantity,
                    ItemUnitId = item.ItemMeasureUnit!.MeasureUnitId!.Value,
                    PriceAfterDiscount = item.SalesPrice ?? 0,
                    HasTax = true,
                    ExpireBasedOnBatches = item.Item.ExpireBasedOnBatches,

                    ItemTaxes = item.Item.ItemTaxes.Select(it => new ItemTaxDropdownModel
                    {
                        Id = it.Id,
                        Percentage = it.Percentage ?? 0,
                    }).ToList(),
                    MustHaveExpiry = item.ItemExpiryDate != null && item.Item.ExpireBasedOnBatches,
                    ExpiryData = item.ItemExpiryDate,
                    BatchNumber = item.BatchNumber,
                    SalesPrice = item.SalesPrice ?? 0,
                    Quantity = 1
                })
                ?.Distinct()
                .Take(900)
                .ToListAsync();
        }

        /// <summary>
        /// Items with stock in another inventory and none in the main one, with the quantity held
        /// elsewhere; allowedDepartmentIds, when given, limits the other inventories to those
        /// departments.
        /// </summary>
        public async Task<IEnumerable<DailySalesReportModel>> GetItemsThatNotAvailableInMainInventoryAndAvailableInOther(Guid mainInventoryId, IReadOnlyCollection<Guid>? allowedDepartmentIds = null)
        {
            var others = _context.InventoryDetails.Where(d => d.InventoryId != mainInventoryId && d.AvailableQuantity > 0);
            if (allowedDepartmentIds is { Count: > 0 })
            {
                var deptIds = allowedDepartmentIds.ToList();
                others = others.Where(d => d.Inventory.DepartmentId.HasValue && deptIds.Contains(d.Inventory.DepartmentId.Value));
            }

            return await others
                .Where(d => !_context.InventoryDetails.Any(m => m.InventoryId == mainInventoryId && m.ItemId == d.ItemId && m.AvailableQuantity > 0))
                .GroupBy(d => new { d.ItemId, d.Item.ItemNumber, d.Item.Name })
                .Select(g => new DailySalesReportModel
                {
                    ItemNumber = g.Key.ItemNumber,
                    ItemName = g.Key.Name,
                    ItemBarcode = string.Empty,
                    BoxSizeQuantity = _context.ItemMeasureUnits.Where(mu => mu.ItemId == g.Key.ItemId && mu.Quantity > 1).Select(mu => mu.Quantity).FirstOrDefault(),
                    AvailableQuantity = g.Sum(d => d.AvailableQuantity)
                })
                .OrderBy(r => r.ItemName)
                .ToListAsync();
        }
    }
}
