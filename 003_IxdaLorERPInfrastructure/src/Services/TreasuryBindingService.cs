using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using IxdaLor.ERP.Application.Contracts;

namespace IxdaLor.ERP.Infrastructure.Services;

/// <summary>
/// Concrete <see cref="ITreasuryBindingService"/>. Backed by short-lived EF contexts under
/// <see cref="IServiceScopeFactory"/> so each call has its own DbContext lifetime.
/// </summary>
public sealed class TreasuryBindingService : ITreasuryBindingService
{
    private readonly IServiceScopeFactory _scopeFactory;
    private readonly IMachineIdProvider _machine;

    public TreasuryBindingService(IServiceScopeFactory scopeFactory, IMachineIdProvider machine)
    {
        _scopeFactory = scopeFactory;
        _machine = machine;
    }

    /// <summary>
    /// The outcome depends on the stored binding: unbound claims the treasury, the same machine
    /// passes, and any other machine is rejected.
    /// </summary>
    public async Task<TreasuryBindingResult> VerifyOrBindAsync(Guid treasuryId, Guid? userId, CancellationToken ct = default)
    {
        var currentMachineId = _machine.GetMachineId();

        // A scope per call gives each check its own DbContext, so no tracked state carries over
        // between calls.
        using var scope = _scopeFactory.CreateScope();
        var ctx = scope.ServiceProvider.GetRequiredService<ERPDbContext>();

        // AsNoTracking? No — we need the entity to bind, so tracking is the right call here.
        var treasury = await ctx.Treasuries
            .FirstOrDefaultAsync(t => t.Id == treasuryId, ct)
            .ConfigureAwait(false);

        if (treasury is null)
        {
            // Unknown treasury id — caller shouldn't be here, but treat as rejected.
            return new TreasuryBindingResult(BindingStatus.TreasuryNotFound);
        }

        // An empty string counts as unbound, the same as null.
        if (string.IsNullOrEmpty(treasury.BoundMachineId))
        {
            // Never bound — claim it for this machine.
            treasury.BindToMachine(currentMachineId, _machine.GetMachineName(), userId);
            await ctx.SaveChangesAsync(ct).ConfigureAwait(false);
            return new TreasuryBindingResult(BindingStatus.BoundNow);
        }

        // Machine ids compare case-insensitively, so ids differing only in letter case count as
        // the same workstation.
        if (string.Equals(treasury.BoundMachineId, currentMachineId, StringComparison.OrdinalIgnoreCase))
        {
            return new TreasuryBindingResult(BindingStatus.Ok);
        }

        // The current holder is returned so the caller can show who owns the treasury and since
        // when before offering a rebind.
        return new TreasuryBindingResult(
            BindingStatus.BoundToOtherMachine,
            OtherMachineId: treasury.BoundMachineId,
            OtherMachineName: treasury.BoundMachineName,
            OtherBoundAt: treasury.BoundAt);
    }

    /// <summary>
    /// Overwrites any existing binding with this machine with no ownership check; an unknown
    /// treasury id is silently ignored.
    /// </summary>
    public async Task ForceRebindAsync(Guid treasuryId, Guid? userId, CancellationToken ct = default)
    {
        using var scope = _scopeFactory.CreateScope();
        var ctx = scope.ServiceProvider.GetRequiredService<ERPDbContext>();

        var treasury = await ctx.Treasuries
            .FirstOrDefaultAsync(t => t.Id == treasuryId, ct)
            .ConfigureAwait(false);
        if (treasury is null)
            return;

        treasury.BindToMachine(_machine.GetMachineId(), _machine.GetMachineName(), userId);
        await ctx.SaveChangesAsync(ct).ConfigureAwait(false);
    }
}
