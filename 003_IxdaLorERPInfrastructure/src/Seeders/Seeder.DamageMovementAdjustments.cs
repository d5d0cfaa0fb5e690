/*
 * Works out, for each damage record, the stock difference that its matching damage item movement
 * stands for, keyed by operation number, department and item. It first checks whether any damage
 * movement still lacks a QuantityAfter and returns an empty map if none does. Otherwise it counts
 * damage movements per key, loads damaged damage records with their details, and loads the
 * multi-piece measure units of the items involved. Each detail is converted to pieces and compared
 * with its old quantity, and every key that cannot be matched one-to-one is dropped at the end.
 */
using LinqKit;
using Microsoft.AspNetCore.Identity;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using org.ixdalor.softwarefactory.docs.entitydefinitions.Entities;
using org.ixdalor.softwarefactory.docs.entitydefinitions.ItemIdentifiers;
using IxdaLor.ERP.Core.Abstractions;
using IxdaLor.ERP.Core.Entities.ApplicationUserComponent;
using IxdaLor.ERP.Core.Entities.ApplicationUserCurrencyComponent;
using IxdaLor.ERP.Core.Entities.ApplicationUserCurrencyRateComponent;
using IxdaLor.ERP.Core.Entities.ApplicationUserPermissions;
using IxdaLor.ERP.Core.Entities.ClientComponent;
using IxdaLor.ERP.Core.Entities.CompanyComponent;
using IxdaLor.ERP.Core.Entities.ContactComponent;
using IxdaLor.ERP.Core.Entities.ContactContactDetails;
using IxdaLor.ERP.Core.Entities.ContactContactGroups;
using IxdaLor.ERP.Core.Entities.ContactContactUOMEvents;
using IxdaLor.ERP.Core.Entities.ContactContactUOMs;
using IxdaLor.ERP.Core.Entities.CostCenterComponent;
using IxdaLor.ERP.Core.Entities.CostCenterGroupComponent;
using IxdaLor.ERP.Core.Entities.CostCenterTypeComponent;
using IxdaLor.ERP.Core.Entities.CountryComponent;
using IxdaLor.ERP.Core.Entities.CurrencyExchangeComponent;
using IxdaLor.ERP.Core.Entities.CurrencyTypeComponent;
using IxdaLor.ERP.Core.Entities.DayComponent;
using IxdaLor.ERP.Core.Entities.DistrictComponent;
using IxdaLor.ERP.Core.Entities.ExchangeRateComponent;
using IxdaLor.ERP.Core.Entities.ItemCategoryComponent;
using IxdaLor.ERP.Core.Entities.ItemComponent;
using IxdaLor.ERP.Core.Entities.ItemComponent.ItemMeasureUnits;
using IxdaLor.ERP.Core.Entities.ItemComponent.ItemMovements;
using IxdaLor.ERP.Core.Entities.ItemDamageDetails;
using IxdaLor.ERP.Core.Entities.ItemDamages;
using IxdaLor.ERP.Core.Entities.ItemStockExpirationDates;
using IxdaLor.ERP.Core.Entities.ItemTypeComponent;
using IxdaLor.ERP.Core.Entities.MeasureUnitComponent;
using IxdaLor.ERP.Core.Entities.MoneyCaseDenominationComponent;
using IxdaLor.ERP.Core.Entities.MoneyCaseTypeComponent;
using IxdaLor.ERP.Core.Entities.MoneyExchangeComponent;
using IxdaLor.ERP.Core.Entities.MoneyMovements.MoneyMovementTransferExchangeOffices;
using IxdaLor.ERP.Core.Entities.MoneyMovements.MoneyMovementTransferMoneyCases;
using IxdaLor.ERP.Core.Entities.MoneyMovements.MoneyMovementTransferUserCurrencies;
using IxdaLor.ERP.Core.Entities.MoneyTransferPartnerComponent;
using IxdaLor.ERP.Core.Entities.PersonComponent;
using IxdaLor.ERP.Core.Entities.PositionComponent;
using IxdaLor.ERP.Core.Entities.SalesItemComponent;
using IxdaLor.ERP.Core.Entities.SalesItemDeliveries;
using IxdaLor.ERP.Core.Entities.SalesItemDetailComponent;
using IxdaLor.ERP.Core.Entities.SalesItemStateCommits;
using IxdaLor.ERP.Core.Entities.SalesItemStatePendings;
using IxdaLor.ERP.Core.Entities.SalesItemStateSentOuts;
using IxdaLor.ERP.Core.Entities.SalesItemStateStandbies;
using IxdaLor.ERP.Core.Entities.SalesItemStateUnavailables;
using IxdaLor.ERP.Core.Entities.SalesOrderComponent;
using IxdaLor.ERP.Core.Entities.SalesOrderStateCancelings;
using IxdaLor.ERP.Core.Entities.SalesOrderStateDeliveries;
using IxdaLor.ERP.Core.Entities.SalesOrderStateReadies;
using IxdaLor.ERP.Core.Entities.SalesOrderStateShippings;
using IxdaLor.ERP.Core.Entities.SalesOrderStateUndoReadies;
using IxdaLor.ERP.Core.Entities.SalesOrderStateUndoShippings;
using IxdaLor.ERP.Core.Entities.SalesOrderTypeComponent;
using IxdaLor.ERP.Core.Entities.ServiceOrderComponent;
using IxdaLor.ERP.Core.Entities.TaxComponent;
using IxdaLor.ERP.Core.Entities.TaxTypeComponent;
using IxdaLor.ERP.Core.Entities.UOMTypeComponent;
using IxdaLor.ERP.Core.Entities.UOMTypeUnitComponent;
using IxdaLor.ERP.Core.MoneyExchangeEntryTypes;
using IxdaLor.ERP.Core.Shared.Constants;
using IxdaLor.ERP.Core.Shared.Enums;
using IxdaLor.ERP.Infrastructure.IncludedProjectModels;
using IxdaLor.ERP.Infrastructure.Persistence;
using System.Linq.Expressions;

