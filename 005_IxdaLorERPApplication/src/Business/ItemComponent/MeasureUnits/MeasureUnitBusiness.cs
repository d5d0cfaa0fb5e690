/*
 * Lists, creates, renames, finds and deletes measure units, each behind its own permission through
 * MeasureUnitValidation. Every change is paired with a created, updated or deleted DTO, persisted
 * with the unit's id, a sequence number, the current user and the unit of work. One CompleteAsync
 * call follows each change. Create uses sequence 1, while edit and delete take the entity's
 * NextSequence. Delete refuses three fixed ids and any unit that still has items.
 */
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.Dtos.Send.MeasureUnits.V1;
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Application.Validations.Item;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Entities.ItemComponent;
using IxdaLor.ERP.Core.Extensions;
using IxdaLor.ERP.Core.Models.ItemComponent.MeasureUnit;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Business.ItemComponent.MeasureUnits
{
    public class MeasureUnitBusiness : Business
    {
        private readonly MeasureUnitValidation _validation;

        public MeasureUnitBusiness(ApplicationParameters parameters) : base(parameters)
        {
            _validation = new MeasureUnitValidation(parameters);
        }

        public async Task<Response<List<KeyValuePair>>> IndexAsync()
        {
            if (! await _validation.IsCorrectAsync(EnumPermission.ViewMeasureUnit))
                return _validation.Response;

            var result = await UnitOfWork.MeasureUnit.GetAllAsync(AsMeasureUnit.KeyValuePair);
            return Response.Success(result);
        }

        public async Task<Response<OutputModel>> CreateAsync(InputModel model)
        {
            // The model goes to the validator as well, so rules on the name are checked there
            // before anything is created.
            if (! await _validation.IsCorrectAsync(model, EnumPermission.AddMeasureUnit))
                return _validation.Response;

            var measureUnit = new MeasureUnit(model.Name);
            await UnitOfWork.MeasureUnit.AddAsync(measureUnit);

            // The unit's Id is read after AddAsync. The created DTO is persisted with sequence 1,
            // and SetSequence(1) then records that number on the entity.
            await measureUnit
                .ToCreatedDto()
                .PersistAsync(measureUnit.Id, 1, CurrentUser, UnitOfWork);
            measureUnit.SetSequence(1);

            await UnitOfWork.CompleteAsync();

            return Response.SuccessCreate(measureUnit.ToModel());
        }

        public async Task<Response<KeyValuePair>> EditAsync(Guid id, InputModel model)
        {
            if (! await _validation.IsCorrectAsync(id, model, EnumPermission.EditMeasureUnit))
                return _validation.Response;

            var measureUnit = await UnitOfWork.MeasureUnit.FindAsync(id);
            if (measureUnit is null)
                return Response.Fail<KeyValuePair>(ResponseState.BadRequest, Messages.Measureunitnotfound);

            // The comparison is ordinal, so changing "kg" to "KG" counts as a change. An identical
            // name returns success with no DTO and no CompleteAsync.
            if (string.Equals(measureUnit.Name, model.Name, StringComparison.Ordinal))
                return Response.SuccessEdit(measureUnit.ToKeyValuePair());

            // Captured before Modify, so that the update DTO can carry both the previous name and
            // the new one.
            var oldName = measureUnit.Name;
            measureUnit.Modify(model.Name);

            await measureUnit
                .ToUpdatedDto(oldName)
                .PersistAsync(measureUnit.Id, measureUnit.NextSequence(), CurrentUser, UnitOfWork);
            await UnitOfWork.CompleteAsync();

            return Response.SuccessEdit(measureUnit.ToKeyValuePair());

        }

        public async Task<Response<OutputModel>> FindAsync(Guid id)
        {
            // Only the view permission is checked here; an unknown id is handled below with
            // BadRequest.
            if (! await _validation.IsCorrectAsync(EnumPermission.ViewMeasureUnit))
                return _validation.Response;

            var entity = await UnitOfWork.MeasureUnit.FindAsync(id);
            if (entity is null)
                return Response.Fail<OutputModel>(ResponseState.BadRequest, Messages.Measureunitnotfound);

            return Response.Success(entity.ToModel());
        }

        public async Task<Response> DeleteAsync(Guid id)
        {
            if (!await _validation.IsCorrectAsync(EnumPermission.DeleteMeasureUnit))
                return _validation.Response;

            // These three fixed ids are refused with Conflict before any lookup, so they never
            // reach the item check or the removal.
            if (id == Guid.Parse("0dc5541c-96f4-488e-996c-08d89ef29810") ||
                id == Guid.Parse("0dc0841c-66f4-218e-956c-08d14ef29855") ||
                id == Guid.Parse("0dc3641c-22f4-488e-922c-08d89ef29889"))
                return Response.Fail(ResponseState.Conflict, Messages.CannotRemoveBaseMeasureUnit);

            var measureUnit = await UnitOfWork.MeasureUnit.FindAsync(id);
            if (measureUnit is null)
                return Response.Fail(ResponseState.BadRequest, Messages.Measureunitnotfound);

            // A unit still referenced by items is refused with Conflict rather than being removed.
            if (await UnitOfWork.MeasureUnit.HasItemAsync(id))
                return Response.Fail(ResponseState.Conflict, Messages.MeasureUnitHasItem);

            await UnitOfWork.MeasureUnit.RemoveAsync(measureUnit);

            // Runs after RemoveAsync, using the in-memory entity's Id and NextSequence for the
            // deleted DTO.
            await measureUnit
                .ToDeletedDto()
                .PersistAsync(measureUnit.Id, measureUnit.NextSequence(), CurrentUser, UnitOfWork);
            // Called once, after both the removal and the deleted DTO, so they share a single
            // commit call.
            await UnitOfWork.CompleteAsync();

            return Response.SuccessDelete();
        }
    }
}
