using MediatR;
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Contracts.Services;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.Dtos.Send.MeasureUnits.V1;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Extensions;
using IxdaLor.ERP.Core.Models.ItemComponent.MeasureUnit;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.MeasureUnit.Commands.Create;

/// <summary>
/// معالج أمر إنشاء وحدة قياس جديدة
/// Create MeasureUnit Command Handler
/// </summary>
public class CreateMeasureUnitCommandHandler : ICommandHandler<CreateMeasureUnitCommand, OutputModel>
{
    private readonly IUnitOfWork _unitOfWork;
    private readonly ICurrentUser _currentUser;
    private readonly IEventPublisher _eventPublisher;

    /// <summary>
    /// إنشاء معالج جديد
    /// Create new handler
    /// </summary>
    public CreateMeasureUnitCommandHandler(IUnitOfWork unitOfWork, ICurrentUser currentUser, IEventPublisher eventPublisher)
    {
        _unitOfWork = unitOfWork;
        _currentUser = currentUser;
        // Nothing is persisted until CompleteAsync, so the unit, its event and its sequence are
        // saved together or not at all.
        _eventPublisher = eventPublisher;
    }

    /// <summary>
    /// معالجة أمر إنشاء وحدة قياس جديدة
    /// Handle create MeasureUnit command
    /// </summary>
    public async Task<Response<OutputModel>> Handle(CreateMeasureUnitCommand request, CancellationToken cancellationToken)
    {
        // Check if current user does not have the required permission
        if (!_currentUser.HasPermission(EnumPermission.AddMeasureUnit))
        {
            // Returning before any repository call means a caller without the permission gets
            // Forbidden and never learns whether the name already exists.
            return Response.Fail(ResponseState.Forbidden, Core.Resources.Messages.DontHavePermission);
        }

        // التحقق من عدم وجود وحدة قياس بنفس الاسم
        if (await _unitOfWork.MeasureUnit.IsExistAsync(request.Input.Name))
        {
            // The duplicate check and the later insert are separate steps, so two concurrent
            // requests with the same name can both pass this check.
            return Response.Fail(ResponseState.Conflict, Core.Resources.Messages.MeasureUnitExist);
        }

        // Create new measure unit entity
        var measureUnit = new Core.Entities.ItemComponent.MeasureUnit(request.Input.Name, _currentUser.Id);

        // Add measure unit to database
        await _unitOfWork.MeasureUnit.AddAsync(measureUnit);

        // Publish created event
        await _eventPublisher.PublishAsync(measureUnit.ToCreatedDto(), measureUnit.Id, 1, cancellationToken);

        // Set sequence before saving
        measureUnit.SetSequence(1);

        // حفظ التغييرات
        await _unitOfWork.CompleteAsync();

        // Return success response with created measure unit data
        return Response.SuccessCreate(measureUnit.ToModel());
    }
}
