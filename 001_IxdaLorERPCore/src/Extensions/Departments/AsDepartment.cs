/*
 * Converts departments (aliased D) into OutputModel and KeyValuePair forms, both as expression
 * trees for query projection and as direct methods for objects in memory. The expression-based
 * helpers compile their tree on each call. Modele and ListKeyPair copy the fields by hand and give
 * the same result without that step.
 */
using IxdaLor.ERP.Core.Shared;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using IxdaLor.ERP.Core.Models.Departments;
using D = IxdaLor.ERP.Core.Domains.Departments.Department;

namespace IxdaLor.ERP.Core.Extensions.Departments
{
    public static class AsDepartment
    {
        public static Expression<Func<D, KeyValuePair>>
        KeyValuePair
        {
            get
            {
                return d => new KeyValuePair
                {
                    Key = d.Id,
                    Value = d.Name
                };
            }
        }

        public static Expression<Func<D, KeyValuePair>>
        NumberedKeyValuePair
        {
            get
            {
                // The label joins number and name with " - ", so number 12 and name "Sales" give
                // "12 - Sales".
                return d => new KeyValuePair
                {
                    Key = d.Id,
                    Value = d.Number + " - " +
                    d.Name
                };
            }
        }

        public static KeyValuePair ToKeyValuePair(this D department)
        {
            return KeyValuePair.Compile().Invoke(department);
        }

        public static Expression<Func<D, OutputModel>>
        Model
        {
            get
            {
                // ParentNumber comes from calling GetParentNumber on the department, so whatever
                // runs this expression must be able to evaluate that method.
                return g => new OutputModel()
                {
                    Id = g.Id,
                    Name = g.Name,
                    Number = g.Number,
                    Level=g.Level,
                    IsMain=g.IsMain,
                    ParentNumber=g.GetParentNumber()
                };
            }
        }

        public static OutputModel ToModel(this D department)
        {
            return Model.Compile().Invoke(department);

        }

        /// <summary>
        /// Matches Model field for field, including the GetParentNumber call, without compiling an
        /// expression.
        /// </summary>
        public static OutputModel
        Modele(this D u)
        {
            return new OutputModel
            {
                Id = u.Id,
                Name = u.Name,
                Number = u.Number,
                Level = u.Level,
                IsMain = u.IsMain,
                ParentNumber=u.GetParentNumber()
            };
        }

        public static ICollection<OutputModel>
        ToModele(this ICollection<D> items)
        {
            return items.Select(i => Modele(i)).ToList();
        }


        /// <summary>
        /// Yields the same Id and Name pair as KeyValuePair, so ToModelK and ToKeyValuePair give
        /// equal results.
        /// </summary>
        public static Expression<Func<D, KeyValuePair>>
        ModelK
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

        public static KeyValuePair ToModelK(this D department)
        {
            return ModelK.Compile().Invoke(department);
        }

        public static KeyValuePair
        ListKeyPair(this D model)
        {
            return new KeyValuePair
            {
                Key = model.Id,
                Value = model.Name
            };
        }

        /// <summary>
        /// Enumerates the sequence once through ListKeyPair, and an empty input returns an empty
        /// list.
        /// </summary>
        public static List<KeyValuePair>
        ToListKeyPair(this IEnumerable<D> items)
        {
            return items.Select(i => ListKeyPair(i)).ToList();
        }
    }
}
