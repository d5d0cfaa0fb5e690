/*
 * Applies an edit to an existing item after checking edit permission and validating its measure
 * units, barcodes and category. When the input is flagged IsMovement, new measure-unit objects are
 * built and handed to the item; otherwise the stored measure-unit rows are modified in place. An
 * item-updated event carrying the old name is published, and then the unit of work commits. A
 * rename then triggers a best-effort resync of inventory detail names before the extended item
 * model is returned.
 */
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Core.Constants;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.Contracts.Services;
using IxdaLor.ERP.Application.Dtos.Send.Items.V2;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core.Entities.ItemComponent;
using IxdaLor.ERP.Core.Entities.OrigenNumbers;
using IxdaLor.ERP.Core.Extensions;
using IxdaLor.ERP.Core.Models.ItemComponent;
using IxdaLor.ERP.Core.Models.ItemComponent.Item;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using System;

namespace IxdaLor.ERP.Application.Handlers.Item.Commands.Update;
public record UpdateItemCommand(Guid Id, EditModel Input) : ICommand<ExtendOutputModel>;

public class UpdateItemCommandHandler : ICommandHandler<UpdateItemCommand, ExtendOutputModel>
{
    private readonly IUnitOfWork _unitOfWork;
    private readonly ICurrentUser _currentUser;
    private readonly IEventPublisher _eventPublisher;
    private readonly ILogger<UpdateItemCommandHandler> _logger;

    public UpdateItemCommandHandler(
        IUnitOfWork unitOfWork,
        ICurrentUser currentUser,
        IEventPublisher eventPublisher,
        ILogger<UpdateItemCommandHandler> logger)
    {
        _unitOfWork = unitOfWork;
        _currentUser = currentUser;
        _eventPublisher = eventPublisher;
        _logger = logger;
    }

