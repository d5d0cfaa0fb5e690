/*
 * Implements help video operations for the ERP application layer. Each guarded method first asks
 * HelpVideoValidation whether the current user holds the matching permission (and, for create and
 * edit, whether the input passes), returning the validator's prepared Response on failure. Reads
 * go straight to UnitOfWork.HelpVideos, while writes change a HelpVideo domain object, hand a
 * change event with a sequence number to the same UnitOfWork, and then call CompleteAsync once. On
 * create and edit, a unique constraint violation raised at commit becomes a Conflict response.
 */
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.Dtos.Send.HelpVideos.V1;
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Application.Validations.HelpVideo;
using IxdaLor.ERP.Core.Domains.HelpVideos;
using IxdaLor.ERP.Core.Extensions;
using IxdaLor.ERP.Core.Models.HelpVideos;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Core.Models.Enum;
using System.Threading.Tasks;
using EntityFramework.Exceptions.Common;

namespace IxdaLor.ERP.Application.Business;

/// <summary>
/// Provides business logic for help video management, including validation, persistence,
/// and event persistence for change tracking.
///
/// Key responsibilities:
/// - Search, find, create, edit, and delete help videos.
/// - Check the required permission before every operation except the login screen lookup.
/// - Persist created, updated and deleted events for each change.
/// </summary>
public class HelpVideoBusiness : Business
{
    private readonly HelpVideoValidation _validation;
    /// <summary>
    /// Nullable; when no settings service is supplied, LoadByScreenAsync passes a null domain to
    /// the repository instead of a default.
    /// </summary>
    private readonly ISettingsService? _settings;

    public HelpVideoBusiness(ApplicationParameters parameters) : base(parameters)
    {
        _validation = new HelpVideoValidation(parameters);
        _settings = parameters.Settings;
    }

    /// <summary>
    /// Returns the help videos matching the filter as grid rows.
    /// </summary>
    public async Task<Response<ICollection<Core.Models.HelpVideos.GridRow>>> IndexAsync(Core.Models.HelpVideos.FilterModel model)
    {
        if (!await _validation.IsCorrectAsync(Core.EnumPermission.ViewHelpVideo))
        {
            // The null-forgiving operator relies on the validator having set Response whenever
            // IsCorrectAsync returns false.
            return _validation.Response!;
        }
        // A null filter is replaced by a default FilterModel so the repository always receives an
        // instance; ToList materialises the results to satisfy ICollection.
        return Response.Success<ICollection<Core.Models.HelpVideos.GridRow>>(
            (await UnitOfWork.HelpVideos.SearchAsync(model ?? new Core.Models.HelpVideos.FilterModel())).ToList());
    }

    /// <summary>
    /// Laedt alle Hilfevideos eines Screens fuer die Hilfeseite, gefiltert nach dem
    /// aktiven Tätigkeitsbereich der Firma.
    /// </summary>
    public async Task<Response<ICollection<OutputModel>>> GetByScreenAsync(string screenKey)
    {
        if (!await _validation.IsCorrectAsync(Core.EnumPermission.ViewHelpVideo))
        {
            return _validation.Response!;
        }

        return await LoadByScreenAsync(screenKey);
    }

    /// <summary>
    /// Anonymer Weg fuer die Login-Seite: laedt nur Hilfevideos des Screen-Keys
    /// <c>Login</c>, gefiltert nach dem aktiven Tätigkeitsbereich. Bewusst ohne
    /// Berechtigungspruefung, da das Login-Modal ohne angemeldeten Nutzer angezeigt wird.
    /// </summary>
    public Task<Response<ICollection<OutputModel>>> GetLoginScreenVideosAsync()
    {
        return LoadByScreenAsync("Login");
    }

    private async Task<Response<ICollection<OutputModel>>> LoadByScreenAsync(string screenKey)
    {
        // Reads the ActivityDomain setting, falling back to General when it is absent; the ?.
        // operator makes the result null only when _settings itself is null.
        var companyDomain = _settings?.Get<ActivityDomain>("ActivityDomain", ActivityDomain.General);
        return Response.Success<ICollection<OutputModel>>(
            (await UnitOfWork.HelpVideos.GetByScreenAsync(screenKey, companyDomain)).ToList());
    }

