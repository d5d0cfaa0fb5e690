/*
 * Reads items through the EF Core context that it also hands to the base repository, eager-loading
 * units, barcodes, categories and related invoice and inventory rows as each query needs. It also
 * derives item numbers from the current highest ItemNumber. A projection expression shapes an item
 * with its units into a barcode-reader model.
 */
using Microsoft.EntityFrameworkCore;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core.Entities.InventoryDetails;
using IxdaLor.ERP.Core.Entities.ItemComponent;
using IxdaLor.ERP.Core.Entities.PurchaseInvoices;
using IxdaLor.ERP.Core.Models.BarcodeReaders;
using IxdaLor.ERP.Core.Models.ItemComponent;
using IxdaLor.ERP.Core.Models.ItemComponent.Item;
using IxdaLor.ERP.Core.Models.Pagination;
using System.Linq.Expressions;

namespace IxdaLor.ERP.Infrastructure.Persistence.Repositories
{

    public partial class ItemRepository : Repository<Item>, IItemRepository
    {
        private readonly ERPDbContext _context;
        /// <summary>
        /// An item with all its units, each with its default barcode, prices and pieces.
        /// </summary>
        private static readonly Expression<Func<Item, BarcodeReaderModel>> ToBarcodeReaderModel = i => new BarcodeReaderModel
        {
            Item = new Core.Shared.KeyValuePair { Key = i.Id, Value = i.Name },
            IsSizing = i.IsSizing,
            MeasureUnites = i.ItemMeasureUnits.OrderBy(mu => mu.Quantity).Select(mu => new UnitsModel
            {
                MeasureUnitId = mu.MeasureUnit.Id,
                Name = mu.MeasureUnit.Name,
                Barcode = mu.BarcodesV2.Where(b => b.IsDefault).Select(b => b.Value).FirstOrDefault(),
                Price = mu.Price,
                PiceQuantity = mu.Quantity,
                SecondPrice = mu.SecondPrice,
                ThirdPrice = mu.ThirdPrice
            }).ToList()
        };
        internal const int MaxSearchTerms = 8;
        private const int StockDeltaOverlapSeconds = 60;
        public ItemRepository(ERPDbContext context) : base(context)
        {
            _context = context;
        }

        /// <summary>
        /// When includeRelated is false, the call goes to the base lookup. Otherwise the item comes
        /// back with its locker, origin number, units and their movements, barcodes and group
        /// links, and is null when no item has the id.
        /// </summary>
        public override async Task<Item?> FindAsync(Guid id, bool includeRelated = false)
        {

            if (!includeRelated)
            {
                return await base.FindAsync(id, includeRelated);
            }
            else
            {
                // ItemMeasureUnits is included again for each separate branch below it. The
                // category chain loads the parent, grandparent and great-grandparent, so ancestors
                // deeper than that stay unloaded.
                return await _context.Items
                    .Include(i => i.Locker)
                    .Include(i => i.OrigenNumber)
                    .Include(i => i.ItemMeasureUnits)
                    .ThenInclude(i => i.MeasureUnit)
                    .Include(i => i.ItemMeasureUnits)
                    .ThenInclude(u => u.BarcodesV2)
                    .Include(i => i.Category)
                    .ThenInclude(c => c.Parent)
                    .ThenInclude(p => p.Parent)
                    .ThenInclude(p => p.Parent)
                    .Include(i => i.ItemMeasureUnits)
                    .ThenInclude(i => i.ItemMovements)
                    .Include(i => i.ItemGroupItems)
                        
                    .Where(u => u.Id == id)
                    .FirstOrDefaultAsync();
            }
        }

        public async Task<IEnumerable<Item>> GetByIdsAsync(IReadOnlyCollection<Guid> ids)
        {
            // A null or empty id set returns at once without querying the database.
            if (ids == null || ids.Count == 0)
            {
                return Array.Empty<Item>();
            }

            // Split query runs each included collection as its own SQL statement, so unit and
            // barcode rows are not multiplied together. The returned entities are tracked by the
            // context.
            return await _context.Items
                .AsSplitQuery()
                .Include(i => i.Category)
                .Include(i => i.ItemMeasureUnits)
                .ThenInclude(u => u.MeasureUnit)
                .Include(i => i.ItemMeasureUnits)
                .ThenInclude(u => u.BarcodesV2)
                .Where(i => ids.Contains(i.Id))
                .ToListAsync();
        }

        public async Task<IEnumerable<Item>> GetAllItemAsync(Expression<Func<Item, bool>> predicate = null)
        {
            // Results are untracked, so changes to them are not saved by this context.
            return await _context.Items
                .AsNoTracking()
                .AsSplitQuery()                
                 .Include(m => m.ItemMeasureUnits)
                
                    //Purchase Invoices Details.
                    .ThenInclude(u => u.PurchaseInvoicedetail)
                    .ThenInclude(u => u.PurchaseInvoice)

                    .Include(m => m.ItemMeasureUnits)

                    //Inventory Details
                    .ThenInclude(u => u.PurchaseInvoicedetail)
                    .ThenInclude(u => u.InventoryDetails)

                   .Include(m => m.ItemMeasureUnits)

                    //Measure Units
                    .ThenInclude(u => u.MeasureUnit)

                   .Include(m => m.ItemMeasureUnits)

                    .ThenInclude(u => u.BarcodesV2)

                    .Include(b => b.Category)
                    .Where(predicate ?? (p => true))
                    .OrderBy(i => i.ItemNumber)
                    .ToListAsync();

        }

        public async Task<int> GetLastItemNumberAsync()
        {

            // MaxAsync over a non-nullable column throws on an empty table, so rows are counted
            // first. An empty table yields 0.
            if (_context.Items.Count() > 0)
            {
                return await _context.Items.MaxAsync(i => i.ItemNumber);
            }
            else
            {
                return await Task.FromResult(0);
            }
        }

        public async Task<int> GetNextItemNumberAsync()
        {
            // Casting to int? makes Max null on an empty table, and null + 1 stays null, so the
            // result falls back to 1. With a highest number of 41 it returns 42.
            return await _context.Items.MaxAsync(i => (int?)i.ItemNumber) + 1 ?? 1;
        }
        public async Task<List<int>> GetNextItemNumbersAsync(int count)
        {
            int maxNumber = await _context.Items.MaxAsync(i => (int?)i.ItemNumber) ?? 0;
            // With a highest number of 41 and count 3 this gives 42, 43 and 44. An empty table
            // starts at 1, count 0 gives an empty list, and a negative count makes
            // Enumerable.Range throw.
            return Enumerable.Range(maxNumber + 1, count).ToList();
        }

    }
}
