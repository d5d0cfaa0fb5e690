/*
 * Handles create, list, find, edit and delete for ports. Each call is guarded by PortValidation,
 * and each change is mirrored by a DTO persisted through PersistAsync with a per-port sequence.
 * Creation starts the sequence at 1, while edit and delete use NextSequence. Name uniqueness is
 * enforced by the database: a UniqueConstraintException raised by CompleteAsync during create or
 * edit becomes an Unavailable response with the PortExists message. Ports flagged IsDeleted are
 * reported as NotFound by edit, delete and find.
 */
using EntityFramework.Exceptions.Common;
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.Dtos.Send.Ports.V1;
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Domains.Ports;
using IxdaLor.ERP.Core.Extensions;
using IxdaLor.ERP.Core.Models.Ports;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Application.Validations.Ports;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using IxdaLor.ERP.Application.IRepositories;

namespace IxdaLor.ERP.Application.Business
{
    /// <summary>
    /// Port Business
    /// </summary>
    public class PortBusiness : Business
    {
        /// <summary>
        /// Holds the failure Response that each method returns when IsCorrectAsync is false.
        /// </summary>
        private readonly PortValidation _validation;
        public PortBusiness(ApplicationParameters parameters) : base(parameters)
        {
            _validation = new PortValidation(parameters);
        }

        public async Task<Response<ICollection<OutputModel>>> IndexAsync(string? searchTerm = null)
        {
            if (!await _validation.IsCorrectAsync(EnumPermission.ViewPort, true))
                return _validation.Response!;
            // searchTerm may be null and is passed straight to the repository search.
            var ports = await UnitOfWork!.Ports.SearchAsync(searchTerm);
            return Response.Success((ICollection<OutputModel>)ports.ToList());
        }

        public async Task<Response<OutputModel>> CreateAsync(InputModel model)
        {
            if (!await _validation.IsCorrectAsync(model, EnumPermission.AddPort))
                return _validation.Response!;
            // The current user's id is stored on the new port; Modify and Remove take it the same
            // way below.
            var port = new Port(model.Name, model.EnglishName, CurrentUser.Id);
            await UnitOfWork!.Ports.AddAsync(port);
            await port.ToCreatedDto().PersistAsync(port.Id, 1L, CurrentUser, UnitOfWork);
            // The sequence is set to 1 to match the created DTO just persisted, before the commit.
            port.SetSequence(1L);
            // Only the commit sits in the try, because the unique-constraint violation surfaces
            // when the changes are saved, not when the port is added.
            try
            {
                await UnitOfWork.CompleteAsync();
            }
            catch (UniqueConstraintException)
            {
                return Response.Fail(ResponseState.Unavailable, Core.Resources.Messages.PortExists);
            }
            return Response.SuccessCreate(port.ToModel());
        }

        public async Task<Response<OutputModel>> EditAsync(Guid id, InputModel model)
        {
            if (!await _validation.IsCorrectAsync(id, model, EnumPermission.EditPort))
                return _validation.Response!;
            var port = await UnitOfWork!.Ports.FindAsync(id);
            if (port == null || port.IsDeleted)
            {
                return Response.Fail(ResponseState.NotFound, Core.Resources.Messages.PortNotFound);
            }

            string oldName = port.Name;
            // Names are compared ordinally, so a change of letter case counts as a change. A null
            // EnglishName is treated as empty, so null and "" count as equal.
            if (StringComparer.Ordinal.Equals(oldName, model.Name))
            {
                // When nothing differs, success is returned without Modify, without a DTO and
                // without a commit, so the sequence does not advance.
                if (StringComparer.Ordinal.Equals(port.EnglishName ?? string.Empty, model.EnglishName ?? string.Empty))
                    return Response.SuccessEdit(port.ToModel());
            }

            port.Modify(model.Name, model.EnglishName, CurrentUser.Id);
            // The update DTO carries the name from before Modify, captured in oldName.
            await port.ToUpdatedDto(oldName).PersistAsync(port.Id, port.NextSequence(), CurrentUser, UnitOfWork);
            try
            {
                await UnitOfWork.CompleteAsync();
            }
            catch (UniqueConstraintException)
            {
                return Response.Fail(ResponseState.Unavailable, Core.Resources.Messages.PortExists);
            }
            return Response.SuccessEdit(port.ToModel());
        }

        public async Task<Response> DeleteAsync(Guid id)
        {
            if (!await _validation.IsCorrectAsync(EnumPermission.DeletePort, true))
                return _validation.Response!;
            var port = await UnitOfWork!.Ports.FindAsync(id);
            if (port == null || port.IsDeleted)
                return Response.Fail(ResponseState.NotFound, Core.Resources.Messages.PortNotFound);
            // The deleting user's id is passed to Remove. This commit is not wrapped in a try,
            // since no unique-constraint handling is applied on delete.
            port.Remove(CurrentUser.Id);
            await port.ToDeletedDto().PersistAsync(port.Id, port.NextSequence(), CurrentUser, UnitOfWork);
            await UnitOfWork.CompleteAsync();
            return Response.SuccessDelete();
        }

        public async Task<Response<OutputModel>> FindAsync(Guid id)
        {
            // Uses the same view permission as IndexAsync; a deleted port is reported as NotFound.
            if (!await _validation.IsCorrectAsync(EnumPermission.ViewPort, true))
                return _validation.Response!;
            var port = await UnitOfWork!.Ports.FindAsync(id);
            if (port == null || port.IsDeleted)
                return Response.Fail(ResponseState.NotFound, Core.Resources.Messages.PortNotFound);
            return Response.Success(port.ToModel());
        }
    }
}
