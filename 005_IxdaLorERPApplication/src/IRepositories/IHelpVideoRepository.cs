using IxdaLor.ERP.Core.Domains.HelpVideos;
using IxdaLor.ERP.Core.Models.Enum;
using IxdaLor.ERP.Core.Models.HelpVideos;

namespace IxdaLor.ERP.Application.IRepositories;

/// <summary>
/// Defines data-access operations for <see cref="HelpVideo"/> aggregates,
/// including screen-based lookup, grid search, and uniqueness checks on
/// the (Domain, ScreenKey, FileName) tuple.
/// </summary>
public interface IHelpVideoRepository : IRepository<HelpVideo>
{
    /// <summary>
    /// Resolves the help videos linked to a screen, optionally narrowing to a single
    /// activity domain.
    /// </summary>
    /// <param name="screenKey">The shared key that links videos to screens.</param>
    /// <param name="activityDomain">When specified, restricts results to that domain.</param>
    /// <param name="cancellationToken">Token used to cancel the operation.</param>
    /// <returns>Video rows for every matching screen.</returns>
    Task<IEnumerable<OutputModel>> GetByScreenAsync(
        string screenKey,
        ActivityDomain? activityDomain = default,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// Searches video rows by the grid's filter model (name, description, screen key).
    /// </summary>
    /// <param name="model">Filter model; null/empty filter values are ignored.</param>
    /// <param name="cancellationToken">Token used to cancel the operation.</param>
    /// <returns>Matching rows ordered by Domain then FileName.</returns>
    Task<IEnumerable<GridRow>> SearchAsync(
        FilterModel model,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// Checks whether a video already exists for the given (Domain, ScreenKey, FileName) tuple.
    /// </summary>
    /// <param name="domain">The activity domain to check.</param>
    /// <param name="screenKey">The screen key to check.</param>
    /// <param name="fileName">The file name to check.</param>
    /// <param name="cancellationToken">Token used to cancel the operation.</param>
    /// <returns><c>true</c> when a matching record exists; otherwise <c>false</c>.</returns>
    Task<bool> IsExistAsync(
        ActivityDomain domain,
        string screenKey,
        string fileName,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// Checks whether a video exists for the tuple, excluding the record with the supplied Id
    /// (used for edit-time validation).
    /// </summary>
    /// <param name="id">The record id to exclude from the check.</param>
    /// <param name="domain">The activity domain to check.</param>
    /// <param name="screenKey">The screen key to check.</param>
    /// <param name="fileName">The file name to check.</param>
    /// <param name="cancellationToken">Token used to cancel the operation.</param>
    /// <returns><c>true</c> when another record matches the tuple; otherwise <c>false</c>.</returns>
    Task<bool> IsExistAsync(
        Guid id,
        ActivityDomain domain,
        string screenKey,
        string fileName,
        CancellationToken cancellationToken = default);
}
