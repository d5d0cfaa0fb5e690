/*
 * Backfills event-store history for aggregates that exist as rows but have no stored events yet.
 * Each method follows the same path. It asks GetAggregatesWithEventsAsync for the ids that already
 * have events under an aggregate name, then loads every other row of that entity type with query
 * filters ignored. Each of those rows gets a created event at sequence 1. Ships, ports, treasuries
 * and manufacturing also get a deleted event when their flag is set, and vouchers and transfer
 * vouchers get a cancelled event. Recovered sales, recovered purchases, item damages and sales
 * invoices get only the created event, and only rows with a DepartmentId are included. Each method
 * commits its work with one SaveChangesAsync call on the passed context.
 */
using Microsoft.EntityFrameworkCore;
using IxdaLor.ERP.Core.Domains.Ports;
using IxdaLor.ERP.Application.Dtos.Send.Ports.V1;
using IxdaLor.ERP.Application.Dtos.Send.Ships.V1;
using IxdaLor.ERP.Application.Dtos.Send.Treasuries.V1;
using IxdaLor.ERP.Application.Dtos.Send.ManufacturingProcesses.V1;
using IxdaLor.ERP.Application.Dtos.Send.Vouchers.V1;
using IxdaLor.ERP.Application.Dtos.Send.TransferVouchers.V1;
using IxdaLor.ERP.Application.Dtos.Send.RecoveredSales.V1;
using IxdaLor.ERP.Application.Dtos.Send.RecoveredPurchases.V1;
using IxdaLor.ERP.Application.Dtos.Send.ItemDamages.V1;
using IxdaLor.ERP.Application.Dtos.Send.SalesInvoices.V1;
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Core.Domains.Ships;
using IxdaLor.ERP.Core.Entities;
using IxdaLor.ERP.Core.Entities.ItemDamageDetails;
using IxdaLor.ERP.Core.Entities.ItemDamages;
using IxdaLor.ERP.Core.Entities.ManufacturingProcesses;
using IxdaLor.ERP.Core.Entities.RecoveredPurchaseDetails;
using IxdaLor.ERP.Core.Entities.RecoveredPurchases;
using IxdaLor.ERP.Core.Entities.RecoveredSales;
using IxdaLor.ERP.Core.Entities.SalesInvoices;
using IxdaLor.ERP.Core.Entities.Treasuries;
using IxdaLor.ERP.Core.Entities.TransferVouchers;
using IxdaLor.ERP.Core.Entities.Vouchers;
namespace IxdaLor.ERP.Infrastructure.Seeders;

public partial class Seeder
{
    /// <summary>
    /// Every ship without stored events gets a created event numbered 1, plus a second event if the
    /// row is flagged deleted.
    /// </summary>
    public async Task BuildShipEventsAsync(ERPDbContext context)
    {
        // The aggregate name passed here decides which stored events count as existing ship
        // history, so it must be the name the ship events are filed under.
        var existingIds = await GetAggregatesWithEventsAsync(context, "Ship");

        // IgnoreQueryFilters keeps rows that any global query filter would hide, so flagged ships
        // are backfilled as well. The id set is applied inside the database query.
        var orphaned = await context.Set<Ship>().IgnoreQueryFilters().Where(s => !existingIds.Contains(s.Id)).ToListAsync();
        // With nothing to backfill, the method returns before SaveChangesAsync, so no save is
        // made.
        if (orphaned.Count == 0)
        {
            return;
        }

        foreach (var s in orphaned)
        {
            var createDto = s.ToCreatedDto();
            // The created event is numbered 1 because it opens a history that had no events
            // before.
            await context.EventStore.AddAsync(createDto.ToBackfillStoredEvent(s.Id, 1));
            // The sequence is set to 1 before the delete branch, so NextSequence continues from
            // the created event's number.
            s.SetSequence(1);

            if (s.IsDeleted)
            {
                var deleteDto = s.ToDeletedDto();
                // The delete event takes its number from NextSequence, which places it after the
                // created event in the same aggregate's stream.
                await context.EventStore.AddAsync(deleteDto.ToBackfillStoredEvent(s.Id, s.NextSequence()));
            }
        }

        // A single save commits every added ship event together with the sequence changes on the
        // loaded ships.
        await context.SaveChangesAsync();
    }

