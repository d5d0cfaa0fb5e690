/*
 * Clears InventoryDetailRepository's barcode charset cache whenever a save is about to write
 * barcode changes. The sync and async save hooks both call the same check before passing the save
 * on unchanged, so the cache is dropped before the write runs.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Diagnostics;
using IxdaLor.ERP.Core.Entities.ItemComponent;
using IxdaLor.ERP.Infrastructure.Persistence.Repositories.InventoryDetails;

namespace IxdaLor.ERP.Infrastructure.Persistence.Interceptors;

/// <summary>
/// يُبطل ذاكرة تخمين ترميز الباركود (<see cref="InventoryDetailRepository"/>)
/// عند كل حفظ يتضمّن إضافة باركود أو تعديله أو حذفه — أيّاً كان المسار الذي
/// أحدث التغيير.
/// </summary>
public sealed class BarcodeCharsetCacheInterceptor : SaveChangesInterceptor
{
    public override InterceptionResult<int> SavingChanges(
        DbContextEventData eventData,
        InterceptionResult<int> result)
    {
        Invalidate(eventData.Context);
        return base.SavingChanges(eventData, result);
    }

    public override ValueTask<InterceptionResult<int>> SavingChangesAsync(
        DbContextEventData eventData,
        InterceptionResult<int> result,
        CancellationToken cancellationToken = default)
    {
        Invalidate(eventData.Context);
        return base.SavingChangesAsync(eventData, result, cancellationToken);
    }

    /// <summary>
    /// The loop returns after the first added, modified or deleted Barcode entry, so the cache is
    /// cleared once per save no matter how many barcodes changed.
    /// </summary>
    private static void Invalidate(DbContext? context)
    {
        // A null context means there is nothing tracked to inspect, so the method does nothing.
        if (context == null) return;

        // Entries<Barcode> also returns Unchanged and Detached entries, which is why the state is
        // tested explicitly.
        foreach (var entry in context.ChangeTracker.Entries<Barcode>())
        {
            var state = entry.State;
            if (state is EntityState.Added or EntityState.Modified or EntityState.Deleted)
            {
                InventoryDetailRepository.InvalidateBarcodeCharsetCache();
                return;
            }
        }
    }
}
