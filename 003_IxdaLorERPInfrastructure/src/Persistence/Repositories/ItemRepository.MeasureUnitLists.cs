/*
 * Reads items through the base repository's queryable and turns them into three kinds of result:
 * barcode lookup rows, lists of items with their measure units, and last purchase dates. The two
 * measure-unit list methods make two database round trips. The first loads the filtered items
 * ordered by name, and the second loads their measure units joined to default barcodes. In memory,
 * each item then gets at most two of those units, matched by item id. The barcode method returns
 * one row per measure unit instead of one row per item. ApplyFilterCondition and
 * ToBarcodeReaderModel come from elsewhere in this partial class and are shared by these queries.
 */
using LinqKit;
using Microsoft.EntityFrameworkCore;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core.Entities.CustomerSupplierComponent;
using IxdaLor.ERP.Core.Entities.ItemComponent;
using IxdaLor.ERP.Core.Models.BarcodeReaders;
using IxdaLor.ERP.Core.Models.CustomerSupplierModel;
using IxdaLor.ERP.Core.Models.Enum;
using IxdaLor.ERP.Core.Models.Enum.Clothes;
using IxdaLor.ERP.Core.Models.ItemComponent;
using IxdaLor.ERP.Core.Models.ItemComponent.ItemMeasureUnit;
using IxdaLor.ERP.Core.Models.ItemComponent.MeasureUnit;
using IxdaLor.ERP.Core.Shared;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;

namespace IxdaLor.ERP.Infrastructure.Persistence.Repositories;

public partial class ItemRepository : Repository<Item>, IItemRepository
{
    /// <summary>
    /// Item filter options are applied first. The barcode restriction is added only when the array
    /// has at least one entry, so null or empty barcodes return every item the filter allows.
    /// </summary>
    public async Task<List<BarcodeReaderModel>> GetAsBarcodeProjectionAsync(string[]? barcodes, 
                                                    ItemFilterOptions? itemOptions, 
                                                    CancellationToken cancellationToken = default)
    {
        var query = base.Queryable().AsQueryable();
        query = ApplyFilterCondition(query, itemOptions);
        if (barcodes != null && barcodes.Length > 0)
        {
            // The join over measure units and their barcodes yields the item once for each barcode
            // that matches, rather than once per item.
            query = from i in query
                    from mu in i.ItemMeasureUnits
                    from b in mu.BarcodesV2
                    where barcodes.Contains(b.Value)
                    select i;
        }

        var result = await query.Select(ToBarcodeReaderModel).AsNoTracking().ToListAsync();
        // Flattens each projected item into one model per measure unit, each holding a single-unit
        // list. For example, an item with units Box and Piece becomes two models. An item whose
        // projection has no units produces no rows at all.
        return result.SelectMany(r => r.MeasureUnites.Select(mu => new BarcodeReaderModel
        {
            Item = r.Item,
            IsSizing = r.IsSizing,
            MeasureUnites = new List<UnitsModel>() { mu}
        })).ToList() ;
    }

