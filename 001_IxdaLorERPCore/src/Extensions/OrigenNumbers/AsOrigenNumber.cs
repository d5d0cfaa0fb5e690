/*
 * Turns origin number entities into OutputModel or Shared.KeyValuePair, each either through an
 * expression tree usable in queries or through a direct method for loaded objects; every variant
 * copies only Id and Name.
 */
using IxdaLor.ERP.Core.Entities.OrigenNumbers;
using IxdaLor.ERP.Core.Models.OrigenNumbers;
using System.Linq.Expressions;

namespace IxdaLor.ERP.Core.Extensions.OrigenNumbers
{
	public static class AsOrigenNumber
	{
		public static Expression<Func<OrigenNumber, OutputModel>> Model
		{
			get
			{
				return g => new OutputModel
				{
					Id = g.Id,
					Name = g.Name
				};
			}
		}

		/// <summary>
		/// Compiles Model and invokes it on one loaded entity.
		/// </summary>
		public static OutputModel ToModel(this OrigenNumber origenNumber) => Model.Compile()(origenNumber);

		/// <summary>
		/// Shared is written out because this property named KeyValuePair hides the type name
		/// inside the class.
		/// </summary>
		public static Expression<Func<OrigenNumber, Shared.KeyValuePair>> KeyValuePair
		{
			get
			{
				return g => new Shared.KeyValuePair
				{
					Key = g.Id,
					Value = g.Name,
				};
			}
		}
		public static Shared.KeyValuePair ToKeyValuePair(this OrigenNumber origenNumber) => KeyValuePair.Compile()(origenNumber);
		/// <summary>
		/// Builds the same result as ToModel directly, without compiling an expression.
		/// </summary>
		public static OutputModel Modele(this OrigenNumber u) => new OutputModel
		{
			Id = u.Id,
			Name = u.Name
		};
		/// <summary>
		/// Accepts only an ICollection and returns a new List.
		/// </summary>
		public static ICollection<OutputModel> ToModele(this ICollection<OrigenNumber> items) => items.Select(i => Modele(i)).ToList();

		/// <summary>
		/// Produces the same Id and Name pair as KeyValuePair.
		/// </summary>
		public static Expression<Func<OrigenNumber, Shared.KeyValuePair>> ModelK
		{
			get
			{
				return g => new Shared.KeyValuePair
				{
					Key = g.Id,
					Value = g.Name
				};
			}
		}

		/// <summary>
		/// Compiles ModelK and applies it to one entity.
		/// </summary>
		public static Shared.KeyValuePair ToModelK(this OrigenNumber origenNumber) => ModelK.Compile()(origenNumber);

		/// <summary>
		/// Builds the pair directly without an expression, for use by ToListKeyPair.
		/// </summary>
		public static Shared.KeyValuePair ListKeyPair(this OrigenNumber model) => new Shared.KeyValuePair
		{
			Key = model.Id,
			Value = model.Name
		};
		/// <summary>
		/// Materializes at once into a List.
		/// </summary>
		public static List<Shared.KeyValuePair> ToListKeyPair(this IEnumerable<OrigenNumber> items) => items.Select(i => ListKeyPair(i)).ToList();
	}
}
