/*
 * Declares data access for Place entities: lists by PlaceType or from a place id, lookup by id and
 * type, children of a parent, search by name and type, and existence and linked-item checks.
 */
using IxdaLor.ERP.Core.Entities.Places;
using IxdaLor.ERP.Core.Models.Enums.Place;
using System.Linq.Expressions;
using PlaceModels = IxdaLor.ERP.Core.Models.Place;

namespace IxdaLor.ERP.Application.IRepositories.Place;

/// <summary>
/// The entity is written as Core.Entities.Places.Place because inside this namespace, which ends in
/// Place, the bare name Place binds to the namespace, not to the imported entity type.
/// </summary>
public interface IPlaceRepository : IRepository<Core.Entities.Places.Place>
{
    Task<List<TResult>> GetAllAsync<TResult>(PlaceType placeType, Expression<Func<Core.Entities.Places.Place, TResult>> target);

    Task<List<TResult>> GetAllAsync<TResult>(Guid placeId, Expression<Func<Core.Entities.Places.Place, TResult>> target);

    Task<Core.Entities.Places.Place?> FindByTypeAsync(Guid id, PlaceType type);

    Task<bool> IsExistAsync(PlaceModels.InputModel model);

    Task<bool> HasItemAsync(Guid id);

    Task<IEnumerable<TResult>> GetByParentId<TResult>(Guid parentId, Expression<Func<Core.Entities.Places.Place, TResult>> target);

    Task<IEnumerable<TResult>> SearchAsync<TResult>(string name, PlaceType type, Expression<Func<Core.Entities.Places.Place, TResult>> target);
}