    /// <summary>
    /// Builds one entry per filtered item with up to two measure units, each carrying its default
    /// barcode and its prices. Items with no qualifying unit get an empty list.
    /// </summary>
    public async Task<List<Item.MeasureUnitWQuntityModel>> GetAllItemsWMeasureUnitListAsync(ItemFilterOptions? 
                itemOptions = null, CancellationToken cancellationToken = default)
    {
        var itemQuery = base.Queryable().AsQueryable();
        // Ordering is descending by the lower-cased name, so case does not affect the order. This
        // order decides the order of the final result.
        itemQuery = ApplyFilterCondition(itemQuery, itemOptions)
                    .OrderByDescending(i => i.Name.ToLower());

        // Only six scalar columns are read here, so the first query stays narrow and does not load
        // navigation data.
        var items = await itemQuery
            .Select(i => new
            {
                i.Id,
                i.Name,
                i.ItemColor,
                i.ItemSize,
                i.AlertInPurchase,
                i.IsSizing
            })
            .ToListAsync(cancellationToken);

        // Returning early avoids running the second query with an empty id list.
        if (items.Count == 0)
            return new List<Item.MeasureUnitWQuntityModel>();

        var itemIds = items.Select(i => i.Id).ToList();

        // This is an inner join on barcodes filtered by IsDefault. A measure unit with no default
        // barcode is left out, and a unit with two default barcodes produces two rows.
        var measureUnitsByItem = await (from i in base.Queryable().AsNoTracking()
                                        from mu in i.ItemMeasureUnits
                                        from b in mu.BarcodesV2
                                        where itemIds.Contains(i.Id)
                                        where b.IsDefault
                                        select new
                   {
                    mu.ItemId,
                    mu.MeasureUnitId,
                    MeasureUnitName = mu.MeasureUnit.Name,
                       mu.Quantity,
                       mu.Price,
                       mu.SecondPrice,
                       mu.ThirdPrice,
                       mu.LastPurchasePrice,
                       DefaultBarcode = b.Value
                   })
            .ToListAsync(cancellationToken);

        // Keeps at most the first two rows for each item, in the order they came back. The query
        // above has no ordering, so which two are kept depends on the database. For example, units
        // A, B and C reduce to A and B.
        measureUnitsByItem = (from mu in measureUnitsByItem
                              group mu by mu.ItemId into g
                              select g.Take(2) into g
                              from mu in g
                              select mu).ToList();
        // Maps each item id to its unit models. Quantity fills both QuantityOfBox and Quantity,
        // and Price fills both SalsePrice and Price.
        var measureUnitsDict = measureUnitsByItem
            .GroupBy(mu => mu.ItemId)
            .ToDictionary(
                g => g.Key,
                g => g.Select(mu => new Item.MeasureUnitModel
                {
                    MeasureUnit = new MeasureUnitModel
                    {
                        MeasureUnit = new KeyValuePair
                        {
                            Key = mu.MeasureUnitId,
                            Value = mu.MeasureUnitName
                        },
                        Barcode = mu.DefaultBarcode,
                        QuantityOfBox = mu.Quantity,
                        SalsePrice = mu.Price,
                        SecondPrice = mu.SecondPrice,
                        ThirdPrice = mu.ThirdPrice
                    },
                    Quantity = mu.Quantity,
                    Price = mu.Price,
                    LastPurchasePrice = mu.LastPurchasePrice
                }).ToList()
            );

        // Follows the order of items from the first query. The lookup falls back to an empty list
        // when an item has no entry in the dictionary.
        var result = items.Select(item => new Item.MeasureUnitWQuntityModel
        {
            Item = new KeyValuePair
            {
                Key = item.Id,
                Value = item.Name
            },
            ItemColor = item.ItemColor,
            ItemSize = item.ItemSize,
            AlertInPurchase = item.AlertInPurchase,
            IsSizing = item.IsSizing,
            ItemMeasureUnit = measureUnitsDict.TryGetValue(item.Id, out var units) ? units : new List<Item.MeasureUnitModel>()
        }).ToList();

        return result;
    }

