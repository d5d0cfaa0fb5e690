/*
 * Manages company profiles: searching, creating, editing and soft-deleting, each gated by
 * CompanyProfileValidation with a permission. Create, edit and delete change the entity and
 * persist an event DTO with a sequence number through the unit of work, then commit everything in
 * one CompleteAsync. On create and edit, a unique-constraint violation is mapped to Conflict. A
 * missing profile and a deleted one are both reported as NotFound.
 */
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.Dtos.Send.CompanyProfiles.V1;
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Application.Validations.CompanyProfiles;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Domains.CompanyProfiles;
using IxdaLor.ERP.Core.Extensions;
using IxdaLor.ERP.Core.Models.CompanyProfiles;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Business;

public class CompanyProfileBusiness : Business
{
    private readonly CompanyProfileValidation _validation;

    public CompanyProfileBusiness(ApplicationParameters parameters) : base(parameters)
    {
        _validation = new CompanyProfileValidation(parameters);
    }

    public async Task<Response<ICollection<OutputModel>>> IndexAsync(string? searchTerm = null)
    {
        if (!await _validation.IsCorrectAsync(EnumPermission.ViewCompanyProfile, fromController: true))
        {
            return _validation.Response;
        }

        // A null searchTerm is passed through to the repository unchanged. The results are
        // materialised into a list for the response.
        var items = await UnitOfWork.CompanyProfiles.SearchAsync(searchTerm);
        return Response.Success<ICollection<OutputModel>>(items.ToList());
    }

    public async Task<Response<OutputModel>> CreateAsync(InputModel model)
    {
        if (!await _validation.IsCorrectAsync(model, EnumPermission.AddCompanyProfile))
        {
            return _validation.Response;
        }

        var entity = new CompanyProfile(
            model.Name,
            model.EnglishName,
            model.Note,
            model.EnglishNote,
            model.LogoPath,
            model.BankAccount,
            CurrentUser.Id);

        await UnitOfWork.CompanyProfiles.AddAsync(entity);
        // The created event gets sequence 1, and SetSequence(1) stores the same number on the
        // entity. The first edit or delete then continues from NextSequence.
        await entity.ToCreatedDto().PersistAsync<CompanyProfileCreatedDto>(
            entity.Id, 1, CurrentUser, UnitOfWork, null);
        entity.SetSequence(1);

        // A duplicate profile surfaces only when the database rejects the insert during
        // CompleteAsync. It is returned as Conflict rather than thrown.
        try
        {
            await UnitOfWork.CompleteAsync();
        }
        catch (EntityFramework.Exceptions.Common.UniqueConstraintException)
        {
            return Response.Fail<OutputModel>(ResponseState.Conflict, Messages.CompanyProfileExists);
        }

        return Response.SuccessCreate(entity.ToModel());
    }

    public async Task<Response<OutputModel>> EditAsync(Guid id, InputModel model)
    {
        if (!await _validation.IsCorrectAsync(id, model, EnumPermission.EditCompanyProfile))
        {
            return _validation.Response;
        }

        var entity = await UnitOfWork.CompanyProfiles.FindAsync(id);
        if (entity is null || entity.IsDeleted)
        {
            return Response.Fail<OutputModel>(ResponseState.NotFound, Messages.CompanyProfileNotFound);
        }

        var previousName = entity.Name;
        // The edit is a no-op only when all six fields match. The optional fields treat null and
        // empty as equal, so a stored null Note against an incoming "" counts as unchanged. Name
        // is compared exactly and case-sensitively. A no-op writes no event, saves nothing and
        // uses no sequence number.
        if (string.Equals(previousName, model.Name, StringComparison.Ordinal) &&
            string.Equals(entity.EnglishName ?? string.Empty, model.EnglishName ?? string.Empty, StringComparison.Ordinal) &&
            string.Equals(entity.Note ?? string.Empty, model.Note ?? string.Empty, StringComparison.Ordinal) &&
            string.Equals(entity.EnglishNote ?? string.Empty, model.EnglishNote ?? string.Empty, StringComparison.Ordinal) &&
            string.Equals(entity.LogoPath ?? string.Empty, model.LogoPath ?? string.Empty, StringComparison.Ordinal) &&
            string.Equals(entity.BankAccount ?? string.Empty, model.BankAccount ?? string.Empty, StringComparison.Ordinal))
        {
            return Response.SuccessEdit(entity.ToModel());
        }

        entity.Modify(
            model.Name,
            model.EnglishName,
            model.Note,
            model.EnglishNote,
            model.LogoPath,
            model.BankAccount,
            CurrentUser.Id);

        // Only the previous name is captured for the updated event, because Modify has already
        // overwritten the other previous values.
        await entity.ToUpdatedDto(previousName).PersistAsync<CompanyProfileUpdatedDto>(
            entity.Id, entity.NextSequence(), CurrentUser, UnitOfWork, null);

        try
        {
            await UnitOfWork.CompleteAsync();
        }
        catch (EntityFramework.Exceptions.Common.UniqueConstraintException)
        {
            return Response.Fail<OutputModel>(ResponseState.Conflict, Messages.CompanyProfileExists);
        }

        return Response.SuccessEdit(entity.ToModel());
    }

    public async Task<Response> DeleteAsync(Guid id)
    {
        if (!await _validation.IsCorrectAsync(EnumPermission.DeleteCompanyProfile, fromController: true))
        {
            return _validation.Response;
        }

        var entity = await UnitOfWork.CompanyProfiles.FindAsync(id);
        if (entity is null || entity.IsDeleted)
        {
            return Response.Fail(ResponseState.NotFound, Messages.CompanyProfileNotFound);
        }

        // Removal is refused only for a missing or already deleted profile. The deleted event uses
        // the entity's next sequence and is saved together with the change in one CompleteAsync.
        entity.Remove(CurrentUser.Id);
        await entity.ToDeletedDto().PersistAsync<CompanyProfileDeletedDto>(
            entity.Id, entity.NextSequence(), CurrentUser, UnitOfWork, null);

        await UnitOfWork.CompleteAsync();

        return Response.SuccessDelete();
    }
}
