/*
 * Maps Locker entities to output models and to key/value pairs, both carrying Id and Name. Each
 * mapping is offered as an expression tree for query projection and as an in-memory method.
 */
using IxdaLor.ERP.Core.Entities.Lockers;
using IxdaLor.ERP.Core.Models.Lockers;
using IxdaLor.ERP.Core.Shared;
using System.Linq.Expressions;

namespace IxdaLor.ERP.Core.Extensions.Lockers
{
    public static class AsLocker
    {
        public static Expression<Func<Entities.Lockers.Locker, OutputModel>> Model { get => g => new OutputModel()
        {
            Id = g.Id,
            Name = g.Name,
        }; }

        /// <summary>
        /// Compiles Model on each call and invokes it on the single locker.
        /// </summary>
        public static OutputModel ToModel(this Entities.Lockers.Locker locker) => Model.Compile().Invoke(locker);


        public static Expression<Func<Entities.Lockers.Locker, KeyValuePair>> KeyValuePair { get => g => new KeyValuePair()
        {
            Key = g.Id,
            Value = g.Name
        }; }

        public static KeyValuePair ToKeyValuePair(this Entities.Lockers.Locker locker) => KeyValuePair.Compile().Invoke(locker);

        /// <summary>
        /// Sets the same two fields as Model, but without building an expression tree.
        /// </summary>
        public static OutputModel Modele(this Locker u) => new OutputModel()
        {
            Id = u.Id,
            Name = u.Name
        };

        /// <summary>
        /// Materializes a new list eagerly; a null collection makes Select throw
        /// ArgumentNullException.
        /// </summary>
        public static ICollection<OutputModel> ToModele(this ICollection<Locker> items) => items.Select(i =>
        {
            return i.Modele();
        }).ToList();
        /// <summary>
        /// Produces the same Key and Value as the KeyValuePair expression.
        /// </summary>
        public static Expression<Func<Locker, KeyValuePair>> ModelK =>
       g => new KeyValuePair()
       {
           Key = g.Id,
           Value = g.Name
       };

        public static KeyValuePair ToModelK(this Locker locker) => ModelK.Compile().Invoke(locker);

        public static KeyValuePair ListKeyPair(this Locker model)
        => new KeyValuePair()
        {
            Key = model.Id,
            Value = model.Name
        };
        public static List<KeyValuePair> ToListKeyPair(this IEnumerable<Locker> items) =>
            items.Select(i => i.ListKeyPair())
            .ToList();
    }
}
