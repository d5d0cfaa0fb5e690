/*
 * Builds a per-item report of incoming stock movements within a date range, alongside current
 * availability. One Entity Framework query selects the items, projects each into a
 * MovementOutputModel, and materializes the results as a list. Sales and recovery totals are each
 * split between an item's single-piece unit and its first multi-piece unit.
 */
using Microsoft.EntityFrameworkCore;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core.Entities.ItemComponent;
using IxdaLor.ERP.Core.Entities.ItemComponent.ItemMovements;
using IxdaLor.ERP.Core.Models.ItemComponent.Item;
using IxdaLor.ERP.Core.Models.ItemComponent.ItemMeasureUnit;
using IxdaLor.ERP.Core.Models.ItemComponent.ItemMovement;
using IxdaLor.ERP.Core.Models.ItemComponent.ItemPriceList;
using IxdaLor.ERP.Core.Models.ItemComponent.ItemSupplier;
using System.Linq.Expressions;
using LinqKit;

namespace IxdaLor.ERP.Infrastructure.Persistence.Repositories;

public partial class ItemRepository : Repository<Item>, IItemRepository
{

/// <summary>
/// Date bounds compare calendar days only and are inclusive at both ends. For example, with
/// DateFrom at 18:00 on one day, a movement at 09:00 that same day still counts. Piece columns read
/// the first unit whose Quantity is 1. Box columns read the first unit whose Quantity is above 1,
/// and they fall to 0 when the item has no such unit.
/// </summary>
public async Task<IEnumerable<MovementOutputModel>> GenerateTicketUniformityReport(MovementFilterModel model)
{
    // Only items with at least one IncomingSingle, IncomingBoxComplete or Recovery movement in
    // range are kept, so an item with stock but no such movements is left out. Totals add the
    // movement Quantity values as stored, without multiplying by the unit size. For example,
    // IncomingSingle movements of 2 and 3 on a 12-piece unit give SalesSizingBox 5, not 60.
    var data = await _context.Items.AsNoTracking()
        .Where(i => i.ItemMeasureUnits.Any(it => 
            it.ItemMovements.Any(ie => 
                (ie.ItemMovementType == ItemMovementType.IncomingSingle ||
                 ie.ItemMovementType == ItemMovementType.IncomingBoxComplete ||
                 ie.ItemMovementType == ItemMovementType.Recovery) &&
                ie.Date.Date >= model.DateFrom.Date &&
                ie.Date.Date <= model.DateTo.Date)))
        .Select(u => new MovementOutputModel
        {
            ItemName = u.Name,
            MeasureUnits = u.ItemMeasureUnits.Select(iu => new ItemMeasureUnitModel
            {
                Quantity = iu.Quantity
            }).ToList(),
            // Sales Sizing - IncomingSingle on the unit with Quantity == 1
            SalesSizingPiece = u.ItemMeasureUnits
                .Where(it => it.Quantity == 1)
                .FirstOrDefault().ItemMovements
                .Where(im => (int)im.ItemMovementType == (int)ItemMovementType.IncomingSingle && 
                           im.Date.Date >= model.DateFrom.Date && 
                           im.Date.Date <= model.DateTo.Date)
                .Sum(im => im.Quantity),
            SalesSizingBox = u.ItemMeasureUnits.Where(it => it.Quantity > 1).FirstOrDefault() != null 
                ? u.ItemMeasureUnits
                    .Where(it => it.Quantity > 1)
                    .FirstOrDefault().ItemMovements
                    .Where(im => (int)im.ItemMovementType == (int)ItemMovementType.IncomingSingle && 
                               im.Date.Date >= model.DateFrom.Date && 
                               im.Date.Date <= model.DateTo.Date)
                    .Sum(im => im.Quantity) 
                : 0,
            // Recovery Sizing - IncomingBoxComplete or Recovery on the unit with Quantity == 1
            RecoverySizingPiece = u.ItemMeasureUnits
                .Where(it => it.Quantity == 1)
                .FirstOrDefault().ItemMovements
                .Where(im => ((int)im.ItemMovementType == (int)ItemMovementType.IncomingBoxComplete || 
                            (int)im.ItemMovementType == (int)ItemMovementType.Recovery) && 
                           im.Date.Date >= model.DateFrom.Date && 
                           im.Date.Date <= model.DateTo.Date)
                .Sum(im => im.Quantity),
            RecoverySizingBox = u.ItemMeasureUnits
                .Where(it => it.Quantity > 1).FirstOrDefault() != null ? u.ItemMeasureUnits
                .Where(it => it.Quantity > 1)
                .FirstOrDefault().ItemMovements
                .Where(im => ((int)im.ItemMovementType == (int)ItemMovementType.IncomingBoxComplete || 
                            (int)im.ItemMovementType == (int)ItemMovementType.Recovery) && 
                           im.Date.Date >= model.DateFrom.Date && 
                           im.Date.Date <= model.DateTo.Date)
                .Sum(im => im.Quantity) : 0,
            // Availability Sizing - Based on current inventory
            AvailableQuantity = u.InventoryDetails.Sum(i => i.AvailableQuantity), // Available units
        })
        .ToListAsync();

    // The list is empty when no item matches the filter.
    return data;
}

}
