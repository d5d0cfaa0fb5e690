/*
 * Finds or creates, for an owner branch and a partner branch, the customer and the supplier that
 * stand for the partner in the owner's books. It also looks up one user of a branch. Each Ensure
 * method first searches for an owner row linked to the partner, bypassing global query filters.
 * Only when none exists does it get the owner's inter-branch account through
 * IInterBranchAccountResolver, take the next number and add the new row. Nothing is saved here;
 * the caller saves the context.
 */
using Microsoft.EntityFrameworkCore;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.Contracts.Services;
using IxdaLor.ERP.Core.Entities;
using IxdaLor.ERP.Core.Entities.Customers;
using IxdaLor.ERP.Core.Models.Enums.Customers;
using IxdaLor.ERP.Core.Models.Enums.Place;

namespace IxdaLor.ERP.Infrastructure.Services;

/// <summary>
/// The customer and supplier that stand for another branch in internal sales: each is linked to
/// the partner branch (LinkedDepartmentId) and posts to the branch's inter-branch account toward
/// that partner. New rows are only added to the context; the caller saves them.
/// </summary>
public class InternalCounterpartyResolver : IInternalCounterpartyResolver
{
    private readonly ERPDbContext _context;
    private readonly IInterBranchAccountResolver _interBranchAccounts;
    private readonly ICurrentUser _currentUser;

    public InternalCounterpartyResolver(ERPDbContext context, IInterBranchAccountResolver interBranchAccounts, ICurrentUser currentUser)
    {
        _context = context;
        _interBranchAccounts = interBranchAccounts;
        _currentUser = currentUser;
    }

    /// <summary>
    /// Returns the existing customer with its account loaded, or a new unsaved one.
    /// ownerDepartmentId is the branch that holds the row; targetDepartmentId is the branch it
    /// represents.
    /// </summary>
    public async Task<Customer> EnsureInternalCustomerAsync(Guid ownerDepartmentId, Guid targetDepartmentId, CancellationToken cancellationToken = default)
    {
        // IgnoreQueryFilters lets the search match rows that the context's global filters would
        // hide.
        var existing = await _context.Customers.IgnoreQueryFilters()
            .Include(c => c.Account)
            .FirstOrDefaultAsync(c => c.DepartmentId == ownerDepartmentId && c.LinkedDepartmentId == targetDepartmentId, cancellationToken);
        if (existing != null)
            return existing;

        // Only the owner's account toward the target is used. The call also ensures the target's
        // mirror account, adding it if it is missing.
        var (account, _) = await _interBranchAccounts.EnsureAccountPairAsync(ownerDepartmentId, targetDepartmentId, cancellationToken);
        // Only Customer-type rows of the owner count toward numbering. MaxAsync over int? gives
        // null on none, and ?? 0 then makes the new number 1; a highest number of 12 gives 13.
        var lastNumber = await _context.Customers.IgnoreQueryFilters()
            .Where(c => c.DepartmentId == ownerDepartmentId && c.Type == CustomerType.Customer)
            .MaxAsync(c => (int?)c.Number, cancellationToken) ?? 0;

        // The date passed is the server's local time from DateTime.Now.
        var customer = new Customer(account, CustomerType.Customer, 0, 0, lastNumber + 1, null, false, true,
            null, null, DateTime.Now, _currentUser.Id);
        customer.SetDepartmentId(ownerDepartmentId);
        // The link is what the lookup above matches on; without it, every call would create
        // another customer.
        customer.SetLinkedDepartmentId(targetDepartmentId);
        // AddAsync only tracks the row; it reaches the database when the caller saves.
        await _context.Customers.AddAsync(customer, cancellationToken);
        return customer;
    }

    /// <summary>
    /// Same pattern as for customers, returning the existing supplier with its account or a new
    /// unsaved one.
    /// </summary>
    public async Task<Supplier> EnsureInternalSupplierAsync(Guid ownerDepartmentId, Guid targetDepartmentId, CancellationToken cancellationToken = default)
    {
        var existing = await _context.Suppliers.IgnoreQueryFilters()
            .Include(s => s.Account)
            .FirstOrDefaultAsync(s => s.DepartmentId == ownerDepartmentId && s.LinkedDepartmentId == targetDepartmentId, cancellationToken);
        if (existing != null)
            return existing;

        var (account, _) = await _interBranchAccounts.EnsureAccountPairAsync(ownerDepartmentId, targetDepartmentId, cancellationToken);
        // Numbering counts every supplier of the owner, deleted ones included, so the new number
        // is above all of them: a highest number of 40 gives 41.
        var lastNumber = await _context.Suppliers.IgnoreQueryFilters()
            .Where(s => s.DepartmentId == ownerDepartmentId)
            .MaxAsync(s => (int?)s.Number, cancellationToken) ?? 0;
        // A supplier needs a street; the internal one takes the first street of the places.
        var street = await _context.Places.FirstAsync(p => p.PlaceType == PlaceType.Street, cancellationToken);

        // FirstAsync throws when no street place exists, so creation stops before this line. The
        // supplier's English name is copied from the account's name.
        var supplier = new Supplier(account, street, null, account.Name, lastNumber + 1, null, null,
            Core.Models.Enums.Supplier.Classification.Sweetened, null, DateTime.Now, null, _currentUser.Id);
        supplier.SetDepartmentId(ownerDepartmentId);
        // The unique (DepartmentId, LinkedDepartmentId) index in SupplierConfigration allows only
        // one such supplier per pair.
        supplier.SetLinkedDepartmentId(targetDepartmentId);
        await _context.Suppliers.AddAsync(supplier, cancellationToken);
        return supplier;
    }

    /// <summary>
    /// Returns the lowest-numbered user of the branch not marked IsDelete, or null when there is
    /// none. Query filters are bypassed so that users of the other branch are visible.
    /// </summary>
    public Task<User?> FindAnyUserInDepartmentAsync(Guid targetDepartmentId, CancellationToken cancellationToken = default) =>
        _context.Users.IgnoreQueryFilters()
            .Where(u => u.DepartmentId == targetDepartmentId && !u.IsDelete)
            .OrderBy(u => u.Number)
            .FirstOrDefaultAsync(cancellationToken);
}
