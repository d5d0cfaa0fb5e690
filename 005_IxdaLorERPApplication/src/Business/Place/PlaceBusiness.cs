/*
 * Manages a four-level place hierarchy of countries, cities, locations and streets through
 * UnitOfWork.Places. Each public method first asks _validation for the needed permission and, on
 * refusal, returns the response that _validation has filled. Create and edit look up the parent
 * one level above, filtered by place type, and return NotFound if it is absent. Every write
 * follows the same order: change the entity, persist an event DTO keyed by the entity id with a
 * sequence number, then call UnitOfWork.CompleteAsync.
 */
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.Dtos.Send.Places.V1;
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Application.Validations.Place;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Extensions.Place;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Models.Place;
using IxdaLor.ERP.Core.Shared;
using System.Threading.Tasks;
using System.Collections.Generic;
using System;
using IxdaLor.ERP.Core.Entities.Places;
using IxdaLor.ERP.Core.Models.Enums.Place;
using IxdaLor.ERP.Core.Extensions.GeneralExtentions;

namespace IxdaLor.ERP.Application.Business.Place;

/// <summary>
/// UnitOfWork and CurrentUser are used unqualified below and are not declared in this class, so
/// they come from the Business base built from the same parameters.
/// </summary>
public class PlaceBusiness : Business
{
    /// <summary>
    /// The validation for places.
    /// </summary>
    private readonly PlaceValidation _validation;

    /// <summary>
    /// Initialize a new instance of the <see cref="PlaceBusiness"/>
    /// </summary>
    /// <param name="parameters">The application parameters.</param>
    public PlaceBusiness(ApplicationParameters parameters) : base(parameters)
    {
        // After IsCorrectAsync returns false, this validator's Response holds the failure that
        // every method returns unchanged.
        _validation = new(parameters);
    }

    #region OTHER
    /// <summary>
    /// Runs five repository queries one after another: all four place levels as output models, plus
    /// the countries again as key-value pairs for the ParentCountry list.
    /// </summary>
    public async Task<Response<PreloadModel>> IndexAsync()
    {
        if (!await _validation.IsCorrectAsync(EnumPermission.ViewPlace, false))
        {
            return _validation.Response!;
        }

        List<Core.Models.Place.OutputModel> countrys = await UnitOfWork.Places.GetAllAsync(PlaceType.Country, AsPlace.Model);
        List<Core.Models.Place.OutputModel> citys = await UnitOfWork.Places.GetAllAsync(PlaceType.City, AsPlace.Model);
        List<Core.Models.Place.OutputModel> locations = await UnitOfWork.Places.GetAllAsync(PlaceType.Location, AsPlace.Model);
        List<KeyValuePair> parentCountry = await UnitOfWork.Places.GetAllAsync(PlaceType.Country, AsPlace.KeyValuePair);
        List<Core.Models.Place.OutputModel> streets = await UnitOfWork.Places.GetAllAsync(PlaceType.Street, AsPlace.Model);

        return Response<PreloadModel>.Success(new PreloadModel
        {
            Countrys = countrys,
            Citys = citys,
            Location = locations,
            ParentCountry = parentCountry,
            Street = streets
        });
    }

    /// <summary>
    /// Fills only ParentPlace, from the places that GetAllAsync returns for placeId as key-value
    /// pairs. The other PreloadModel fields keep their defaults.
    /// </summary>
    public async Task<Response<PreloadModel>> IndexAsync(Guid placeId)
    {
        if (!await _validation.IsCorrectAsync(EnumPermission.ViewPlace, false))
        {
            return _validation.Response!;
        }

        List<KeyValuePair> parentCountry = await UnitOfWork.Places.GetAllAsync(placeId, AsPlace.KeyValuePair);

        return Response<PreloadModel>.Success(new PreloadModel { ParentPlace = parentCountry });
    }

