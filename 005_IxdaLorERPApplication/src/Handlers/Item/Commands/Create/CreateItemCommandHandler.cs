/*
 * Creates an item after it passes a chain of checks: the add-item permission, an existing
 * category, measure units that all resolve, and the first two units differing in measure unit and
 * default barcode. Any failed check returns a failure response before anything is written. A
 * passing item gets the next item number and is added. Its Created event is then published at
 * sequence 1 and the item's sequence is set to 1. A single CompleteAsync at the end saves it all.
 */
#region Imports

using Microsoft.Extensions.Logging;
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.Contracts.Services;
using IxdaLor.ERP.Application.Dtos.Send.Items.V2;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core.Entities.ItemComponent;
using IxdaLor.ERP.Core.Entities.Lockers;
using IxdaLor.ERP.Core.Entities.OrigenNumbers;
using IxdaLor.ERP.Core.Extensions;
using IxdaLor.ERP.Core.Models.ItemComponent.Item;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;

#endregion

namespace IxdaLor.ERP.Application.Handlers.Item.Commands.Create;
using OrigenNumber = IxdaLor.ERP.Core.Entities.OrigenNumbers.OrigenNumber;
using Locker = IxdaLor.ERP.Core.Entities.Lockers.Locker;

public class CreateItemCommandHandler : ICommandHandler<CreateItemCommand, OutputModel>
{
    private readonly IUnitOfWork _unitOfWork;
    private readonly ICurrentUser _currentUser;
    private readonly IEventPublisher _eventPublisher;
    private readonly ILogger<CreateItemCommandHandler> _logger;

    public CreateItemCommandHandler(
        IUnitOfWork unitOfWork, 
        ICurrentUser currentUser,
        IEventPublisher eventPublisher,
        ILogger<CreateItemCommandHandler> logger)
    {
        _unitOfWork = unitOfWork;
        _currentUser = currentUser;
        _eventPublisher = eventPublisher;
        _logger = logger;
    }

    public async Task<Response<OutputModel>> Handle(CreateItemCommand request,CancellationToken cancellationToken)
    {
        // A missing permission is reported with the NotFound state rather than a distinct
        // forbidden state.
        if (!_currentUser.HasPermission(EnumPermission.AddItem))
            return Response.Fail<OutputModel>(ResponseState.NotFound, Messages.DontHavePermission);

        var input= request.Input;
        var category = await _unitOfWork.Category.FindAsync(input.CategoryId);
        if (category == null)
            return Response.Fail<OutputModel>(ResponseState.Unacceptable, Messages.CategoryNotFound);

        // Locker and origin number are looked up but not checked, so an unknown id gives null and
        // the item is created without them.
        Locker? locker = await _unitOfWork.Lockers.FindAsync(input.LockerId);

        OrigenNumber? origenNumber = await _unitOfWork.OrigenNumbers.FindAsync(input.OrigenNumberId);

        var itemMeasureUnits = new List<ItemMeasureUnit>();
        // Every requested unit must resolve to a stored measure unit; the first one that does not
        // fails the whole request, and nothing has been added by then.
        foreach (var itemMeasureUnit in input.ItemMeasureUnits)
        {
            var measureUnit = await _unitOfWork.MeasureUnit.FindAsync(itemMeasureUnit.MeasureUnitId);
            if (measureUnit == null)
                return Response.Fail<OutputModel>(ResponseState.Unacceptable, Messages.Measureunitnotfound);

            itemMeasureUnits.Add(new ItemMeasureUnit(
                itemMeasureUnit.Quantity,
                itemMeasureUnit.Price,
                itemMeasureUnit.SecondPrice,
                itemMeasureUnit.ThirdPrice,
                measureUnit,
                itemMeasureUnit.Barcode,
                true,decimal.Zero));
        }

        // Only the first two units are compared, so [kg, kg, box] is rejected, but [kg, box, kg]
        // passes this check.
        if (itemMeasureUnits.Count > 1 && itemMeasureUnits[0].MeasureUnit == itemMeasureUnits[1].MeasureUnit)                
            return Response.Fail<OutputModel>(ResponseState.Unacceptable, Messages.ChengeMeasureunit);

        // Compares the default barcode values of the two units. When they match, the request fails
        // only if either one has a non-blank default barcode.
        if (itemMeasureUnits.Count > 1 && itemMeasureUnits[0].BarcodesV2.Where(c => c.IsDefault).Select(c => c.Value).FirstOrDefault() == itemMeasureUnits[1].BarcodesV2.Where(c => c.IsDefault).Select(c => c.Value).FirstOrDefault())
        {
            if (!string.IsNullOrWhiteSpace(itemMeasureUnits[0].BarcodesV2.Where(c => c.IsDefault).Select(c => c.Value).FirstOrDefault())
                || !string.IsNullOrWhiteSpace(itemMeasureUnits[1].BarcodesV2.Where(c => c.IsDefault).Select(c => c.Value).FirstOrDefault()))
            {
                return Response.Fail<OutputModel>(ResponseState.Unacceptable, Messages.ChengeBarcode);
            }
        }

        // The number is read before the item is added, so the item carries it from construction.
        var number = await _unitOfWork.Item.GetNextItemNumberAsync();

        var item = new Core.Entities.ItemComponent.Item(
            name:input.Name,
            input.Name,
            country: input.Country,
            weightbox: input.Weightbox,
            boxescontainer20: input.Boxescontainer20,
            boxescontainer40: input.Boxescontainer40,
            image:input.Image,
            tariff: input.Tariff,
            minimumQuantity: input.MinimumQuantity,
            boxesBalaita:input.BoxesBalaita,
            itemMeasureUnits:itemMeasureUnits,
            category:category,
            itemNumber: number,
            numberAlarmDays:input.NumberAlarmDays,
            sizelevel: input.Sizelevel ,
            alertInPurchase: input.AlertInPurchase,
            isSizing: input.IsSizing,
            input.AlertInSales,
            locker: locker ,
            origenNumber:origenNumber 
        );

        await _unitOfWork.Item.AddAsync(item);

        // Publish event for Event Sourcing
        var dto = item.ToCreatedDto();
        // Published at sequence 1, the same sequence the backfill handler gives a Created event.
        // The publish happens before the commit below.
        await _eventPublisher.PublishAsync(dto, item.Id, 1, cancellationToken);
        item.SetSequence(1);

        await _unitOfWork.CompleteAsync();

        return Response.SuccessCreate(item.ToModel());
    }
}
