using Microsoft.EntityFrameworkCore;
using IxdaLor.ERP.Application.Contracts.Services;
using IxdaLor.ERP.Core.Entities.AccountingComponent.BonodAccount;
using IxdaLor.ERP.Core.Models.Enums.BonodAccount;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Resource;

namespace IxdaLor.ERP.Infrastructure.Services;

/// <summary>
/// The inter-branch current accounts: each branch holds one account per partner branch (its
/// DepartmentId is the branch, its PartnerDepartmentId the partner), numbered under the
/// inter-branch prefix. New accounts are only added to the context; the caller saves them.
/// </summary>
public class InterBranchAccountResolver : IInterBranchAccountResolver
{
    private readonly ERPDbContext _context;

    public InterBranchAccountResolver(ERPDbContext context)
    {
        _context = context;
    }

    /// <summary>
    /// To is the source branch's account toward the target, Fr the target's toward the source.
    /// </summary>
    public async Task<(Account To, Account Fr)> EnsureAccountPairAsync(
        Guid sourceDepartmentId, Guid targetDepartmentId,
        CancellationToken cancellationToken = default)
    {
        var to = await EnsureAccountAsync(sourceDepartmentId, targetDepartmentId, cancellationToken);
        var fr = await EnsureAccountAsync(targetDepartmentId, sourceDepartmentId, cancellationToken);
        return (to, fr);
    }

    private async Task<Account> EnsureAccountAsync(Guid ownerDepartmentId, Guid partnerDepartmentId, CancellationToken cancellationToken)
    {
        // Both branches' rows are read, whatever branch the context is filtered to.
        var existing = _context.Accounts.Local.FirstOrDefault(a => a.DepartmentId == ownerDepartmentId && a.PartnerDepartmentId == partnerDepartmentId)
            ?? await _context.Accounts.IgnoreQueryFilters()
            .FirstOrDefaultAsync(a => a.DepartmentId == ownerDepartmentId && a.PartnerDepartmentId == partnerDepartmentId, cancellationToken);
        if (existing != null)
            return existing;

        var partner = await _context.Departments.IgnoreQueryFilters()
            .FirstAsync(d => d.Id == partnerDepartmentId, cancellationToken);

        // Accounts sit under the inter-branch node of the chart, "10401" where it exists, else "104".
        var tree = await _context.AccountsTrees.FirstOrDefaultAsync(t => t.Number == AccountsNumbers.InterBranchPrefix, cancellationToken)
                   ?? await _context.AccountsTrees.FirstOrDefaultAsync(t => t.Number == AccountTreeNumbers.InterBranchAccounts, cancellationToken);

        // The next number of the branch under the prefix: 1040100001, 1040100002, ...
        var numbers = await _context.Accounts.IgnoreQueryFilters()
            .Where(a => a.DepartmentId == ownerDepartmentId && a.Number.StartsWith(AccountsNumbers.InterBranchPrefix))
            .Select(a => a.Number)
            .ToListAsync(cancellationToken);
        var lastNumber = numbers
            .Select(n => long.TryParse(n, out var value) ? value : 0)
            .DefaultIfEmpty(long.Parse(AccountsNumbers.InterBranchPrefix) * 100000)
            .Max();

        var currency = await _context.Currencies
            .OrderBy(c => c.IsDeleted)
            .FirstOrDefaultAsync(c => c.Code == Titles.DenarCode, cancellationToken);

        var account = new Account($"{Titles.InterBranch} - {partner.Name}", (lastNumber + 1).ToString(),
            AccountType.InterBranch, true, tree!, Guid.Empty, currency);
        account.SetDepartmentId(ownerDepartmentId);
        account.SetPartnerDepartmentId(partnerDepartmentId);
        await _context.Accounts.AddAsync(account, cancellationToken);
        return account;
    }
}
