using IxdaLor.ERP.Application.Handlers.Bank.Queries.Filter;
using IxdaLor.ERP.Application.Handlers.Bank.Queries.GetBanks;
using IxdaLor.ERP.Core.Entities;
using IxdaLor.ERP.Core.Models.Bank;
using IxdaLor.ERP.Core.Models.Banks;
using IxdaLor.ERP.Core.Models.Pagination;
using IxdaLor.ERP.Core.Shared;
using System.Linq.Expressions;

namespace IxdaLor.ERP.Application.IRepositories;

/// <summary>
/// Represents a repository for managing bank entities in the application.
/// </summary>
/// <remarks>The <c>IBankRepository</c> interface provides methods for querying and managing bank data, including
/// filtering, retrieving, and checking existence of banks. It extends the base <see cref="IRepository{T}"/> interface,
/// which provides additional functionality for data persistence and transactions.</remarks>
public interface IBankRepository : IRepository<Bank>
{
    /// <summary>
    /// Asynchronously retrieves a bank entity by its unique identifier.
    /// </summary>
    /// <param name="id">The unique identifier of the bank to retrieve.</param>
    /// <param name="cancellationToken">A <see cref="CancellationToken"/> to observe while waiting for the task to complete.</param>
    /// <returns>The <see cref="Bank"/> entity corresponding to the specified identifier, or <see langword="null"/> if no bank is
    /// found.</returns>
    Task<Bank> GetByIdAsync(Guid id, CancellationToken cancellationToken = default);

    /// <summary>
    /// Retrieves a paginated list of bank details that match the specified filter criteria.
    /// </summary>
    /// <param name="request">The query containing filter criteria and pagination details.</param>
    /// <param name="cancellationToken">A token to monitor for cancellation requests during the asynchronous operation.</param>
    /// <returns>A <see cref="PagedList{T}"/> containing the filtered bank details, along with pagination metadata.</returns>
    Task<PagedList<BankDto>> GetByFilterAsync(FilterBankQuery request, CancellationToken cancellationToken = default);

    /// <summary>
    /// Retrieves a collection of banks based on the specified query parameters.
    /// </summary>
    /// <remarks>The returned collection includes bank information in the form of key-value pairs. The
    /// operation is asynchronous and may be canceled using the provided <paramref name="cancellationToken"/>.</remarks>
    /// <param name="request">The query parameters used to filter the banks. Cannot be <see langword="null"/>.</param>
    /// <param name="cancellationToken">A token to monitor for cancellation requests. Defaults to <see cref="CancellationToken.None"/>.</param>
    /// <returns>An <see cref="IEnumerable{T}"/> containing <see cref="KeyValuePair"/> objects representing the banks.  If no
    /// banks match the query, the collection will be empty.</returns>
    Task<IEnumerable<KeyValuePair>> GetBanksAsync(GetBanksQuery request, CancellationToken cancellationToken = default);

    /// <summary>
    /// Retrieves a collection of banks with their associated preload information.
    /// </summary>
    /// <param name="cancellationToken">A token to monitor for cancellation requests during the asynchronous operation.</param>
    /// <returns>An <see cref="IEnumerable{T}"/> containing <see cref="OutputModel"/> objects representing preload information for
    /// banks. Returns an empty collection if no banks are found.</returns>
    Task<IEnumerable<OutputModel>> GetPreloadAsync(CancellationToken cancellationToken = default);

    /// <summary>
    /// Determines whether a bank with the specified name exists.
    /// </summary>
    /// <param name="name">The name of the bank to check for existence.</param>
    /// <param name="cancellationToken">A token to monitor for cancellation requests during the asynchronous operation.</param>
    /// <returns><see langword="true"/> if a bank with the specified name exists; otherwise, <see langword="false"/>.</returns>
    Task<bool> IsExistAsync(string name, CancellationToken cancellationToken = default);

    /// <summary>
    /// Determines whether a bank with the specified ID and name exists.
    /// </summary>
    /// <param name="id">The unique identifier of the bank to check for existence.</param>
    /// <param name="name">The name of the bank to check for existence.</param>
    /// <param name="cancellationToken">A token to monitor for cancellation requests during the asynchronous operation.</param>
    /// <returns><see langword="true"/> if a bank with the specified ID and name exists; otherwise, <see langword="false"/>.</returns>
    Task<bool> IsExistAsync(Guid id, string name, CancellationToken cancellationToken = default);

    /// <summary>
    /// Determines whether the specified entity has associated payment methods.
    /// </summary>
    /// <param name="id">The unique identifier of the entity to check for payment methods.</param>
    /// <returns><see langword="true"/> if the entity has one or more associated payment methods; otherwise, <see
    /// langword="false"/>.</returns>
    Task<bool> HasPaymentMethodsAsync(Guid id);

    /// <summary>
    /// Asynchronously searches for a collection of <see cref="Bank"/> entries based on the specified filter criteria.
    /// </summary>
    /// <param name="model">The filter criteria used to narrow down the search results. Cannot be <see langword="null"/>.</param>
    /// <param name="predicate">An optional expression used to further refine the search results.  If provided, only entries that satisfy the
    /// condition will be included in the results. Can be <see langword="null"/>.</param>
    /// <returns>A collection of <see cref="Bank"/> entries that match the specified search criteria.  Returns an empty collection
    /// if no entries match the criteria.</returns>
    Task<IEnumerable<Bank>> SearchAsync(FilterModel model, Expression<Func<Bank, bool>> predicate = null);

    /// <summary>
    /// Asynchronously searches for <see cref="Bank"/> entries and projects each match into the requested result type.
    /// </summary>
    /// <typeparam name="TResult">The type of the projected results.</typeparam>
    /// <param name="target">An expression that projects each <see cref="Bank"/> into <typeparamref name="TResult"/>.</param>
    /// <param name="predicate">An optional expression used to filter the entries. Can be <see langword="null"/>.</param>
    /// <returns>A collection of projected results for the matching entries.</returns>
    Task<IEnumerable<TResult>> SearchAsync<TResult>(Expression<Func<Bank, TResult>> target, Expression<Func<Bank, bool>> predicate = null);
}
