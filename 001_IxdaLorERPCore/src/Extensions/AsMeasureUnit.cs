/*
 * Turns MeasureUnit entities into an output model with Id and Name, or into a KeyValuePair with Id
 * as key and Name as value. Several members produce identical results. The expression properties
 * suit query providers and are compiled on each call of their To methods, while Modele and
 * ListKeyPair build objects directly without compiling.
 */
using IxdaLor.ERP.Core.Entities.ItemComponent;
using IxdaLor.ERP.Core.Models.ItemComponent.MeasureUnit;
using IxdaLor.ERP.Core.Shared;
using System.Linq.Expressions;


namespace IxdaLor.ERP.Core.Extensions
{
    public static class AsMeasureUnit
    {

        #region metod one

        public static System.Linq.Expressions.Expression<Func<MeasureUnit, OutputModel>> Model =>
           g => new OutputModel
           {
               Id = g.Id,
               Name = g.Name

           };
        public static OutputModel ToModel(
            this MeasureUnit measureUn)
        {
            // Compilation happens on every call; Modele returns the same result without it.
            return Model.Compile().Invoke(measureUn);
        }


        public static System.Linq.Expressions.Expression<Func<MeasureUnit, KeyValuePair>> KeyValuePair =>
          g => new KeyValuePair
          {
              Key = g.Id,
              Value = g.Name

          };
        public static KeyValuePair ToKeyValuePair(
            this MeasureUnit measurUnit)
        {
            // Compiles on every call; ListKeyPair builds the same pair directly.
            return KeyValuePair.Compile().Invoke(measurUnit);
        }

        #endregion
        #region metod two

        public static OutputModel Modele(this MeasureUnit u)
        {
            return new OutputModel
            {
                Id = u.Id,
                Name = u.Name,
            };
        }

        public static ICollection<OutputModel> ToModele(this ICollection<MeasureUnit> items)
        {
            return items.Select(i => i.Modele()).ToList();
        }
        #endregion
        #region metod three
        /// <summary>
        /// Produces the same pair as KeyValuePair, Id as key and Name as value.
        /// </summary>
        public static System.Linq.Expressions.Expression<Func<MeasureUnit, KeyValuePair>> ModelK =>

           g => new KeyValuePair
           {
               Key = g.Id,
               Value = g.Name

           };

        public static KeyValuePair ToModelK(this MeasureUnit measureUn)
        {
            return ModelK.Compile().Invoke(measureUn);
        }
        #endregion
        #region metod four
        public static KeyValuePair ListKeyPair(this MeasureUnit model)
        {
            return new KeyValuePair
            {
                Key = model.Id,
                Value = model.Name
            };
        }
        /// <summary>
        /// Keeps the input's enumeration order and yields an empty list for empty input.
        /// </summary>
        public static List<KeyValuePair> ToListKeyPair(
          this IEnumerable<MeasureUnit> items)
        {
            return items.Select(i => i.ListKeyPair()).ToList();
        }
        #endregion
    }
}
