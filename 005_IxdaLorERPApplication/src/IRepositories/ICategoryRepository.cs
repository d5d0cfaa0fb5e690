using IxdaLor.ERP.Core.Entities.ItemComponent;
using IxdaLor.ERP.Core.Models.Enum;
using IxdaLor.ERP.Core.Models.ItemComponent.Categories;
using System.Linq.Expressions;

namespace IxdaLor.ERP.Application.IRepositories;

/// <summary>
/// Represents a repository for managing category entities in an item component system.
/// </summary>
/// <remarks>The <see cref="ICategoryRepository"/> interface extends the base repository functionality to provide
/// additional operations specific to the management of category entities. This includes methods for querying category
/// hierarchies, checking for the existence of categories by name or ID, and retrieving specific categories or
/// collections of categories based on various criteria.</remarks>
public interface ICategoryRepository : IRepository<Category>
{
    /// <summary>
    /// Asynchronously retrieves a list of child categories for the specified parent category ID.
    /// </summary>
    /// <param name="id">The unique identifier of the parent category. If <see langword="null"/>, retrieves child categories for the
    /// top-level categories.</param>
    /// <returns>A list of <see cref="Category"/> objects representing the child categories. Returns an empty list if no child
    /// categories are found.</returns>
    Task<List<Category>> GetChildCategoryAsync(Guid? id = null);

    /// <summary>
    /// Determines whether a category with the specified name exists.
    /// </summary>
    /// <param name="name">The name of the category to check for existence. This parameter cannot be <see langword="null"/> or empty.</param>
    /// <returns><see langword="true"/> if a category with the specified name exists; otherwise, <see langword="false"/>.</returns>
    Task<bool> IsExistAsync(string name);

    /// <summary>
    /// Determines whether a category with the specified ID and name exists.
    /// </summary>
    /// <param name="id">The unique identifier of the category to check for existence.</param>
    /// <param name="name">The name of the category to check for existence.</param>
    /// <returns><see langword="true"/> if a category with the specified ID and name exists; otherwise, <see langword="false"/>.</returns>
    Task<bool> IsExistAsync(Guid id, string name);

    /// <summary>
    /// Retrieves the parent category associated with the specified category name.
    /// </summary>
    /// <param name="name">The name of the category for which to retrieve the parent category. Cannot be <see langword="null"/> or empty.</param>
    /// <returns>A <see cref="CategoryInItemPurchaseListModle"/> object representing the parent category.  Returns <see
    /// langword="null"/> if the specified category has no parent category.</returns>
    Task<CategoryInItemPurchaseListModle> GetParntCategoryAsync(string name);

    /// <summary>
    /// Asynchronously retrieves a list of <see cref="Category"/> entities based on the specified
    /// category level and a target selector.
    /// </summary>
    /// <typeparam name="TResult">The type produced by the target selector.</typeparam>
    /// <param name="categoryLevel">An enumeration value of type <see cref="CategoryLevel"/> that specifies the category level to filter the
    /// entities.</param>
    /// <param name="target">An expression that defines how to transform or select a target from a <see cref="Category"/> to produce a result
    /// of type <typeparamref name="TResult"/>.</param>
    /// <returns>A task that represents the asynchronous operation. The task result contains a list of <see cref="Category"/>
    /// objects that match the specified criteria.</returns>
    Task<List<Category>> GetAllAsync<TResult>(CategoryLevel categoryLevel, Expression<Func<Category, TResult>> target);

    /// <summary>
    /// Retrieves the parent category by its name asynchronously.
    /// </summary>
    /// <remarks>This method performs an asynchronous
    /// lookup and is suitable for use in scenarios requiring non-blocking operations.</remarks>
    /// <param name="categoryName">The name of the category for which the parent category is to be retrieved. Cannot be <see langword="null"/> or empty.</param>
    /// <returns>A task that represents the asynchronous operation. The task result contains the parent category model if found;
    /// otherwise, <see langword="null"/>.</returns>
    Task<CategoryInItemPurchaseListModle> GetParntCategoryByNameAsync(string categoryName);
}