    public async Task<Response<ExtendOutputModel>> Handle(UpdateItemCommand request, CancellationToken cancellationToken)
    {
        if (!_currentUser.HasPermission(Core.EnumPermission.EditItem))
        {
            return Response.Fail(ResponseState.Unauthorized, Messages.DontHavePermission);
        }
        var input = request.Input;
        var item = await _unitOfWork.Item.FindAsync(request.Id, true);
        if (item is null)
        {
            return Response.Fail(ResponseState.NotFound, Messages.ItemNotFound);
        }

        // نحفظ الاسم القديم قبل التعديل لاستخدامه في المزامنة بعد الحفظ (backfill الحرس مفتاح فرز التسويات).
        var oldName = item.Name;

        var itemMeasureUnits = new List<ItemMeasureUnit>();
        // Only the first two units are compared. Equal barcodes fail the request unless both are
        // blank: "123" and "123" is rejected, while "" and "" passes.
        if (input.ItemMeasureUnits.Count > 1)
        {
            if (input.ItemMeasureUnits[0].Barcode == input.ItemMeasureUnits[1].Barcode)
            {
                if (!string.IsNullOrWhiteSpace(input.ItemMeasureUnits[0].Barcode) || !string.IsNullOrWhiteSpace(input.ItemMeasureUnits[1].Barcode))
                {
                    return Response.Fail(ResponseState.Unacceptable, Messages.ChengeBarcode);
                }
            }
        }

        foreach (var itemMeasureUnit in input.ItemMeasureUnits)
        {
            // Each unit's measure unit must exist in either mode. The stored item-measure-unit row
            // is looked up too, but it is only required when IsMovement is false.
            var measureUnit = await _unitOfWork.MeasureUnit.FindAsync(itemMeasureUnit.MeasureUnitId, false);
            var itemMeasureUnitEntity = await _unitOfWork.ItemMeasureUnit.FindAsync(itemMeasureUnit.Id, true);
            if (measureUnit is null)
            {
                return Response.Fail(ResponseState.NotFound, Messages.Measureunitnotfound);
            }
            if (input.IsMovement)
            {
                // In movement mode the ids of existing rows are not used. Every unit becomes a new
                // ItemMeasureUnit, collected for item.Modify.
                itemMeasureUnits.Add(new ItemMeasureUnit(itemMeasureUnit.Quantity, itemMeasureUnit.Price, itemMeasureUnit.SecondPrice, itemMeasureUnit.ThirdPrice, measureUnit, itemMeasureUnit.Barcode, true, 0));
            }
            else
            {
                if (itemMeasureUnitEntity is null)
                {
                    return Response.Fail(ResponseState.NotFound, Messages.Measureunitnotfound);
                }
                // Only the barcode and the three prices change on the stored row. The quantity and
                // measure unit id in the input are ignored here.
                itemMeasureUnitEntity.Modify(itemMeasureUnit.Barcode, itemMeasureUnit.Price, itemMeasureUnit.SecondPrice, itemMeasureUnit.ThirdPrice);
            }
        }

        // The list is only filled in movement mode, so this check applies only there: the first
        // two new units must not hold MeasureUnit values that compare equal with ==.
        if (itemMeasureUnits.Count > 1)
        {
            if (itemMeasureUnits[0].MeasureUnit == itemMeasureUnits[1].MeasureUnit)
            {
                return Response.Fail(ResponseState.Unacceptable, Messages.ChengeMeasureunit);
            }
        }
        var category = await _unitOfWork.Category.FindAsync(input.CategoryId, false);
        if (category is null)
        {
            return Response.Fail(ResponseState.NotFound, Messages.CategoryNotFound);
        }

        // Unlike the category, a locker or origin number that is not found does not fail the
        // request. Whatever the lookup returned is passed on to Modify.
        var locker = await _unitOfWork.Lockers.FindAsync(input.LockerId, false);

        var origenNumber = await _unitOfWork.OrigenNumbers.FindAsync(input.OrigenNumberId, false);

        // The movement overload also receives the rebuilt units and Sizelevel. The other overload
        // takes neither, so Sizelevel is only applied in movement mode.
        if (input.IsMovement)
        {
            item.Modify(input.Name, input.Country, input.Weightbox, input.Boxescontainer20, input.Boxescontainer40,
                input.Image, input.Tariff, input.MinimumQuantity, input.BoxesBalaita, itemMeasureUnits,
                category, input.ItemNumber, input.Sizelevel, input.NumberAlarmDays, input.AlertInPurchase, input.IsSizing,
                input.AlertInSales, locker, origenNumber);
        }
        else
        {
            item.Modify(input.Name, input.Country, input.Weightbox, input.Boxescontainer20, input.Boxescontainer40,
                input.Image, input.Tariff, input.MinimumQuantity, input.BoxesBalaita, category, input.ItemNumber,
                input.NumberAlarmDays, input.AlertInPurchase, input.IsSizing, input.AlertInSales, locker, origenNumber);
        }

        // The event is published before the commit, so a commit failure below returns Conflict
        // after the event call has already been made.
        await _eventPublisher.PublishAsync(item.ToUpdatedDto(oldName), item.Id, item.NextSequence(), cancellationToken);

        try
        {
            // A concurrency clash and any other save failure are both reported as Conflict with
            // the item-not-found message. DbUpdateConcurrencyException is caught first because it
            // derives from DbUpdateException.
            await _unitOfWork.CompleteAsync();
        }
        catch (DbUpdateConcurrencyException)
        {
            return Response.Fail(ResponseState.Conflict, Messages.ItemNotFound);
        }
        catch (DbUpdateException)
        {
            return Response.Fail(ResponseState.Conflict, Messages.ItemNotFound);
        }

        // The comparison is ordinal, so a case-only change such as "bolt" to "Bolt" also counts as
        // a rename and triggers the resync.
        if (!string.Equals(oldName, item.Name, StringComparison.Ordinal))
        {
            try
            {
                // This runs only after a successful commit and inside its own try, so a failure is
                // just logged and the edit still returns success.
                await _unitOfWork.InventoryDetails.ResyncItemNamesAsync(item.Id);
            }
            catch (Exception ex)
            {
                _logger.LogWarning(ex,
                    "تعذّرت مزامنة مفتاح فرز التسوية للصنف {ItemId} بعد إعادة التسمية — يشفيه backfill الإقلاع.",
                    item.Id);
            }
        }

        // The returned model is built from the entity as modified and saved.
        return Response.SuccessEdit(item.ToModelExtend());
    }
}
