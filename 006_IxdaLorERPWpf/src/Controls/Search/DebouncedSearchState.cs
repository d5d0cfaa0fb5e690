using System;
using System.Threading;
using System.Threading.Tasks;

namespace IxdaLor.ERP.Wpf.Controls.Search;

/// <summary>
/// Debounced + cancellable + latest-wins search state, reusable for bespoke search UIs.
/// Only the latest request applies; everything older is superseded and ignored.
/// </summary>
public sealed class DebouncedSearchState
{
    public const int DefaultDelayMs = 300;

    private readonly Func<Task> _searchAsync;
    private readonly int _delayMs;
    private CancellationTokenSource _debounce;
    private int _version;

    public DebouncedSearchState(Func<Task> searchAsync, int delayMs = DefaultDelayMs)
    {
        _searchAsync = searchAsync ?? throw new ArgumentNullException(nameof(searchAsync));
        _delayMs = delayMs;
    }

    /// <summary>
    /// Debounce: cancel prior pending work, wait out the delay, then run the search.
    /// </summary>
    public void Schedule()
    {
        CancelPending();

        var debounce = _debounce = new CancellationTokenSource();
        // This runs fire-and-forget, so exceptions from the search are not observed by the caller
        // of Schedule.
        _ = ScheduleCoreAsync(debounce);
    }

    private async Task ScheduleCoreAsync(CancellationTokenSource debounce)
    {
        try
        {
            // Resumes on the calling context, so the check and the search run on the UI thread as
            // BeginRequest assumes.
            await Task.Delay(_delayMs, debounce.Token).ConfigureAwait(true);
        }
        catch (OperationCanceledException)
        {
            return;
        }

        // A newer Schedule, RunNowAsync or Invalidate has replaced or cleared the source. This
        // also catches a delay that finished just before cancellation.
        if (!ReferenceEquals(debounce, _debounce))
            return;

        await _searchAsync();
    }

    /// <summary>Run a search immediately, bypassing the debounce.</summary>
    public Task RunNowAsync()
    {
        CancelPending();
        // Mints no version. Stale results are filtered only through BeginRequest and IsCurrent.
        return _searchAsync();
    }

    /// <summary>
    /// Invalidate pending and in-flight results — a newer version is minted, so callers
    /// holding an old token see <see cref="IsCurrent"/> false and discard.
    /// </summary>
    public void Invalidate()
    {
        CancelPending();
        _version++;
    }

    /// <summary>
    /// Stamp a request from the single-threaded UI context (no Interlocked needed); only
    /// the most recent request may apply its results.
    /// </summary>
    public int BeginRequest()
    {
        CancelPending();
        return ++_version;
    }

    private void CancelPending()
    {
        var pending = _debounce;
        _debounce = null;
        if (pending is null)
            return;

        pending.Cancel();
        pending.Dispose();
    }

    /// <summary>
    /// Apply check for a previously issued query: <see cref="Invalidate"/>
    /// (or a newer <see cref="BeginRequest"/>) between issue and resolution makes this false
    /// and the results are discarded.
    /// </summary>
    public bool IsCurrent(int version) => version == _version;
}