    /// <summary>
    /// Ports follow the same create-then-optional-delete pattern as ships, keyed by the "Port"
    /// aggregate name.
    /// </summary>
    public async Task BuildPortEventsAsync(ERPDbContext context)
    {
        var existingIds = await GetAggregatesWithEventsAsync(context, "Port");

        var orphaned = await context.Set<Port>().IgnoreQueryFilters().Where(p => !existingIds.Contains(p.Id)).ToListAsync();
        if (orphaned.Count == 0)
        {
            return;
        }

        foreach (var p in orphaned)
        {
            var createDto = p.ToCreatedDto();
            await context.EventStore.AddAsync(createDto.ToBackfillStoredEvent(p.Id, 1));
            p.SetSequence(1);

            if (p.IsDeleted)
            {
                var deleteDto = p.ToDeletedDto();
                await context.EventStore.AddAsync(deleteDto.ToBackfillStoredEvent(p.Id, p.NextSequence()));
            }
        }

        await context.SaveChangesAsync();
    }

    public async Task BuildTreasuryEventsAsync(ERPDbContext context)
    {
        var existingIds = await GetAggregatesWithEventsAsync(context, "Treasury");

        // Account is loaded with each treasury before ToCreatedDto builds the created event from
        // it.
        var orphanedTreasuries = await context.Set<Treasury>().IgnoreQueryFilters().Include(t => t.Account).Where(t => !existingIds.Contains(t.Id)).ToListAsync();
        if (orphanedTreasuries.Count == 0)
        {
            return;
        }

        foreach (var t in orphanedTreasuries)
        {
            var createDto = t.ToCreatedDto();
            await context.EventStore.AddAsync(createDto.ToBackfillStoredEvent(t.Id, 1));
            t.SetSequence(1);

            // Treasury's flag is IsDelete, unlike IsDeleted on ships, ports and manufacturing, and
            // a set flag adds the second event.
            if (t.IsDelete)
            {
                var deleteDto = t.ToDeletedDto();
                await context.EventStore.AddAsync(deleteDto.ToBackfillStoredEvent(t.Id, t.NextSequence()));
            }
        }

        await context.SaveChangesAsync();
    }

    /// <summary>
    /// Manufacturing rows use the aggregate name "Manufacturing", which must match how their
    /// existing events are filed.
    /// </summary>
    public async Task BuildManufacturingEventsAsync(ERPDbContext context)
    {
        var existingIds = await GetAggregatesWithEventsAsync(context, "Manufacturing");

        var orphaned = await context.Set<Manufacturing>().IgnoreQueryFilters().Where(m => !existingIds.Contains(m.Id)).ToListAsync();
        if (orphaned.Count == 0)
        {
            return;
        }

        foreach (var m in orphaned)
        {
            var createDto = m.ToCreatedDto();
            await context.EventStore.AddAsync(createDto.ToBackfillStoredEvent(m.Id, 1));
            m.SetSequence(1);

            if (m.IsDeleted)
            {
                var deleteDto = m.ToDeletedDto();
                await context.EventStore.AddAsync(deleteDto.ToBackfillStoredEvent(m.Id, m.NextSequence()));
            }
        }

        await context.SaveChangesAsync();
    }

    public async Task BuildVoucherEventsAsync(ERPDbContext context)
    {
        var existingIds = await GetAggregatesWithEventsAsync(context, "Voucher");

        var orphaned = await context.Set<Voucher>().IgnoreQueryFilters().Where(v => !existingIds.Contains(v.Id)).ToListAsync();
        if (orphaned.Count == 0)
        {
            return;
        }

        foreach (var v in orphaned)
        {
            var createDto = v.ToCreatedDto();
            await context.EventStore.AddAsync(createDto.ToBackfillStoredEvent(v.Id, 1));
            v.SetSequence(1);

            // A cancelled voucher gets a cancelled event numbered after the created one, and no
            // deleted event.
            if (v.IsCancel)
            {
                var cancelDto = v.ToCancelledDto();
                await context.EventStore.AddAsync(cancelDto.ToBackfillStoredEvent(v.Id, v.NextSequence()));
            }
        }

        await context.SaveChangesAsync();
    }

