/*
 * Maps Category entities to output models and key/value pairs. The output mapping walks the tree
 * downward. ToOutputModel maps each child through OutputModel, which calls ToOutputModel again on
 * that child's own categories. This copies the whole subtree below a category and stops at
 * categories whose children collection is empty. Parent is copied as is, not mapped, so the
 * mapping never climbs upward. The key/value mapping exists both as an expression that
 * ToKeyValuePair compiles per call and as the hand-written ListKeyPair, with ToListKeyPair as its
 * list form.
 */
using IxdaLor.ERP.Core.Entities.ItemComponent;
using IxdaLor.ERP.Core.Models.ItemComponent.Categories;
using System.Linq.Expressions;

namespace IxdaLor.ERP.Core.Extensions
{
    public static class AsCategory
    {
        public static Expression<Func<Category, OutputModel>> Model
        {
            get
            {
                return (u) => new OutputModel
                {
                    Id = u.Id,
                    Name = u.Name,
                    ParentId = u.ParentId,
                    Categories = ToOutputModel(u.categories),
                    Parent = u.Parent
                };
            }
        }

        public static OutputModel ToModel(this Category category)
        {
            return Model.Compile()(category);
        }

        public static OutputModel OutputModel(this Category u)
        {
            return new OutputModel
            {
                ParentId = u.ParentId,
                Categories = ToOutputModel(u.categories),
                Id = u.Id,
                Parent = u.Parent,
                Name = u.Name
            };
        }

        /// <summary>
        /// A null children collection anywhere in the subtree throws here, because Select rejects a
        /// null source.
        /// </summary>
        public static List<OutputModel> ToOutputModel(this ICollection<Category> categories)
        {
            return categories.Select(i => OutputModel(i)).ToList();
        }

        public static Expression<Func<Category, KeyValuePair>> KeyValuePair
        {
            get
            {
                return (g) => new KeyValuePair
                {
                    Key = g.Id,
                    Value = g.Name
                };
            }
        }

        public static KeyValuePair ToKeyValuePair(this Category Category)
        {
            return KeyValuePair.Compile()(Category);
        }

        public static KeyValuePair ListKeyPair(this Category model)
        {
            return new KeyValuePair
            {
                Key = model.Id,
                Value = model.Name,
            };
        }

        public static List<KeyValuePair> ToListKeyPair(this ICollection<Category> items)
        {
            return items.Select(i => ListKeyPair(i)).ToList();
        }
    }
}