namespace IxdaLor.ERP.Infrastructure.Seeders
{
    public partial class Seeder
    {
        /// <summary>
        /// Returns a map from (damage number, department, item) to box quantity times unit size
        /// plus piece quantity minus old quantity; keys that are ambiguous are left out rather than
        /// given a guessed value.
        /// </summary>
        public static async Task<Dictionary<(int OperationNumber, Guid? DepartmentId, Guid ItemId), decimal>>
       GetDamageMovementAdjustmentQuantitiesAsync(IxdaLorERPDBContext context)
        {
            var result = new Dictionary<(int OperationNumber, Guid? DepartmentId, Guid ItemId), decimal>();

            // Global query filters are bypassed here and in every later query, so rows those
            // filters would hide still count toward matches and conflicts.
            var hasDamageMovementWithoutQuantityAfter = await context.ItemMovements
                .IgnoreQueryFilters()
                .AnyAsync(m => m.ItemMovementType == ItemMovementTypeEnumeration.Damage
                            && m.QuantityAfter == null);

            // If every damage movement already has a QuantityAfter, there is nothing to adjust and
            // the empty map is returned without further queries.
            if (!hasDamageMovementWithoutQuantityAfter)
            {
                return result;
            }

            // Once the check passes, all damage movements are loaded, not only those missing
            // QuantityAfter, so the conflict counts below see the full set.
            var validDamageMovementKeys = await
                (from m in context.ItemMovements.IgnoreQueryFilters()
                 where m.ItemMovementType == ItemMovementTypeEnumeration.Damage
                 select new
                 {
                     m.OperationNumber,
                     m.DepartmentId,
                     m.ItemMeasureUnit.ItemId
                 }).ToListAsync();

            // Counts movements per key; a count above one means a detail could not be tied to a
            // single movement, which makes that key invalid.
            var damageConflictLookup = validDamageMovementKeys
                .GroupBy(m => (m.OperationNumber, m.DepartmentId, m.ItemId))
                .ToDictionary(
                    g => g.Key,
                    g => g.Count());

            // Only damages in the Damaged state are used, and their details are projected so that
            // only the fields needed for the calculation are read.
            var validDamages = await context.ItemDamages
                .IgnoreQueryFilters()
                .Where(d => d.DamageState == ItemDamageStateEnumeration.Damaged)
                .Select(d => new
                {
                    d.Number,
                    d.DepartmentId,
                    Details = d.ItemDamageDetails
                        .Select(dd => new
                        {
                            dd.ItemId,
                            dd.SizingPieceQuantity,
                            dd.SizingBoxQuantity,
                            dd.OldQuantity
                        })
                        .ToList()
                })
                .ToListAsync();

            // Distinct item ids keep the measure-unit query below limited to items that actually
            // appear in a damage detail.
            var adjustedItemIds = validDamages
                .SelectMany(d => d.Details)
                .Select(dd => dd.ItemId)
                .Distinct()
                .ToList();

            // Units with Quantity 1 or less are excluded, so the remaining ones are the box-like
            // units whose size can serve as a multiplier.
            var measureUnitLookup = await context.ItemMeasureUnits
                .IgnoreQueryFilters()
                .Where(u =>
                    adjustedItemIds.Contains(u.ItemId) &&
                    u.Quantity > 1)
                .Select(u => new
                {
                    u.ItemId,
                    u.Quantity
                })
                .ToListAsync();

            // Per item, Count tells how many multi-piece units exist and Quantity holds the
            // largest; the maximum only matters when Count is 1 or the box quantity is zero.
            var measureUnitByItemId = measureUnitLookup
                .GroupBy(u => u.ItemId)
                .ToDictionary(
                    g => g.Key,
                    g => (
                        Count: g.Count(),
                        Quantity: g.Max(u => u.Quantity)
                    ));

            // Collected separately because a key found bad on a later pass must also remove a
            // value already stored by an earlier pass.
            var invalidKeys = new HashSet<(int OperationNumber, Guid? DepartmentId, Guid ItemId)>();

            foreach (var d in validDamages)
            {
                // Grouping lets a damage that lists the same item on more than one detail be
                // detected and rejected instead of summed.
                var detailsByItemId = d.Details
                    .GroupBy(dd => dd.ItemId);

                foreach (var item in detailsByItemId)
                {
                    var key = (
                        OperationNumber: d.Number,
                        DepartmentId: d.DepartmentId,
                        ItemId: item.Key
                    );

                    // Safe to use alone because any group with more than one detail is rejected in
                    // the condition below.
                    var detail = item.First();

                    // When an item has no multi-piece unit the lookup fails and measureUnit stays
                    // the default tuple, with Count 0 and Quantity 0.
                    measureUnitByItemId.TryGetValue(detail.ItemId, out var measureUnit);

                    // A key is rejected when the item repeats in the damage, when there is not
                    // exactly one matching movement, when boxes were entered but the box size is
                    // ambiguous, or when another damage with the same number and department
                    // already claimed the key; TryAdd reserves the key with zero so that the
                    // duplicate is caught.
                    if (item.Count() != 1 ||
                        !damageConflictLookup.TryGetValue(key, out var damageConflictCount) ||
                        damageConflictCount != 1 ||
                        (
                            detail.SizingBoxQuantity != decimal.Zero &&
                            measureUnit.Count > 1
                        ) ||
                        !result.TryAdd(key, decimal.Zero))
                    {
                        invalidKeys.Add(key);
                        continue;
                    }

                    // With no multi-piece unit, box quantities count as single pieces; Count 0
                    // falls back to 1.
                    var quantityMultiplier = measureUnit.Count > 0
                        ? measureUnit.Quantity
                        : decimal.One;

                    // Example: 2 boxes of a 12-piece unit plus 3 pieces against an old quantity of
                    // 20 gives 2 × 12 + 3 − 20 = 7.
                    result[key] =
                        detail.SizingBoxQuantity * quantityMultiplier +
                        detail.SizingPieceQuantity -
                        detail.OldQuantity;
                }
            }

            // Removing the keys afterwards drops both members of a duplicate pair, including the
            // one that was computed before its conflict was seen.
            foreach (var key in invalidKeys)
            {
                result.Remove(key);
            }

            return result;
        }
    }
}