    public async Task BuildTransferVoucherEventsAsync(ERPDbContext context)
    {
        var existingIds = await GetAggregatesWithEventsAsync(context, "TransferVoucher");

        var orphaned = await context.Set<TransferVoucher>().IgnoreQueryFilters().Where(tv => !existingIds.Contains(tv.Id)).ToListAsync();
        if (orphaned.Count == 0)
        {
            return;
        }

        foreach (var tv in orphaned)
        {
            var createDto = tv.ToCreatedDto();
            await context.EventStore.AddAsync(createDto.ToBackfillStoredEvent(tv.Id, 1));
            tv.SetSequence(1);

            // Transfer vouchers mirror vouchers: a created event at 1, then a cancelled event from
            // NextSequence when IsCancel is set.
            if (tv.IsCancel)
            {
                var cancelDto = tv.ToCancelledDto();
                await context.EventStore.AddAsync(cancelDto.ToBackfillStoredEvent(tv.Id, tv.NextSequence()));
            }
        }

        await context.SaveChangesAsync();
    }

    public async Task BuildRecoveredSaleEventsAsync(ERPDbContext context)
    {
        var existingIds = await GetAggregatesWithEventsAsync(context, "RecoveredSale");

        // Details are loaded with each header. Rows whose DepartmentId is null are never selected,
        // so they stay without events on every run.
        var orphaned = await context.Set<RecoveredSale>().IgnoreQueryFilters().Include(r => r.RecoveredSaleDetails).Where(r => r.DepartmentId != null && !existingIds.Contains(r.Id)).ToListAsync();
        if (orphaned.Count == 0)
        {
            return;
        }

        // Only a created event is added, whatever state the recovered sale is in, so its stream
        // ends at sequence 1.
        foreach (var r in orphaned)
        {
            var createDto = r.ToCreatedDto();
            await context.EventStore.AddAsync(createDto.ToBackfillStoredEvent(r.Id, 1));
            r.SetSequence(1);
        }

        await context.SaveChangesAsync();
    }

    public async Task BuildRecoveredPurchaseEventsAsync(ERPDbContext context)
    {
        var existingIds = await GetAggregatesWithEventsAsync(context, "RecoveredPurchase");

        // Recovered purchases use the same department filter and detail include as recovered
        // sales.
        var orphaned = await context.Set<RecoveredPurchase>().IgnoreQueryFilters().Include(r => r.RecoveredPurchaseDetails).Where(r => r.DepartmentId != null && !existingIds.Contains(r.Id)).ToListAsync();
        if (orphaned.Count == 0)
        {
            return;
        }

        foreach (var r in orphaned)
        {
            var createDto = r.ToCreatedDto();
            await context.EventStore.AddAsync(createDto.ToBackfillStoredEvent(r.Id, 1));
            r.SetSequence(1);
        }

        await context.SaveChangesAsync();
    }

    public async Task BuildItemDamageEventsAsync(ERPDbContext context)
    {
        var existingIds = await GetAggregatesWithEventsAsync(context, "ItemDamage");

        // Item damages are loaded with their detail rows, limited to rows that have a
        // DepartmentId.
        var orphaned = await context.Set<ItemDamage>().IgnoreQueryFilters().Include(d => d.ItemDamageDetails).Where(d => d.DepartmentId != null && !existingIds.Contains(d.Id)).ToListAsync();
        if (orphaned.Count == 0)
        {
            return;
        }

        foreach (var d in orphaned)
        {
            var createDto = d.ToCreatedDto();
            await context.EventStore.AddAsync(createDto.ToBackfillStoredEvent(d.Id, 1));
            d.SetSequence(1);
        }

        await context.SaveChangesAsync();
    }

    public async Task BuildSalesInvoiceEventsAsync(ERPDbContext context)
    {
        var existingIds = await GetAggregatesWithEventsAsync(context, "SalesInvoice");

        // Both the invoice's detail lines and its payments are loaded before the created DTO is
        // built from the invoice.
        var orphaned = await context.Set<SalesInvoice>()
            .IgnoreQueryFilters()
            .Include(s => s.SalesInvoiceDetails)
            .Include(s => s.Payments)
            .Where(s => s.DepartmentId != null && !existingIds.Contains(s.Id))
            .ToListAsync();
        if (orphaned.Count == 0)
        {
            return;
        }

        foreach (var s in orphaned)
        {
            // Invoices likewise receive only the created event at sequence 1, with no delete or
            // cancel branch.
            var createDto = s.ToCreatedDto();
            await context.EventStore.AddAsync(createDto.ToBackfillStoredEvent(s.Id, 1));
            s.SetSequence(1);
        }

        // Nothing is saved until every selected invoice has its event added.
        await context.SaveChangesAsync();
    }
}
