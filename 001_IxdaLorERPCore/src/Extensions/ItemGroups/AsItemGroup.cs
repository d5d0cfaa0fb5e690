/*
 * Maps ItemGroup entities to output models and key/value pairs. It does this either as expression
 * trees that a LINQ provider can turn into a query projection, or as in-memory conversions. The
 * To-prefixed methods compile the matching expression and invoke it on one entity, so they follow
 * the same mapping as the query form.
 */
using IxdaLor.ERP.Core.Entities.ItemGroups;
using IxdaLor.ERP.Core.Models.ItemGroups;
using IxdaLor.ERP.Core.Shared;
using System.Linq.Expressions;

namespace IxdaLor.ERP.Core.Extensions.ItemGroups
{
    public static class AsItemGroup
    {
        /// <summary>
        /// IsEditable is true only when the group has no ItemGroupItems whose ItemGroupId equals
        /// its own Id, so a single linked item makes it false.
        /// </summary>
        public static Expression<Func<ItemGroup, OutputModel>> Model { get => g => new OutputModel()
        {
            Id = g.Id,
            Name = g.Name,
            Sizelevel = g.Sizelevel,
            Quantity = g.Quantity,
            IsEditable=g.ItemGroupItems.Any(i=>i.ItemGroupId==g.Id)==false?true:false,
        }; }

        public static OutputModel ToModel(this ItemGroup itemGroup) => Model.Compile().Invoke(itemGroup);

        public static Expression<Func<ItemGroup, KeyValuePair>> KeyValuePair { get => g => new KeyValuePair()
        {
            Key = g.Id,
            Value = g.Name
        }; }

        public static KeyValuePair ToKeyValuePair(this ItemGroup itemGroup) => KeyValuePair.Compile().Invoke(itemGroup);

        /// <summary>
        /// Fills only Id and Name, leaving Sizelevel, Quantity and IsEditable at their defaults.
        /// </summary>
        public static OutputModel Modele(this ItemGroup u) => new OutputModel()
        {
            Id = u.Id,
            Name = u.Name
        };

        /// <summary>
        /// Builds the list eagerly; an empty collection gives an empty list, and a null one makes
        /// Select throw ArgumentNullException.
        /// </summary>
        public static ICollection<OutputModel> ToModele(this ICollection<ItemGroup> items) => items.Select(i =>
        {
            return i.Modele();
        }).ToList();
        public static Expression<Func<ItemGroup, KeyValuePair>> ModelK =>
       g => new KeyValuePair()
       {
           Key = g.Id,
           Value = g.Name
       };

        public static KeyValuePair ToModelK(this ItemGroup itemGroup) => ModelK.Compile().Invoke(itemGroup);

        public static KeyValuePair ListKeyPair(this ItemGroup model)
        => new KeyValuePair()
        {
            Key = model.Id,
            Value = model.Name
        };
        public static List<KeyValuePair> ToListKeyPair(this IEnumerable<ItemGroup> items) =>
            items.Select(i => i.ListKeyPair())
            .ToList();
    }
}
