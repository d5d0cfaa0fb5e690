/*
 * Edits an item group's name, size level and quantity. After the EditItemGroup permission check,
 * it loads the group and refuses the edit when any items are linked to it. It then captures the
 * old name, applies Modify, publishes an updated event carrying the old name with the next
 * sequence, and commits. Database update failures during the commit, concurrency conflicts
 * included, come back as a Conflict response instead of an exception.
 */
using MediatR;
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.Contracts.Services;
using IxdaLor.ERP.Application.Dtos.Send.ItemGroups.V1;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Extensions.ItemGroups;
using IxdaLor.ERP.Core.Models.ItemGroups;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;
using Microsoft.EntityFrameworkCore;
using IxdaLor.ERP.Core.Domains.Settings;
using System.Text.Json;

namespace IxdaLor.ERP.Application.Handlers.ItemGroup.Commands.Update
{
    public record UpdateItemGroupCommand(Guid Id, InputModel Input) : ICommand<OutputModel>;
    
    public class UpdateItemGroupCommandHandler : ICommandHandler<UpdateItemGroupCommand, OutputModel>
    {
        private readonly IUnitOfWork _unitOfWork;
        private readonly ICurrentUser _currentUser;
        private readonly IEventPublisher _eventPublisher;

        public UpdateItemGroupCommandHandler(
            IUnitOfWork unitOfWork,
            ICurrentUser currentUser,
            IEventPublisher eventPublisher)
        {
            _unitOfWork = unitOfWork;
            _currentUser = currentUser;
            _eventPublisher = eventPublisher;
        }

        public async Task<Response<OutputModel>> Handle(UpdateItemGroupCommand request, CancellationToken cancellationToken)
        {
            if (!_currentUser.HasPermission(EnumPermission.EditItemGroup))
                return Core.Shared.Response.Fail<OutputModel>(ResponseState.Unauthorized, Messages.DontHavePermission);

            var itemGroup = await _unitOfWork.ItemGroups.FindAsync(request.Id);
            if (itemGroup == null)
                return Core.Shared.Response.Fail<OutputModel>(ResponseState.NotFound, Messages.itemGroupnotfound);

            // ✅ منع التعديل إذا كانت المجموعة مرتبطة بأصناف
            var itemGroupItems = await _unitOfWork.ItemGroupItems.GetItemsByItemGroupId(request.Id);
            // A single linked item is enough to block the edit; this refusal uses the NotFound
            // state together with its own message.
            if (itemGroupItems.Count > 0)
                return Core.Shared.Response.Fail<OutputModel>(ResponseState.NotFound, Messages.CannotEditItemGroupItemsItHaveItems);

            // ✅ حفظ الاسم القديم قبل التعديل
            var oldName = itemGroup.Name ?? string.Empty;

            // ✅ استخدام InputModel مباشرة
            var input = request.Input;
            // The old name was read before this call, because Modify overwrites Name and the
            // updated event needs both values.
            itemGroup.Modify(input.Name, input.Sizelevel, input.Quantity);

            // ✅ نشر الحدث - Pattern موحد
            await _eventPublisher.PublishAsync(
                itemGroup.ToUpdatedDto(oldName),
                itemGroup.Id,
                itemGroup.NextSequence(),
                cancellationToken
            );

            // ✅ Wrap في try-catch لمعالجة Concurrency Exceptions
            try
            {
                // DbUpdateConcurrencyException derives from DbUpdateException, so it has to be
                // caught first; both cases return Conflict with the item-group-not-found message.
                await _unitOfWork.CompleteAsync();
            }
            catch (DbUpdateConcurrencyException)
            {
                // إذا تم حذف السجل بواسطة معالج آخر
                return Core.Shared.Response.Fail<OutputModel>(
                    ResponseState.Conflict,
                    Messages.itemGroupnotfound);
            }
            catch (DbUpdateException)
            {
                // أخطاء أخرى في قاعدة البيانات
                return Core.Shared.Response.Fail<OutputModel>(
                    ResponseState.Conflict,
                    Messages.itemGroupnotfound);
            }

            // This line runs only after a successful commit, and the returned model reflects the
            // modified values.
            return Core.Shared.Response.SuccessEdit(itemGroup.ToModel());
        }
    }
}
