/*
 * Manages lockers: listing them as key-value pairs, creating, renaming, finding and deleting, with
 * each action first checked by LockerValidation for the matching permission and its Response
 * returned on failure. Create, edit and delete persist an event DTO through PersistAsync with a
 * sequence number, then commit through CompleteAsync. Creation starts the sequence at 1, and later
 * edits and deletes use NextSequence.
 */
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.Dtos.Send.Lockers.V1;
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Application.Validations.Lockers;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Entities.Lockers;
using IxdaLor.ERP.Core.Extensions.Lockers;
using IxdaLor.ERP.Core.Models.Lockers;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Business.Lockers
{
    public class LockerBusiness : Business
    {
        private readonly LockerValidation _validation;
        public LockerBusiness(ApplicationParameters parameters) : base(parameters)
        {
            _validation = new LockerValidation(parameters);
        }
        public async Task<Response<List<KeyValuePair>>> IndexAsync()
        {
            if (!await _validation.IsCorrectAsync(EnumPermission.ViewLocker)) return _validation.Response;
            return Response.Success(await UnitOfWork.Lockers.GetAllAsync(x => x.ToKeyValuePair()));
        }

        public async Task<Response<OutputModel>> CreateAsync(InputModel model)
        {
            if (!await _validation.IsCorrectAsync(model, EnumPermission.AddLocker)) return _validation.Response;


            // A new locker records its name together with the current user's id.
            var dto = new Locker
           (model.Name
            , CurrentUser.Id);
            await UnitOfWork.Lockers.AddAsync(dto!);

            await dto.ToCreatedDto().PersistAsync(
               dto.Id,
               1,
               CurrentUser,
               UnitOfWork);
            // Sets the entity's sequence to the 1 used for the created event.
            dto.SetSequence(1);
            await UnitOfWork.CompleteAsync();
            return Response.SuccessCreate(dto!.ToModel());
        }

        public async Task<Response<KeyValuePair>> EditAsync(Guid id, InputModel model)
        {
            if (!await _validation.IsCorrectAsync(id, model, EnumPermission.EditLocker)) return _validation.Response;

            var dto = await UnitOfWork.Lockers.FindAsync(id, true);

            if (dto == null) return Response.Fail<KeyValuePair>(ResponseState.NotFound, Messages.Lockernotfound);

            // An unchanged name returns success without writing an event or saving. The comparison
            // is ordinal and case-sensitive, so renaming "A1" to "a1" still counts as an edit.
            if (string.Equals(dto.Name, model.Name, StringComparison.Ordinal))
                return Response.SuccessEdit(dto!.ToKeyValuePair());
            // The name is captured before Modify so the updated event can include the old value.
            var oldName = dto.Name;

            dto.Modify
            (model.Name                       
            , CurrentUser.Id);

            await dto.ToUpdatedDto(oldName).PersistAsync(
                dto.Id,
                dto.NextSequence(),
                CurrentUser,
                UnitOfWork);
            await UnitOfWork.CompleteAsync();

            return Response.SuccessEdit(dto!.ToKeyValuePair());
        }

        public async Task<Response<OutputModel>> FindAsync(Guid id)
        {
            if (!await _validation.IsCorrectAsync(EnumPermission.ViewLocker)) return _validation.Response;

            var dto = await UnitOfWork.Lockers.FindAsync(id, true);
            if (dto == null) return Response.Fail<OutputModel>(ResponseState.NotFound, Messages.Lockernotfound);
            return Response.Success(dto!.ToModel());
        }

        public async Task<Response> DeleteAsync(Guid id)
        {
            if (!await _validation.IsCorrectAsync(EnumPermission.DeleteLocker)) return _validation.Response;

            var dto = await UnitOfWork.Lockers.FindAsync(id, true);
            if (dto == null) return Response.Fail(ResponseState.NotFound, Messages.Lockernotfound);
            // A locker that still has items is refused before any removal or event is staged.
            if(await UnitOfWork.Lockers.HasItemAsync(id)) return Response.Fail(ResponseState.Unavailable, Messages.LockerHasItem);
            await UnitOfWork.Lockers.RemoveAsync(dto);

            // The deleted event is persisted after the removal is staged, and both are saved
            // together by CompleteAsync.
            await dto.ToDeletedDto().PersistAsync(
                dto.Id,
                dto.NextSequence(),
                CurrentUser,
                UnitOfWork);
            await UnitOfWork.CompleteAsync();
            return Response.SuccessDelete();
        }
    }
}
