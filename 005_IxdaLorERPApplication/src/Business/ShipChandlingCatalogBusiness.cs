/*
 * Serves spreadsheet-style editing of English names for items and measure units. The read methods
 * return lightweight projected rows: items are filtered by an optional search and capped, and
 * measure units are sorted by Name. The save methods check an edit permission, load the targeted
 * entities and apply only edits whose normalized value differs from the stored one. They persist
 * one update event per changed entity, commit once at the end and return the number of changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.Dtos.Send.Items.V2;
using IxdaLor.ERP.Application.Dtos.Send.MeasureUnits.V1;
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Models.ShipChandling;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Business;

public class ShipChandlingCatalogBusiness : Business
{
    /// <summary>
    /// Upper bound passed to GetNameCatalogAsync, so one search returns at most 300 rows.
    /// </summary>
    private const int SearchTake = 300;

    public ShipChandlingCatalogBusiness(ApplicationParameters parameters) : base(parameters)
    {
    }

    /// <summary>
    /// إرجاع كتالوج الأصناف المختصر للـ Datalist بمفتاح بحث اختياري.
    /// </summary>
    public async Task<Response<ICollection<ItemNameRow>>> GetItemsAsync(string? search)
    {
        // Reading the catalog requires ViewItem. Without it the method returns Forbidden with no
        // message.
        if (!CurrentUser.HasPermission(EnumPermission.ViewItem))
            return Response.Fail<ICollection<ItemNameRow>>(ResponseState.Forbidden);

        var items = await UnitOfWork.Item.GetNameCatalogAsync(
            search,
            SearchTake,
            i => new ItemNameRow
            {
                Id = i.Id,
                ItemNumber = i.ItemNumber,
                Name = i.Name,
                EnglishName = i.EnglishName
            });

        return Response.Success((ICollection<ItemNameRow>)items.ToList());
    }

    /// <summary>
    /// حفظ الاسم الإنجليزي للأصناف دفعة واحدة من جدول spreadsheet.
    /// يطلق Items.ItemUpdated لكل صنف تغيّر فقط (no-op إن لم تتغيّر القيمة).
    /// </summary>
    public async Task<Response<int>> SaveItemNamesAsync(ICollection<EnglishNameEdit>? edits)
    {
        if (!CurrentUser.HasPermission(EnumPermission.EditItem))
            return Response.Fail<int>(ResponseState.Forbidden);

        // A null or empty batch succeeds with zero changes and touches nothing.
        if (edits is null || edits.Count == 0)
            return Response.Success(0);

        var changed = 0;

        // Ids are de-duplicated for the lookup, but the loop still walks every edit. An id listed
        // twice is therefore processed twice in order: the later value wins, and each real change
        // is counted.
        var serverItems = await UnitOfWork.Item.GetByIdsAsync(edits.Select(e => e.Id).Distinct().ToList());
        var items = serverItems.ToDictionary(i => i.Id);

        foreach (var edit in edits)
        {
            // Ids that are not found or that belong to deleted items are skipped silently instead
            // of failing the batch.
            if (!items.TryGetValue(edit.Id, out var item) || item.IsDeleted)
                continue;

            // Blank input clears the name, and any other input is trimmed before the comparison.
            // For example, "  Rice " becomes "Rice" and "   " becomes null, so a stored null
            // paired with blank input counts as no change.
            var english = string.IsNullOrWhiteSpace(edit.EnglishName) ? null : edit.EnglishName.Trim();
            if (string.Equals(item.EnglishName, english, StringComparison.Ordinal))
                continue;

            item.SetEnglishName(english);

            // The name argument is the item's current Name, which this method never changes.
            await item.ToUpdatedDto(item.Name).PersistAsync(
                item.Id,
                item.NextSequence(),
                CurrentUser,
                UnitOfWork);

            changed++;
        }

        // Commits only when at least one entity changed, so a batch with no changes writes
        // nothing.
        if (changed > 0)
            await UnitOfWork.CompleteAsync();

        return Response.Success(changed);
    }

    /// <summary>
    /// إرجاع جدول وحدات القياس (الأسماء العربية والإنجليزية) — وحدة قياس الصنف مفرد.
    /// </summary>
    public async Task<Response<ICollection<MeasureUnitNameRow>>> GetMeasureUnitsAsync()
    {
        if (!CurrentUser.HasPermission(EnumPermission.ViewItem))
            return Response.Fail<ICollection<MeasureUnitNameRow>>(ResponseState.Forbidden);

        var measureUnits = await UnitOfWork.MeasureUnit.GetAllAsync(m => new MeasureUnitNameRow
        {
            Id = m.Id,
            Name = m.Name,
            EnglishName = m.EnglishName
        });

        // Sorting is done in memory on the projected rows after they are loaded.
        return Response.Success((ICollection<MeasureUnitNameRow>)measureUnits.OrderBy(r => r.Name).ToList());
    }

    /// <summary>
    /// حفظ الاسم الإنجليزي لوحدات القياس دفعة واحدة من جدول spreadsheet.
    /// يطلق MeasureUnits.MeasureUnitUpdated لكل وحدة تغيّر فقط (no-op إن لم تتغيّر القيمة).
    /// </summary>
    public async Task<Response<int>> SaveMeasureUnitNamesAsync(ICollection<EnglishNameEdit>? edits)
    {
        if (!CurrentUser.HasPermission(EnumPermission.EditMeasureUnit))
            return Response.Fail<int>(ResponseState.Forbidden);

        if (edits is null || edits.Count == 0)
            return Response.Success(0);

        var changed = 0;

        var ids = edits.Select(e => e.Id).ToHashSet();
        // All measure units are loaded and then filtered in memory by the id set. Here the only
        // skip condition is an id missing from that result; there is no IsDeleted check.
        var units = (await UnitOfWork.MeasureUnit.GetAllAsync())
            .Where(u => ids.Contains(u.Id))
            .ToDictionary(u => u.Id);

        foreach (var edit in edits)
        {
            if (!units.TryGetValue(edit.Id, out var unit))
                continue;

            var english = string.IsNullOrWhiteSpace(edit.EnglishName) ? null : edit.EnglishName.Trim();
            if (string.Equals(unit.EnglishName, english, StringComparison.Ordinal))
                continue;

            unit.SetEnglishName(english);

            await unit.ToUpdatedDto(unit.Name).PersistAsync(
                unit.Id,
                unit.NextSequence(),
                CurrentUser,
                UnitOfWork);

            changed++;
        }

        // As with items, a single commit covers every changed unit, and only when the count is
        // above zero.
        if (changed > 0)
            await UnitOfWork.CompleteAsync();

        return Response.Success(changed);
    }
}
