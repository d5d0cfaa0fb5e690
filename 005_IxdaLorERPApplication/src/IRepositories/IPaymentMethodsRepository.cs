using IxdaLor.ERP.Core.Entities;
using IxdaLor.ERP.Core.Models.PaymentMethods;
using System.Linq.Expressions;

namespace IxdaLor.ERP.Application.IRepositories;

/// <summary>
/// Represents a repository for managing payment methods in the system.
/// </summary>
public interface IPaymentMethodsRepository : IRepository<PaymentMethod>
{
    /// <summary>
    /// Asynchronously searches for payment methods that match the specified criteria.
    /// </summary>
    /// <remarks>This method performs an asynchronous operation and may take some time to complete depending on the number of payment methods in the collection. Ensure that
    /// the provided model contains valid search criteria to retrieve relevant results.</remarks>
    /// <param name="model">The filter criteria used to search for payment methods. Must not be null.</param>
    /// <param name="predicate">An optional expression to filter the results. If null, all payment methods that match the model criteria are
    /// returned.</param>
    /// <returns>A task that represents the asynchronous operation. The result contains a collection of payment methods that match
    /// the specified criteria.</returns>
    Task<ICollection<PaymentMethod>> SearchAsync(FilterModel model, Expression<Func<PaymentMethod, bool>> predicate = null);

    /// <summary>
    /// Checks whether a payment method with the specified name exists.
    /// </summary>
    /// <param name="name">The name of the payment method to check.</param>
    /// <returns>True if the payment method exists; otherwise, false.</returns>
    Task<bool> IsExistAsync(string name);

    /// <summary>
    /// Checks whether a payment method with the specified name exists, excluding a specific ID.
    /// </summary>
    /// <param name="id">The ID of the payment method to exclude from the check.</param>
    /// <param name="name">The name of the payment method to check.</param>
    /// <returns>True if the payment method exists with another ID; otherwise, false.</returns>
    Task<bool> IsExistAsync(Guid id, string name);

    /// <summary>
    /// Checks whether any payment method has the specified bank account number.
    /// </summary>
    /// <param name="bankAccountNumber">The bank account number to check.</param>
    /// <returns>True if the bank account number exists; otherwise, false.</returns>
    Task<bool> IsNumberExist(string bankAccountNumber);

    /// <summary>
    /// Checks whether another payment method has the specified bank account number.
    /// </summary>
    /// <param name="id">The ID of the payment method to exclude from the check.</param>
    /// <param name="bankAccountNumber">The bank account number to check.</param>
    /// <returns>True if the bank account number exists with another ID; otherwise, false.</returns>
    Task<bool> IsNumberExist(Guid id, string bankAccountNumber);
}
