/*
 * Projects place entities into OutputModel or a Shared.KeyValuePair through expression trees, with
 * ToModel and ToKeyValuePair compiling them for single loaded entities.
 */
using IxdaLor.ERP.Core.Models.Place;
using System.Linq.Expressions;

namespace IxdaLor.ERP.Core.Extensions.Place
{
	/// <summary>
	/// The entity type is written with its namespace because this namespace is itself named Place.
	/// </summary>
	public static class AsPlace
	{
		public static Expression<Func<Entities.Places.Place, OutputModel>> Model
		{
			get
			{
				// Place receives the parent entity itself, not a mapped model, and is null for a
				// place with no parent.
				return domain => new OutputModel
				{
					Id = domain.Id,
					Name = domain.Name,
					PlaceType = domain.PlaceType,
					ParentPlaceId = domain.ParentId,
					Place = domain.Parent
				};
			}
		}

		public static OutputModel ToModel(this Entities.Places.Place place) => Model.Compile()(place);

		public static Expression<Func<Entities.Places.Place, Shared.KeyValuePair>> KeyValuePair
		{
			get
			{
				return P => new Shared.KeyValuePair
				{
					Key = P.Id,
					Value = P.Name,
				};
			}
		}

		/// <summary>
		/// Compiles KeyValuePair and applies it to one place, giving its Id and Name.
		/// </summary>
		public static Shared.KeyValuePair ToKeyValuePair(this Entities.Places.Place place) => KeyValuePair.Compile()(place);
	}
}