    /// <summary>
    /// Builds a new place from the name field that matches model.PlaceType and attaches it to a
    /// parent of the level above. The parent must exist, or NotFound is returned and nothing is
    /// written.
    /// </summary>
    public async Task<Response<Core.Models.Place.OutputModel>> CreateAsync(InputModel model)
    {
        if (!await _validation.IsCorrectAsync(model, EnumPermission.AddPlace))
        {
            return _validation.Response!;
        }

        Core.Entities.Places.Place place;

        // For example, PlaceType.City takes model.CityName and requires model.CountryId to resolve
        // to a place of type Country. PlaceType.Country needs no parent.
        switch (model.PlaceType)
        {
            case PlaceType.Country:
                place = new(model.CountryName, model.PlaceType);
                break;

            case PlaceType.City:
                // Despite its name, city holds the parent country found by model.CountryId.
                Core.Entities.Places.Place city = await UnitOfWork.Places.FindByTypeAsync(model.CountryId, PlaceType.Country);
                if (city == null)
                {
                    return Response<Core.Models.Place.OutputModel>.Fail(ResponseState.NotFound, Messages.CountryNotFound);
                }

                place = new(model.CityName, model.PlaceType, city);
                break;

            case PlaceType.Location:
                Core.Entities.Places.Place location = await UnitOfWork.Places.FindByTypeAsync(model.CityId, PlaceType.City);
                if (location == null)
                {
                    return Response<Core.Models.Place.OutputModel>.Fail(ResponseState.NotFound, Messages.CityNotFound);
                }

                place = new(model.LocationyName, model.PlaceType, location);
                break;

            case PlaceType.Street:
                Core.Entities.Places.Place street = await UnitOfWork.Places.FindByTypeAsync(model.LocationId, PlaceType.Location);
                if (street == null)
                {
                    return Response<Core.Models.Place.OutputModel>.Fail(ResponseState.NotFound, Messages.LocationNotFound);
                }

                place = new(model.StreetName, model.PlaceType, street);
                break;

            default:
                // A PlaceType outside the four handled levels throws instead of returning a failed
                // Response.
                throw new InvalidOperationException();
        }

        await UnitOfWork.Places.AddAsync(place);
        // The created event is persisted as sequence 1 before SetSequence(1), so the entity's
        // sequence matches its first event.
        await place.ToCreatedDto().PersistAsync(aggregateId: place.Id, sequence: 1, currentUser: CurrentUser, unitOfWork: UnitOfWork);
        place.SetSequence(1);

        // CompleteAsync runs only after both the add and the event persist have been awaited.
        await UnitOfWork.CompleteAsync();

        return Response.SuccessCreate(place.ToModel());
    }

    /// <summary>
    /// Loads the existing place by placeId, passing the type named in model.PlaceType, then renames
    /// it and, except for countries, reattaches it to the parent given by the model.
    /// </summary>
    public async Task<Response<Core.Models.Place.OutputModel>> EditAsync(Guid placeId, InputModel model)
    {
        if (!await _validation.IsCorrectAsync(model, EnumPermission.EditPlace))
        {
            return _validation.Response!;
        }

        Core.Entities.Places.Place place;
        string oldName;

        switch (model.PlaceType)
        {
            case PlaceType.Country:
                // A country has no parent, so only its name is changed.
                place = await UnitOfWork.Places.FindByTypeAsync(placeId, PlaceType.Country);
                if(place == null)
                {
                    return Response<Core.Models.Place.OutputModel>.Fail(ResponseState.NotFound, Messages.CountryNotFound);
                }

                // The name is read before Modify so that ToUpdatedDto can record the previous name
                // next to the new one.
                oldName = place.Name;
                place.Modify(model.CountryName);
                break;

            case PlaceType.City:
                place = await UnitOfWork.Places.FindByTypeAsync(placeId, PlaceType.City);
                if(place == null)
                {
                    return Response<Core.Models.Place.OutputModel>.Fail(ResponseState.NotFound, Messages.CityNotFound);
                }

                // Here city holds the country to which the edited city is attached.
                Core.Entities.Places.Place city = await UnitOfWork.Places.FindByTypeAsync(model.CountryId, PlaceType.Country);
                if (city == null)
                {
                    return Response<Core.Models.Place.OutputModel>.Fail(ResponseState.NotFound, Messages.CountryNotFound);
                }

                oldName = place.Name;
                place.Modify(model.CityName, city);

                
                break;

            case PlaceType.Location:
                place = await UnitOfWork.Places.FindByTypeAsync(placeId, PlaceType.Location);
                if (place == null)
                {
                    return Response<Core.Models.Place.OutputModel>.Fail(ResponseState.NotFound, Messages.LocationNotFound);
                }

                Core.Entities.Places.Place location = await UnitOfWork.Places.FindByTypeAsync(model.CityId, PlaceType.City);
                if (location == null)
                {
                    return Response<Core.Models.Place.OutputModel>.Fail(ResponseState.NotFound, Messages.CityNotFound);
                }

                oldName = place.Name;
                place.Modify(model.LocationyName, location);
                break;

            case PlaceType.Street:
                place = await UnitOfWork.Places.FindByTypeAsync(placeId, PlaceType.Street);
                if (place == null)
                {
                    return Response<Core.Models.Place.OutputModel>.Fail(ResponseState.NotFound, Messages.StreetNotFound);
                }

                Core.Entities.Places.Place street = await UnitOfWork.Places.FindByTypeAsync(model.LocationId, PlaceType.Location);
                if (street == null)
                {
                    return Response<Core.Models.Place.OutputModel>.Fail(ResponseState.NotFound, Messages.LocationNotFound);
                }

                oldName = place.Name;
                place.Modify(model.StreetName, street);
                break;

            default:
                throw new InvalidOperationException();
        }

        // The update event takes its sequence from place.NextSequence(). The method makes no
        // explicit update call on the repository before CompleteAsync.
        await place.ToUpdatedDto(oldName).PersistAsync(aggregateId: place.Id, sequence: place.NextSequence(), currentUser: CurrentUser, unitOfWork: UnitOfWork);
        await UnitOfWork.CompleteAsync();
        return Response.SuccessEdit(place.ToModel());
    }