    /// <summary>
    /// Uses the same two queries and the same two-unit limit as GetAllItemsWMeasureUnitListAsync,
    /// but builds ItemMeasureUnitCostom entries. A change to either method's query or limit would
    /// need the same change in the other for their outputs to stay alike.
    /// </summary>
    public async Task<List<Item.MeasureUnitWQuntityModelCostom>> GetAllItemsWMeasureUnitListCostomAsync(ItemFilterOptions? 
                                    filterOptions = null, CancellationToken cancellationToken = default)
    {
        var itemQuery = base.Queryable().AsQueryable();
        itemQuery = ApplyFilterCondition(itemQuery, filterOptions)
                    .OrderByDescending(w => w.Name.ToLower());

        var items = await itemQuery
            .Select(i => new
            {
                i.Id,
                i.Name,
                i.ItemColor,
                i.ItemSize,
                i.AlertInPurchase,
                i.IsSizing
            })
            .ToListAsync(cancellationToken);

        if (items.Count == 0)
            return new List<Item.MeasureUnitWQuntityModelCostom>();

        var itemIds = items.Select(i => i.Id).ToList();

        var measureUnitsByItem = await (from i in base.Queryable().AsNoTracking()
                                        from mu in i.ItemMeasureUnits
                                        from b in mu.BarcodesV2
                                        where itemIds.Contains(i.Id)
                                        where b.IsDefault
                                        select new
                                        {
                                            mu.ItemId,
                                            mu.MeasureUnitId,
                                            MeasureUnitName = mu.MeasureUnit.Name,
                                            mu.Quantity,
                                            mu.Price,
                                            mu.SecondPrice,
                                            mu.ThirdPrice,
                                            mu.LastPurchasePrice,
                                            DefaultBarcode = b.Value
                                        })
                                        .ToListAsync(cancellationToken);

        // Same per-item limit of two rows, taken in the database's return order.
        measureUnitsByItem = (from mu in measureUnitsByItem
                              group mu by mu.ItemId into g
                              select g.Take(2) into g
                              from mu in g
                              select mu).ToList();

        var measureUnitsByItemDict = measureUnitsByItem
            .GroupBy(mu => mu.ItemId)
            .ToDictionary(
                g => g.Key,
                g => g.Select(mu => new ItemMeasureUnitCostom
                {
                    MeasureUnit = new MeasureUnitModel
                    {
                        MeasureUnit = new KeyValuePair
                        {
                            Key = mu.MeasureUnitId,
                            Value = mu.MeasureUnitName
                        },
                        Barcode = mu.DefaultBarcode,
                        QuantityOfBox = mu.Quantity,
                        SalsePrice = mu.Price,
                        SecondPrice = mu.SecondPrice,
                        ThirdPrice = mu.ThirdPrice
                    },
                    Quantity = mu.Quantity,
                    Price = mu.Price,
                    LastPurchasePrice = mu.LastPurchasePrice
                }).ToList()
        );

        // Items without a default-barcode unit get an empty ItemMeasureUnit list.
        return items.Select(item => new Item.MeasureUnitWQuntityModelCostom
        {
            Item = new KeyValuePair
            {
                Key = item.Id,
                Value = item.Name
            },
            ItemColor = item.ItemColor,
            ItemSize = item.ItemSize,
            AlertInPurchase = item.AlertInPurchase,
            IsSizing = item.IsSizing,
            ItemMeasureUnit = measureUnitsByItemDict.TryGetValue(item.Id, out var units) ? units : new List<ItemMeasureUnitCostom>()
        }).ToList();
    }

    /// <summary>
    /// For each requested id, reads the latest Date among that item's purchase transactions whose
    /// status is Posted. Ids that match no item are absent from the returned dictionary.
    /// </summary>
    public async Task<Dictionary<Guid, DateTime>> GetLastPurchaseDateByItemIdsAsync(List<Guid> itemsIds, CancellationToken cancellationToken = default)
    {
        var measures = await Queryable(c => itemsIds.Contains(c.Id)).Select(i => new
        {
            ItemId = i.Id,
            PurchaseDate = i.PurchaseTransactions.Where(p => p.PurchaseTransactionStatus == PurchaseTransactionStatus.Posted)
                                                .OrderByDescending(p => p.Date)
                                                .Select(p => p.Date)
                                                .FirstOrDefault()
            
        }).ToListAsync();


        // Grouping by ItemId and taking the first row keeps ToDictionary from throwing if an id
        // appears more than once.
        return measures.GroupBy(x => x.ItemId)
        .Select(g => g.First())
        .ToDictionary(
            m => m.ItemId,
            m => m.PurchaseDate
        );


    }
}
