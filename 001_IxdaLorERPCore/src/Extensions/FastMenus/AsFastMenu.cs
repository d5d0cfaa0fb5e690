/*
 * Maps fast menu entities to output models and Id/Name key-value pairs, in two styles.
 * Expression-tree properties can be used by a query directly, with To* methods that compile them
 * on each call. Plain methods (Modele, ListKeyPair) build the same objects by direct assignment,
 * with no expression tree.
 */
using IxdaLor.ERP.Core.Entities.FastMenus;
using IxdaLor.ERP.Core.Models.FastMenus;
using IxdaLor.ERP.Core.Shared;
using System.Linq.Expressions;

namespace IxdaLor.ERP.Core.Extensions.FastMenus
{
    public static class AsFastMenu
    {
        public static Expression<Func<FastMenu, OutputModel>> Model
        {
            get
            {
                return (g => new OutputModel
                {
                    Name = g.Name,
                    Id = g.Id,
                });
            }
        }

        public static OutputModel ToModel(this FastMenu fastMenu)
            => Model.Compile()(fastMenu);

        public static Expression<Func<FastMenu, KeyValuePair>> KeyValuePair
        {
            get
            {
                return (g => new KeyValuePair
                {
                    Key = g.Id,
                    Value = g.Name
                });
            }
        }

        public static KeyValuePair ToKeyValuePair(this FastMenu fastMenu)
            => KeyValuePair.Compile()(fastMenu);



        /// <summary>
        /// Gives the same Id and Name as ToModel but builds the object directly instead of
        /// compiling Model.
        /// </summary>
        public static OutputModel Modele(this FastMenu u) 
            => new OutputModel
            {
               Id = u.Id,
               Name = u.Name
            }; 

        public static ICollection<OutputModel> ToModele(this ICollection<FastMenu> items) 
            => items.Select(i => i.Modele()).ToList();

        /// <summary>
        /// Carries the same Id-to-Key and Name-to-Value mapping as KeyValuePair; ToModelK compiles
        /// it for one object.
        /// </summary>
        public static Expression<Func<FastMenu, KeyValuePair>> ModelK
        {
            get
            {
                return (g => new KeyValuePair
                {
                    Key = g.Id,
                    Value = g.Name
                });
            }
        }


        public static KeyValuePair ToModelK(this FastMenu fastMenu)
            => ModelK.Compile()(fastMenu);


        public static KeyValuePair ListKeyPair(this FastMenu model) 
            => new KeyValuePair
                {
                    Key = model.Id,
                    Value = model.Name,
                };

        /// <summary>
        /// Returns a concrete List, and an empty input yields an empty list.
        /// </summary>
        public static List<KeyValuePair> ToListKeyPair(this IEnumerable<FastMenu> items) 
            => items.Select(i => i.ListKeyPair()).ToList();
    }
}
