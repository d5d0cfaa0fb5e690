/*
 * Provides permission-checked creation, editing, lookup, listing and removal of groups together
 * with their permission links, returning Response envelopes. Each method validates through
 * GroupValidation first and returns that object's stored Response on failure. The writing methods
 * resolve permission names into GroupPermission links, change the Group entity, persist an event
 * DTO with a sequence number and then commit once through UnitOfWork. Edit and delete refuse the
 * group whose name equals a fixed literal, so this class can neither change nor remove it.
 */
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.Dtos.Send.Groups.V1;
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Application.Validations.Group;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Entities;
using IxdaLor.ERP.Core.Extensions;
using IxdaLor.ERP.Core.Models.Group;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace IxdaLor.ERP.Application.Business
{
    public class GroupBusiness : Business
    {
        private readonly GroupValidation _validation;

        public GroupBusiness(ApplicationParameters parameters) : base(parameters)
        {
            _validation = new GroupValidation(parameters);
        }

        #region Create

        public async Task<Response<OutputModel>> CreateAsync(InputModel model)
        {
            if (!await _validation.IsCorrectAsync(model, EnumPermission.AddGroup))
            {
                return _validation.Response;
            }

            // Each permission the repository returns for the requested names becomes one
            // GroupPermission link for the new group.
            var permissions = (await UnitOfWork.Permissions.SearechByNamesAsync(model.PermissionNames)).Select(p => new GroupPermission(p)).ToList();

            var group = new Core.Entities.Group(model.Name, permissions);

            await UnitOfWork.Groups.AddAsync(group);
            // A group's first event always carries sequence 1, and SetSequence(1) aligns the
            // entity with it before the commit.
            await group.ToCreatedDto().PersistAsync(group.Id, 1, CurrentUser, UnitOfWork);
            group.SetSequence(1);

            await UnitOfWork.CompleteAsync();
            return Core.Shared.Response.SuccessCreate(group.ToModel());
        }

        #endregion

        #region Edit

        /// <summary>
        /// Edit answers with a key/value summary of the group, not with the full OutputModel that
        /// Create and Find return.
        /// </summary>
        public async Task<Response<KeyValuePair>> EditAsync(Guid id, InputModel model)
        {
            if (!await _validation.IsCorrectAsync(id, model, EnumPermission.EditGroup))
            {
                return _validation.Response;
            }

            var group = await UnitOfWork.Groups.FindAsync(id, true);
            if (group == null || group.IsDeleted)
            {
                return Core.Shared.Response.Fail(ResponseState.BadRequest, Messages.GroupNotFound);
            }

            // The check is exact, case-sensitive equality on the stored name, and it runs before
            // any permission lookup or change.
            if (group.Name == "مجموعة النظام")
            {
                return Core.Shared.Response.Fail(ResponseState.BadRequest, Messages.CannotMakeProccessOnSystemGroup);
            }

            var permissions = (await UnitOfWork.Permissions.SearechByNamesAsync(model.PermissionNames)).Select(p => new GroupPermission(p)).ToList();
            // Captured before Modify replaces the name, because the updated event is built with
            // the old name.
            var oldGroupName = group.Name;
            // Modify receives the full list resolved from model.PermissionNames in the line above.
            group.Modify(model.Name, permissions);

            // Persist the event
            await group.ToUpdatedDto(oldGroupName).PersistAsync(group.Id, group.NextSequence(), CurrentUser, UnitOfWork);

            await UnitOfWork.CompleteAsync();
            return Core.Shared.Response.SuccessEdit(group.ToKeyValuePair());
        }

        #endregion

        #region Find

        public async Task<Response<OutputModel>> FindAsync(Guid id)
        {
            if (!await _validation.IsCorrectAsync(EnumPermission.ViewGroup, false))
            {
                return _validation.Response;
            }

            var group = await UnitOfWork.Groups.FindAsync(id, true);
            // Removed groups count as not found, so Find returns a group only while it is not
            // deleted.
            if (group == null || group.IsDeleted)
            {
                return Core.Shared.Response.Fail(ResponseState.BadRequest, Messages.GroupNotFound);
            }

            return Core.Shared.Response.Success(group.ToModel());
        }

        #endregion

        #region Index

        public async Task<Response<List<KeyValuePair>>> IndexAsync()
        {
            if (!await _validation.IsCorrectAsync(EnumPermission.ViewGroup, false))
            {
                return _validation.Response;
            }

            // Requires the view permission and passes AsGroup.KeyValuePair to shape the listed
            // results.
            return Core.Shared.Response.Success(await UnitOfWork.Groups.GetAllAsync(AsGroup.KeyValuePair));
        }

        #endregion

        #region Delete

        public async Task<Response> DeleteAsync(Guid id)
        {
            if (!await _validation.IsCorrectAsync(EnumPermission.DeleteGroup, id))
            {
                return _validation.Response;
            }

            var group = await UnitOfWork.Groups.FindAsync(id, true);
            if (group == null || group.IsDeleted)
            {
                // Delete reports a missing or removed group with the general NotFound message,
                // whereas Edit and Find use GroupNotFound.
                return Core.Shared.Response.Fail(ResponseState.BadRequest, Core.Resources.Messages.NotFound);
            }

            if (group.Name == "مجموعة النظام")
            {
                return Core.Shared.Response.Fail(ResponseState.BadRequest, Core.Resources.Messages.CannotMakeProccessOnSystemGroup);
            }

            // Remove takes no user id here, unlike the currency removal; the deleted event is
            // built after it, from the changed entity.
            group.Remove();

            // Persist the event
            await group.ToDeletedDto().PersistAsync(group.Id, group.NextSequence(), CurrentUser, UnitOfWork);

            await UnitOfWork.CompleteAsync();
            return Core.Shared.Response.SuccessDelete();
        }

        #endregion
    }
}
