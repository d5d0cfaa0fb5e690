/*
 * Reads places from a hierarchy in which each row has a PlaceType and an optional parent: country,
 * city, location, then street. Callers pass a projection expression that EF Core turns into the
 * SELECT. Name comparisons lower both sides, so matches ignore case. Some methods check that a
 * name is unique under one parent, and one checks whether a place is still referenced before it is
 * removed.
 */
using Microsoft.EntityFrameworkCore;
using IxdaLor.ERP.Application.IRepositories.Place;
using IxdaLor.ERP.Core.Entities.Places;
using IxdaLor.ERP.Core.Models.Enums.Place;
using System.Linq.Expressions;

namespace IxdaLor.ERP.Infrastructure.Persistence.Repositories.Place
{
    public class PlaceRepository : Repository<Core.Entities.Places.Place>, IPlaceRepository
    {
        private readonly ERPDbContext _context;

        public PlaceRepository(ERPDbContext context) : base(context)
        {
            _context = context;
        }



        /// <summary>
        /// Each of the four branches runs the same query. For any PlaceType, the result is the
        /// places of that type, ordered by name and projected by target.
        /// </summary>
        public async Task<List<TResult>> GetAllAsync<TResult>(PlaceType placeType, Expression<Func<Core.Entities.Places.Place, TResult>> target)
        {
            if (placeType == PlaceType.Country)
            {
                return await _context.Places
                                    .Where(p => p.PlaceType == placeType)
                                    .OrderBy(p => p.Name)
                                    .Select(target)
                                    .ToListAsync();
            }
            else if (placeType == PlaceType.City)
            {
                return await _context.Places
                                .Where(p => p.PlaceType == placeType)
                                .OrderBy(p => p.Name)
                                .Select(target)
                                .ToListAsync();
            }
            else if (placeType == PlaceType.Location)
            {
                return await _context.Places
                                .Where(p => p.PlaceType == placeType)
                                .OrderBy(p => p.Name)
                                .Select(target)
                                .ToListAsync();
            }

            return await _context.Places
                                .Where(p => p.PlaceType == placeType)
                                .OrderBy(p => p.Name)
                                .Select(target)
                                .ToListAsync();
        }

        /// <summary>
        /// Returns only the direct children of placeId, ordered by name. A placeId that has no
        /// children gives an empty list.
        /// </summary>
        public async Task<List<TResult>> GetAllAsync<TResult>(Guid placeId, Expression<Func<Core.Entities.Places.Place, TResult>> target)
        {
            return await _context.Places
                                    .Include(p => p.Parent)
                                    .OrderBy(p => p.Name)
                                    .Where(p => p.ParentId == placeId)
                                    .Select(target)
                                    .ToListAsync();
        }

        /// <summary>
        /// Loads up to three ancestor levels. For a street these are its location, city and
        /// country. Returns null when the id exists but has a different type.
        /// </summary>
        public async Task<Core.Entities.Places.Place?> FindByTypeAsync(Guid id, PlaceType type)
            => await _context.Places.Include(p => p.Parent).ThenInclude(p => p.Parent).ThenInclude(p => p.Parent).FirstOrDefaultAsync(p => p.Id == id && p.PlaceType == type);

        public async Task<IEnumerable<TResult>> GetByParentId<TResult>(Guid parentId, Expression<Func<Core.Entities.Places.Place, TResult>> target)
            => await _context.Places.Where(p => p.ParentId == parentId).OrderBy(p => p.Name).Select(target).ToListAsync();

        /// <summary>
        /// With an empty or whitespace name, every place of the type is returned without a limit.
        /// Otherwise, names that contain the text are matched without regard to case, and only the
        /// first 10 by name are kept. For example, "al" returns at most ten matches, in
        /// alphabetical order.
        /// </summary>
        public async Task<IEnumerable<TResult>> SearchAsync<TResult>(string name, PlaceType type, Expression<Func<Core.Entities.Places.Place, TResult>> target)
        {
            var query = _context.Places.Where(p => p.PlaceType == type);

            if (string.IsNullOrWhiteSpace(name))
            {
                return await query.OrderBy(p => p.Name).Select(target).ToListAsync();
            }
            else
            {
                return await query.Where(p => p.Name.ToLower().Contains(name.ToLower())).OrderBy(p => p.Name).Select(target).Take(10).ToListAsync();
            }
        }

        /// <summary>
        /// Checks for a duplicate name among siblings. A country is compared only with root places
        /// (ParentId null), a city with the cities under CountryId, and a location with the
        /// locations under CityId. Each check leaves out the record's own id, so an update that
        /// keeps its name passes.
        /// </summary>
        public Task<bool> IsExistAsync(Core.Models.Place.InputModel model)
        {
            if (model.PlaceType == PlaceType.Country)
            {
                return _context.Places.AnyAsync(p => p.Name.ToLower() == model.CountryName.ToLower() && p.ParentId == null && p.Id != model.CountryId);
            }
            else if (model.PlaceType == PlaceType.City)
            {
                return _context.Places.AnyAsync(p => p.Name.ToLower() == model.CityName.ToLower() && p.ParentId == model.CountryId && p.Id != model.CityId);
            }
            else if (model.PlaceType == PlaceType.Location)
            {
                return _context.Places.AnyAsync(p => p.Name.ToLower() == model.LocationyName.ToLower() && p.ParentId == model.CityId && p.Id != model.LocationId);
            }
            else
            {
                return _context.Places.AnyAsync(p => p.Name.ToLower() == model.StreetName.ToLower() && p.ParentId == model.LocationId && p.Id != model.StreetId);
            }
        }

        /// <summary>
        /// True when the place has child places, or when any supplier, marketer street, marketing
        /// area or market street refers to it. An unknown id returns false.
        /// </summary>
        public async Task<bool> HasItemAsync(Guid id)
            => await _context.Places.Where(p => p.Id == id).AnyAsync(p => p.Childrens.Count > 0
                                                                        || p.Suppliers.Count > 0
                                                                        || p.MarketerStreets.Count > 0
                                                                        || p.MarketingAreas.Count > 0
                                                                        || p.MarketStreets.Count > 0);

    }
}
