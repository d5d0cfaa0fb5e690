using IxdaLor.ERP.Core.Domains.CompanyProfiles;
using IxdaLor.ERP.Core.Models.CompanyProfiles;

namespace IxdaLor.ERP.Application.IRepositories;

/// <summary>
/// Represents a repository for managing company profile data, including searching, and checking existence.
/// </summary>
public interface ICompanyProfileRepository : IRepository<CompanyProfile>
{
    /// <summary>
    /// Searches for company profiles that match the specified search term asynchronously.
    /// </summary>
    /// <param name="searchTerm">The term used to filter company profiles. If null or empty, returns an empty result set.</param>
    /// <param name="cancellationToken">A cancellation token to observe while waiting for the asynchronous operation to complete.</param>
    /// <returns>A collection of output models representing the matched company profiles.</returns>
    Task<IEnumerable<OutputModel>> SearchAsync(string searchTerm = null, CancellationToken cancellationToken = default);

    /// <summary>
    /// Checks asynchronously whether a company profile with the specified name exists.
    /// </summary>
    /// <param name="name">The name of the company profile to check.</param>
    /// <param name="cancellationToken">A cancellation token to observe while waiting for the asynchronous operation to complete.</param>
    /// <returns><c>true</c> if a company profile with the specified name exists; otherwise, <c>false</c>.</returns>
    Task<bool> IsExistAsync(string name, CancellationToken cancellationToken = default);

    /// <summary>
    /// Checks asynchronously whether a company profile with the specified name exists, excluding the one with the given identifier.
    /// </summary>
    /// <param name="id">The unique identifier of the company profile to exclude from the check.</param>
    /// <param name="name">The name of the company profile to check.</param>
    /// <param name="cancellationToken">A cancellation token to observe while waiting for the asynchronous operation to complete.</param>
    /// <returns><c>true</c> if another company profile with the specified name exists; otherwise, <c>false</c>.</returns>
    Task<bool> IsExistAsync(Guid id, string name, CancellationToken cancellationToken = default);
}
