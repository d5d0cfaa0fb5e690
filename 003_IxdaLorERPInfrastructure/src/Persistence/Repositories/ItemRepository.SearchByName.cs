/*
 * Searches non-deleted items whose lowercased name contains every word of the search text, and
 * returns up to 50 of them in name order, each with at most two measure units carrying quantity,
 * prices and default barcode. The work runs as two database queries. The first selects the matched
 * items' fields, and the second loads measure units for those item ids. The two are joined in
 * memory through a dictionary keyed by item id. Blank input, no matches, cancellation or any
 * thrown exception all end in an empty list instead of an exception.
 */
using Microsoft.EntityFrameworkCore;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core.Entities;
using IxdaLor.ERP.Core.Entities.ClothesPackageComponent;
using IxdaLor.ERP.Core.Entities.ItemComponent;
using IxdaLor.ERP.Core.Entities.ShoesOrder;
using IxdaLor.ERP.Core.Models;
using IxdaLor.ERP.Core.Models.Enum;
using IxdaLor.ERP.Core.Models.Enum.Clothes;
using IxdaLor.ERP.Core.Models.ItemComponent;
using System.Linq.Expressions;
using Item = IxdaLor.ERP.Core.Entities.ItemComponent.Item;
using ItemModel = IxdaLor.ERP.Core.Models.ItemComponent.Item;

namespace IxdaLor.ERP.Infrastructure.Persistence.Repositories
{
    public class ItemRepository : Repository<Item>, IItemRepository
    {
        public async Task<ICollection<ItemModel.MeasureUnitWQuntityModelCostom>> SearchByNameAsync(string itemName, CancellationToken cancellationToken = default)
        {
            try
            {
                // A null name becomes an empty string, so null takes the same early-return path as
                // blank text.
                var searchText = itemName?.Trim() ?? string.Empty;

                if (string.IsNullOrWhiteSpace(searchText))
                    return new List<ItemModel.MeasureUnitWQuntityModelCostom>();

                // Text is split on single spaces with empty entries dropped, then lowercased, so "
                // Blue   Shirt " gives ["blue", "shirt"]; these words are compared against
                // NameLower, not Name.
                var searchWords = searchText.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(w => w.ToLower()).ToArray();
                if (searchWords.Length == 0)
                    return new List<ItemModel.MeasureUnitWQuntityModelCostom>();

                var itemsQuery = _context.Items
                    .Where(i => !i.IsDeleted)
                    .AsNoTracking();
                // Each Where is chained onto the previous one, so the conditions combine with AND:
                // "blue shirt" matches only names containing both "blue" and "shirt", in any
                // order.
                foreach (var word in searchWords)
                {
                    var localWord = word; // captura para LINQ
                    itemsQuery = itemsQuery.Where(i => i.NameLower.Contains(localWord));
                }

                cancellationToken.ThrowIfCancellationRequested();

                // Ordering before Take(50) makes the cap return the first 50 names alphabetically,
                // and the anonymous projection reads only the columns used when building the
                // result.
                var matchedItems = await itemsQuery
                    .OrderBy(i => i.NameLower)
                    .Take(50)
                    .Select(i => new
                    {
                        i.Id,
                        i.Name,
                        i.ItemColor,
                        i.ItemSize,
                        i.AlertInPurchase,
                        i.IsSizing
                    })
                    .ToListAsync(cancellationToken)
                    .ConfigureAwait(false);

                if (!matchedItems.Any())
                    return new List<ItemModel.MeasureUnitWQuntityModelCostom>();
                
                cancellationToken.ThrowIfCancellationRequested();

                // The ids of the matched items, at most 50, bound the second query, so measure
                // units are fetched once for all items rather than once per item.
                var itemIds = matchedItems.Select(i => i.Id).ToList();
                var measureUnitsByItem = await _context.ItemMeasureUnits
                    .Where(mu => itemIds.Contains(mu.ItemId))
                    .Select(mu => new
                    {
                        mu.ItemId,
                        mu.Quantity,
                        mu.Price,
                        mu.SecondPrice,
                        mu.ThirdPrice,
                        mu.LastPurchasePrice,
                        MeasureUnitId = mu.MeasureUnit.Id,
                        MeasureUnitName = mu.MeasureUnit.Name,
                        // apenas os barcodes default
                        DefaultBarcode = mu.BarcodesV2.Where(b => b.IsDefault).Select(b => b.Value).FirstOrDefault()
                    })
                    .ToListAsync(cancellationToken)
                    .ConfigureAwait(false);

                // Grouping by ItemId and then Take(2) keeps at most two units per item, in
                // whatever order the second query returned them, since that query has no OrderBy.
                var measureUnitsLookup = measureUnitsByItem
                    .GroupBy(mu => mu.ItemId)
                    .ToDictionary(g => g.Key, g => g.Take(2).ToList()); // apenas os 2 primeiros

                var result = matchedItems.Select(m =>
                {
                    // An item with no measure units has no key in the dictionary, so units stays
                    // null and the ?? below gives it an empty MeasureUnits list.
                    measureUnitsLookup.TryGetValue(m.Id, out var units);

                    return new ItemModel.MeasureUnitWQuntityModelCostom
                    {
                        Id = m.Id,
                        Name = m.Name,
                        ItemColor = m.ItemColor,
                        ItemSize = m.ItemSize,
                        AlertInPurchase = m.AlertInPurchase,
                        IsSizing = m.IsSizing,
                        MeasureUnits = (units ?? new()).Select(mu => new ItemModel.MeasureUnitWQuntityModel
                        {
                            MeasureUnitId = mu.MeasureUnitId,
                            MeasureUnitName = mu.MeasureUnitName,
                            Quantity = mu.Quantity,
                            Price = mu.Price,
                            SecondPrice = mu.SecondPrice,
                            ThirdPrice = mu.ThirdPrice,
                            LastPurchasePrice = mu.LastPurchasePrice,
                            Barcode = mu.DefaultBarcode
                        }).ToList()
                    };
                }).ToList();

                return result;
            }
            catch (OperationCanceledException)
            {
                // operação cancelada -> retorna vazio
                return new List<ItemModel.MeasureUnitWQuntityModelCostom>();
            }
            catch (Exception)
            {
                // Every other exception is also caught here and produces an empty list, the same
                // result a search with no matches returns.
                return new List<ItemModel.MeasureUnitWQuntityModelCostom>();
            }
        }
    }
}