    /// <summary>
    /// Checks the permission for this id, refuses four fixed ids, then removes the place and
    /// records a deleted event.
    /// </summary>
    public async Task<Response> DeleteAsync(Guid id)
    {
        if (!await _validation.IsCorrectAsync(EnumPermission.DeletePlace, id))
        {
            return _validation.Response!;
        }

        // These four ids are refused with Forbidden before any lookup, so they cannot be deleted
        // through this method.
        if (id == new Guid("0dc3651c-82f4-488e-692c-08d89ef28989") ||
            id == new Guid("0dc3881c-42f4-128e-852c-08d89ef25689") ||
            id == new Guid("0dc7841c-22f4-778e-922c-08d89ef54889") ||
            id == new Guid("0dc3541c-11f4-488e-982c-08d89ef29329")
        )
        {
            return Response.Fail(ResponseState.Forbidden, Messages.CannotRemoveBasePlase);
        }

        // Looks the place up by id alone, with no type filter, so a place at any level can be
        // deleted.
        Core.Entities.Places.Place entity = await UnitOfWork.Places.FindAsync(id, false);

        if(entity == null)
        {
            return Response.Fail(ResponseState.NotFound, Messages.GeneralNotFound);
        }

        await UnitOfWork.Places.RemoveAsync(entity);

        // The event is persisted after RemoveAsync and reads entity.Id from the instance still
        // held in memory. Its sequence comes from entity.NextSequence().
        await entity.ToDeletedDto().PersistAsync(aggregateId: entity.Id, sequence: entity.NextSequence(), currentUser: CurrentUser, unitOfWork: UnitOfWork);
        await UnitOfWork.CompleteAsync();
        return Response.SuccessDelete();
    }

    /// <summary>
    /// Runs the same query as IndexAsync(Guid) but returns the key-value list directly, without
    /// wrapping it in a PreloadModel.
    /// </summary>
    public async Task<Response<List<KeyValuePair>>> GetPlaces(Guid placeId)
    {
        if (!await _validation.IsCorrectAsync(EnumPermission.ViewPlace, false))
        {
            return _validation.Response!;
        }

       return Response<List<KeyValuePair>>.Success(await UnitOfWork.Places.GetAllAsync(placeId, AsPlace.KeyValuePair));
    }

    /// <summary>
    /// Looks a place up by id without a type filter and returns it as a key-value pair. If no place
    /// is found it returns NotFound with the general message.
    /// </summary>
    public async Task<Response<KeyValuePair>> FindAsync(Guid placeId)
    {
        if (!await _validation.IsCorrectAsync(EnumPermission.ViewPlace, false))
        {
            return _validation.Response!;
        }

        Core.Entities.Places.Place place = await UnitOfWork.Places.FindAsync(placeId, false);
        if(place == null)
        {
            return Response<KeyValuePair>.Fail(ResponseState.NotFound, Messages.GeneralNotFound);
        }

        return Response<KeyValuePair>.Success(place.ToKeyValuePair());
    }
    #endregion
}