    public async Task<Response<OutputModel>> CreateAsync(InputModel model)
    {
        if (!await _validation.IsCorrectAsync(model, Core.EnumPermission.AddHelpVideo))
        {
            return _validation.Response!;
        }

        // The current user is recorded as the creator.
        var helpVideo = new HelpVideo(model.ScreenKey, model.Title, model.FileName, model.Category,
                                      model.Domain, model.SortOrder, CurrentUser.Id, model.Keywords);
        await UnitOfWork.HelpVideos.AddAsync(helpVideo);

        // A new video's first event always uses sequence 1, and SetSequence(1) stores that value
        // on the entity so that later NextSequence calls in edit and delete continue from it.
        await helpVideo.ToCreatedDto().PersistAsync(helpVideo.Id, 1, CurrentUser, UnitOfWork);
        helpVideo.SetSequence(1);

        try
        {
            await UnitOfWork.CompleteAsync();
        }
        catch (UniqueConstraintException)
        {
            // Maps a duplicate rejected by the database to Conflict; which columns form the unique
            // key is defined outside this class.
            return Response.Fail(ResponseState.Conflict, Messages.HelpVideoExists);
        }
        return Response.SuccessCreate(helpVideo.ToModel());
    }

    public async Task<Response<OutputModel>> EditAsync(Guid id, InputModel model)
    {
        if (!await _validation.IsCorrectAsync(id, model, Core.EnumPermission.EditHelpVideo))
        {
            return _validation.Response!;
        }

        // A record that exists but is flagged IsDeleted is treated the same as a missing one and
        // yields NotFound.
        var helpVideo = await UnitOfWork.HelpVideos.FindAsync(id, false);
        if (helpVideo is null || helpVideo.IsDeleted)
        {
            return Response.Fail(ResponseState.NotFound, Messages.HelpVideoNotFound);
        }

        // Captured before Modify overwrites it, so the updated event can carry the previous title.
        var oldTitle = helpVideo.Title;
        // The comparisons are ordinal and case-sensitive, so changing "Intro" to "intro" counts as
        // an edit; for Keywords, null and the empty string are treated as equal.
        var unchanged = string.Equals(helpVideo.ScreenKey, model.ScreenKey, StringComparison.Ordinal)
                        && string.Equals(oldTitle, model.Title, StringComparison.Ordinal)
                        && string.Equals(helpVideo.FileName, model.FileName, StringComparison.Ordinal)
                        && helpVideo.Category == model.Category
                        && helpVideo.Domain == model.Domain
                        && helpVideo.SortOrder == model.SortOrder
                        && string.Equals(helpVideo.Keywords ?? string.Empty, model.Keywords ?? string.Empty, StringComparison.Ordinal);
        if (unchanged)
        {
            // A no-op edit returns success without modifying the entity, writing an event or
            // committing, so no sequence number is consumed.
            return Response.SuccessEdit(helpVideo.ToModel());
        }

        helpVideo.Modify(model.ScreenKey, model.Title, model.FileName, model.Category, model.Domain,
                         model.SortOrder, CurrentUser.Id, model.Keywords);

        // The sequence is taken after Modify from NextSequence, continuing the numbering that
        // CreateAsync started at 1.
        await helpVideo.ToUpdatedDto(oldTitle).PersistAsync(helpVideo.Id, helpVideo.NextSequence(), CurrentUser, UnitOfWork);

        try
        {
            await UnitOfWork.CompleteAsync();
        }
        catch (UniqueConstraintException)
        {
            return Response.Fail(ResponseState.Conflict, Messages.HelpVideoExists);
        }
        return Response.SuccessEdit(helpVideo.ToModel());
    }

    public async Task<Response> DeleteAsync(Guid id)
    {
        // Only the permission is checked here; whether the id exists is decided by the lookup
        // below.
        if (!await _validation.IsCorrectAsync(Core.EnumPermission.DeleteHelpVideo))
        {
            return _validation.Response!;
        }

        var helpVideo = await UnitOfWork.HelpVideos.FindAsync(id, false);
        if (helpVideo is null || helpVideo.IsDeleted)
        {
            return Response.Fail(ResponseState.NotFound, Messages.HelpVideoNotFound);
        }

        // The current user's id is recorded with the removal; the IsDeleted checks elsewhere show
        // that a removed video can still be found by id but is then reported as NotFound.
        helpVideo.Remove(CurrentUser.Id);

        await helpVideo.ToDeletedDto().PersistAsync(helpVideo.Id, helpVideo.NextSequence(), CurrentUser, UnitOfWork);
        // Unlike create and edit, no UniqueConstraintException is caught around this commit.
        await UnitOfWork.CompleteAsync();

        return Response.SuccessDelete();
    }

    public async Task<Response<OutputModel>> FindAsync(Guid id)
    {
        if (!await _validation.IsCorrectAsync(Core.EnumPermission.ViewHelpVideo))
        {
            return _validation.Response!;
        }

        // Uses the same lookup and IsDeleted rule as edit and delete, so all three report NotFound
        // in the same cases.
        var helpVideo = await UnitOfWork.HelpVideos.FindAsync(id, false);
        if (helpVideo is null || helpVideo.IsDeleted)
        {
            return Response.Fail(ResponseState.NotFound, Messages.HelpVideoNotFound);
        }
        return Response.Success(helpVideo.ToModel());
    }
}
