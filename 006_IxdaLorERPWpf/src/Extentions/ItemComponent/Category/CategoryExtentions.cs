/*
 * Builds category grid rows and key/value pairs from category output models and category entities.
 * Three row shapes follow the category hierarchy: top-level rows carry id and name, second-level
 * rows add the parent's id and name, and third-level rows also add the grandparent's. Parent
 * values come through the entity pair conversion further down. Every collection method is a
 * deferred LINQ projection.
 */
using IxdaLor.ERP.Core.Entities.ItemComponent;
using IxdaLor.ERP.Core.Extensions;
using IxdaLor.ERP.Core.Models.ItemComponent.Categories;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Wpf.ViewModel.ItemComponent.Category;

namespace IxdaLor.ERP.Wpf.Extentions.ItemComponent.Category
{
    public static class CategoryExtentions
    {

        #region get list of categories
        public static CategoryGridRow GridRow(this OutputModel model)
                      => new CategoryGridRow
                      {
                          CategorId = model.Id,
                          Name = model.Name
                      };

        public static IEnumerable<CategoryGridRow> ToGridRow(
                    this IEnumerable<OutputModel> items)
            => items.Select(i => i.GridRow());
        #endregion

        #region get list of child by their parent

        /// <summary>
        /// Requires model.Parent to be set, because KeyValuePair reads its Id and Name, so a null
        /// parent throws. The pair is built twice, once for each field.
        /// </summary>
        public static CategoryGridRow GridSecondCategoryRow(this OutputModel model)
                      => new CategoryGridRow
                      {
                          CategorId = model.Id,
                          Name = model.Name,
                          ParntName = model.Parent.KeyValuePair().Value,
                          ParntId = model.Parent.KeyValuePair().Key
                      };

        public static IEnumerable<CategoryGridRow> ToGridSecondCategoryRow(
                    this IEnumerable<OutputModel> items)
            => items.Select(i => i.GridSecondCategoryRow());
        // third
        public static CategoryGridRow GridThirdCategoryRow(this OutputModel model)
                     => new CategoryGridRow
                     {
                         CategorId = model.Id,
                         Name = model.Name,
                         ParntName = model.Parent.ToKeyValuePair().Value,
                         ParntId = model.Parent.KeyValuePair().Key,


                         GrindParntName = model.Parent.Parent.Name,
                         GrindParntId = model.Parent.Parent.Id

                     };

        /// <summary>
        /// Projects each model through GridThirdCategoryRow, which needs both Parent and
        /// Parent.Parent set because it reads the grandparent's Name and Id directly.
        /// </summary>
        public static IEnumerable<CategoryGridRow> ToGridThirdCategoryRow(
                    this IEnumerable<OutputModel> items)
            => items.Select(i => i.GridThirdCategoryRow());
        #endregion


        #region get united Key Value Pair 1
        /// <summary>
        /// Pairs a category entity's Id as Key and Name as Value; the second- and third-level rows
        /// use it for their parent fields.
        /// </summary>
        public static KeyValuePair KeyValuePair(this Core.Entities.ItemComponent.Category model)
                      => new()
                      {
                          Key = model.Id,
                          Value = model.Name
                      };
        public static IEnumerable<KeyValuePair> ToKeyValuePair(
            this IEnumerable<Core.Entities.ItemComponent.Category> items)
                      => items.Select(i => i.KeyValuePair());


        #endregion


        #region get united Key Value Pair 2
        /// <summary>
        /// Gives the same pair shape as the entity version, but built from the output model.
        /// </summary>
        public static KeyValuePair KeyValuePaire(this OutputModel model)
                      => new()
                      {
                          Key = model.Id,
                          Value = model.Name
                      };
        public static IEnumerable<KeyValuePair> ToKeyValuePaire(
            this IEnumerable<OutputModel> items)
                      => items.Select(i => i.KeyValuePaire());






        #endregion
    }
}
