/*
 * Maps Currency entities to an output model and to id-name pairs for selection lists. The
 * single-object helpers compile the stored expression on each call, and ToKeyValuePairs applies
 * that to every element.
 */
using IxdaLor.ERP.Core.Entities;
using IxdaLor.ERP.Core.Models.Currencies;
using IxdaLor.ERP.Core.Shared;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace IxdaLor.ERP.Core.Extensions.GeneralExtentions
{
    public  static class AsCurrencies
    {

        public static Expression<Func<Currency, OutputModel>>
          Model
        {
            get
            {
                // Copies ExchangeRate and IsEditable exactly as stored; no rate conversion happens
                // here.
                return C => new OutputModel()
                {
                    Id = C.Id,
                    Name = C.Name,
                    Code = C.Code,
                    ExchangeRate = C.ExchangeRate,
                    IsEditable = C.IsEditable
                };
            }

        }

        public static OutputModel ToModel(this Currency currencies)
        {
            return Model.Compile().Invoke(currencies);
        }

        public static Expression<Func<Currency, KeyValuePair>>
        KeyValuePair
        {
            get
            {
                return g => new KeyValuePair
                {
                    Key = g.Id,
                    Value = g.Name
                };
            }
        }
        public static KeyValuePair ToKeyValuePair(this Currency currency)
        {
            return KeyValuePair.Compile().Invoke(currency);
        }
        /// <summary>
        /// Each element recompiles the KeyValuePair expression, and an empty sequence yields an
        /// empty list.
        /// </summary>
        public static ICollection<KeyValuePair> ToKeyValuePairs(this IEnumerable<Currency> currency)
        {
            return currency.Select(b => b.ToKeyValuePair()).ToList();
        }
    }
}
