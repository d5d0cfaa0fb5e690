/*
 * Converts ClaimsMenu entities, and details through their parent menu, into OutputModel and
 * KeyValuePair shapes. Each mapping exists as an expression tree for query Select calls, along
 * with To... helpers that compile it and run it on one object. Modele and ListKeyPair build the
 * same results in plain code for lists already in memory.
 */
using IxdaLor.ERP.Core.Entities.ClaimsMenus;
using IxdaLor.ERP.Core.Shared;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using IxdaLor.ERP.Core.Models.ClaimsMenus;
using ClaimsMenu = IxdaLor.ERP.Core.Entities.ClaimsMenus.ClaimsMenu;
using IxdaLor.ERP.Core.Entities.ClaimsMenuDetails;

namespace IxdaLor.ERP.Core.Extensions.ClaimsMenus
{
    public static class AsClaimsMenu
    {
        public static Expression<Func<ClaimsMenu, OutputModel>>
        Model
        {
            get
            {
                return g => new OutputModel()
                {
                    Id = g.Id,
                    Date = g.Date,
                    Number = g.Number,
                    FromHour= g.FromHour,
                    ToHour=g.ToHour,
                    Value=g.Value
                };
            }
        }

        /// <summary>
        /// Compile runs on every call, so each conversion builds a new delegate from the tree
        /// before invoking it.
        /// </summary>
        public static OutputModel ToModel(this ClaimsMenu claimsMenu)
        {
            return Model.Compile().Invoke(claimsMenu);
        }

        public static Expression<Func<ClaimsMenuDetail, OutputModel>>
        ModelClaimsMenuDetail
        {
            get
            {
                // Every field comes from the detail's parent ClaimsMenu, so two details of one
                // menu give equal models, and Id is the menu's, not the detail's.
                return g => new OutputModel()
                {
                    Id = g.ClaimsMenu.Id,
                    Date = g.ClaimsMenu.Date,
                    Number = g.ClaimsMenu.Number,
                    FromHour = g.ClaimsMenu.FromHour,
                    ToHour = g.ClaimsMenu.ToHour,
                    Value = g.ClaimsMenu.Value
                };
            }
        }

        public static OutputModel ToModelClaimsMenuDetail(this ClaimsMenuDetail claimsMenuDetail)
        {
            return ModelClaimsMenuDetail.Compile().Invoke(claimsMenuDetail);
        }

        public static Expression<Func<ClaimsMenu, KeyValuePair>>
        KeyValuePair
        {
            get
            {
                // Value holds the menu number as text, so number 42 gives "42".
                return g => new KeyValuePair
                {
                    Key = g.Id,
                    Value = g.Number.ToString()
                };
            }
        }

     
        public static KeyValuePair ToKeyValuePair(this ClaimsMenu claimsMenu)
        {
            return KeyValuePair.Compile().Invoke(claimsMenu);
        }

        /// <summary>
        /// Copies the same fields as Model, written out directly, so no expression is compiled.
        /// </summary>
        public static OutputModel
        Modele(this ClaimsMenu g)
        {
            return new OutputModel
            {
                Id = g.Id,
                Date= g.Date,
                Number=g.Number,
                FromHour=g.FromHour,
                ToHour=g.ToHour,
                Value=g.Value
            };
        }
        public static ICollection<OutputModel>
        ToModele(this ICollection<ClaimsMenu> items)
        {
            // Returns a new List, so an empty input gives an empty list and a null element throws
            // inside Modele.
            return items.Select(i => Modele(i)).ToList();
        }

        /// <summary>
        /// Builds the same Id and number-text pair as KeyValuePair.
        /// </summary>
        public static Expression<Func<ClaimsMenu, KeyValuePair>>
        ModelK
        {
            get
            {
                return g => new KeyValuePair
                {
                    Key = g.Id,
                    Value = g.Number.ToString()
                };
            }
        }

        public static KeyValuePair ToModelK(this ClaimsMenu claimsMenu)
        {
            return ModelK.Compile().Invoke(claimsMenu);
        }

        public static KeyValuePair
        ListKeyPair(this ClaimsMenu g)
        {
            return new KeyValuePair
            {
                Key = g.Id,
                Value = g.Number.ToString()
            };
        }
        /// <summary>
        /// Accepts any IEnumerable, enumerates it once and copies each menu through ListKeyPair.
        /// </summary>
        public static List<KeyValuePair>
        ToListKeyPair(this IEnumerable<ClaimsMenu> items)
        {
            return items.Select(i => ListKeyPair(i)).ToList();
        }
    }
}
