using IxdaLor.ERP.Core.Entities;
using IxdaLor.ERP.Core.Models.Currencies;
using System.Linq.Expressions;

namespace IxdaLor.ERP.Application.IRepositories;

/// <summary>
/// Represents a repository for managing <see cref="Currency"/> entities.
/// </summary>
/// <remarks>
/// The <see cref="ICurrenciesRepository"/> interface provides methods for querying, retrieving,
/// and validating currency data. It extends the base <see cref="IRepository{T}"/> interface,
/// which provides generic repository functionality.
/// </remarks>
public interface ICurrenciesRepository : IRepository<Currency>
{
    /// <summary>
    /// Searches for currencies based on the specified filter model and target expression.
    /// </summary>
    /// <typeparam name="TResult">The type of the result.</typeparam>
    /// <param name="model">The filter model containing search criteria.</param>
    /// <param name="target">The target expression defining the result projection.</param>
    /// <returns>A task that represents the asynchronous operation. The task result contains the filtered currencies.</returns>
    Task<IEnumerable<TResult>> SearchAsync<TResult>(FilterModel model, Expression<Func<Currency, TResult>> target);

    /// <summary>
    /// Retrieves a currency by its name.
    /// </summary>
    /// <param name="name">The name of the currency.</param>
    /// <returns>A task that represents the asynchronous operation. The task result contains the currency if found; otherwise, null.</returns>
    Task<Currency> GetByNameAsync(string name);

    /// <summary>
    /// Retrieves the base currency.
    /// </summary>
    /// <returns>A task that represents the asynchronous operation. The task result contains the base currency.</returns>
    Task<Currency> GetBaseCurrencyAsync();

    /// <summary>
    /// Checks if a currency with the specified name exists.
    /// </summary>
    /// <param name="name">The name of the currency to check.</param>
    /// <returns>A task that represents the asynchronous operation. The task result contains true if the currency exists; otherwise, false.</returns>
    Task<bool> IsExistAsync(string name);

    /// <summary>
    /// Checks if a currency with the specified name exists, excluding the specified ID.
    /// </summary>
    /// <param name="id">The ID to exclude from the check.</param>
    /// <param name="name">The name of the currency to check.</param>
    /// <returns>A task that represents the asynchronous operation. The task result contains true if the currency exists; otherwise, false.</returns>
    Task<bool> IsExistAsync(Guid id, string name);

    /// <summary>
    /// Checks if a currency has any associated items (suppliers).
    /// </summary>
    /// <param name="id">The ID of the currency to check.</param>
    /// <returns>A task that represents the asynchronous operation. The task result contains true if the currency has items; otherwise, false.</returns>
    Task<bool> HasItemAsync(Guid id);
}
