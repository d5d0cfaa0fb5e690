/*
 * Maps shortcoming entities to an output model holding Id and Date, and to key-value pairs with Id
 * as key and Date as text as value. The expression properties serve query projection, and their To
 * methods compile and invoke them per entity; Modele and ListKeyPair build the same results
 * directly in code, and their collection forms apply them to each item.
 */
using IxdaLor.ERP.Core.Entities.Shortcomings;
using IxdaLor.ERP.Core.Models.Shortcomings;
using IxdaLor.ERP.Core.Shared;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace IxdaLor.ERP.Core.Extensions.Shortcomings
{
    public static class AsShortcoming
    {
        #region  Model
        public static Expression<Func<Shortcoming, OutputModel>> Model
        {
            get
            {
                return (g) => new OutputModel
                {
                    Date = g.Date,
                    Id = g.Id
                };
            }
        }
        /// <summary>
        /// Compiles Model on every call and runs it against the single entity.
        /// </summary>
        public static OutputModel ToModel(this Shortcoming shortcoming)
        {
            return Model.Compile().Invoke(shortcoming);
        }
        #endregion
        #region  keypair
        /// <summary>
        /// KeyValuePair here binds to the non-generic type from the Shared namespace, not the
        /// generic one in System.Collections.Generic; the property shares that type's name.
        /// </summary>
        public static Expression<Func<Shortcoming, KeyValuePair>> KeyValuePair
        {
            get
            {
                return (g) => new
                    KeyValuePair
                { Key = g.Id, Value = g.Date.ToString() };
            }
        }
        public static KeyValuePair ToKeyValuePair(this Shortcoming
        shortcoming)
        {
            // Compiles the expression on each call, so the text follows Date's own ToString.
            return KeyValuePair.Compile().Invoke(shortcoming);
        }
        #endregion
        #region modelr
        public static OutputModel Modele(this Shortcoming u)
        {
            return new OutputModel
            {
                Id = u.Id,
                Date = u.Date,
            };
        }
        public static ICollection<OutputModel> ToModele(this
        ICollection<Shortcoming> items)
        {
            // Returns a new List; an empty collection gives an empty list.
            return items.Select((i) =>
            {
                return i.Modele();

            }).ToList();
        }
        #endregion
        #region  keypairr

        /// <summary>
        /// Produces the same pair as the KeyValuePair property, Id as key and Date text as value.
        /// </summary>
        public static Expression<Func<Shortcoming, KeyValuePair>> ModelK
        {
            get
            {
                return (g) => new KeyValuePair
                { Key = g.Id, Value = g.Date.ToString() };
            }
        }
        public static KeyValuePair ToModelK(this Shortcoming shortcoming)
        {
            return ModelK.Compile().Invoke(shortcoming);
        }
        #endregion
        #region  lkp
        public static KeyValuePair ListKeyPair(this Shortcoming model)
        {
            return new KeyValuePair
            {
                Key = model.Id,
                Value = model.Date.ToString()
            };
        }
        public static List<KeyValuePair> ToListKeyPair(this
        IEnumerable<Shortcoming> items)
        {
            // Builds one pair per item through ListKeyPair and returns a new List, empty for an
            // empty sequence.
            return items.Select(i =>
            {
                return i.ListKeyPair();
            }).ToList();
        }
        #endregion
    }
}
