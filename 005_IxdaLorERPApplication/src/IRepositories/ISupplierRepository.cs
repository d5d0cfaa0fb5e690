using IxdaLor.ERP.Core.Entities;
using IxdaLor.ERP.Core.Models.Supplier;
using SupplierReport = IxdaLor.ERP.Core.Models.Supplier.SupplierReport;
using System.Linq.Expressions;

namespace IxdaLor.ERP.Application.IRepositories;

/// <summary>
/// Supplier store. Unless includeInternalBranches is true, search and count leave internal branch
/// suppliers out.
/// </summary>
public interface ISupplierRepository : IRepository<Supplier>
{
    /// <summary>
    /// Takes a projection so that only the selected fields are read.
    /// </summary>
    Task<IEnumerable<TResult>> SearchAsync<TResult>(FilterModel model, Expression<Func<Supplier, TResult>> target, bool includeInternalBranches = false);
    Task<IEnumerable<Supplier>> SearchAsync(FilterModel model, Expression<Func<Supplier, bool>>? predicate = null, bool includeInternalBranches = false);
    /// <summary>
    /// Highest supplier number in use; callers can use it to pick the next number.
    /// </summary>
    Task<int> GetMaxNumberAsync();
    /// <summary>
    /// Takes the same filter, predicate and branch flag as SearchAsync, so a count and its page
    /// line up only when all three match.
    /// </summary>
    Task<int> GetCountAsync(FilterModel model, Expression<Func<Supplier, bool>>? predicate = null, bool includeInternalBranches = false);
    Task<IEnumerable<SupplierReport.OutputModel>> GetAllSupplierTransactionReportAsync(SupplierReport.FilterModel model);
    // کاردکس تک‌تأمین: گزینه‌ها + ردیف‌های هر حساب تأمین مرتبط (نوع‌دار).
    Task<SupplierReport.SupplierLedgerResult> GetSupplierLedgerAsync(SupplierReport.FilterModel model);
    /// <summary>
    /// Loads suppliers together with their accounts.
    /// </summary>
    Task<List<Supplier>> GetAllWithAccountAsync();

    #region Validation
    /// <summary>
    /// Name and number uniqueness checks; each overload that takes an id leaves out that supplier,
    /// for use on edit.
    /// </summary>
    Task<bool> IsExistAsync(string name);
    Task<bool> IsExistAsync(Guid id, string name);
    Task<bool> IsExistAsync(int number);
    Task<bool> IsExistAsync(Guid id, int number);
    /// <summary>
    /// Checks whether this supplier (or any of its branch clones) owns an account
    /// detail or a posted purchase invoice. A supplier is the master record shared
    /// by every fiscal year (its Accounts are cloned per fiscal year), so a supplier
    /// with accounting history — even in a previous fiscal year — may not be
    /// modified or deleted; doing so would break the accounting trail of its clones.
    /// </summary>
    Task<bool> HasAccountDetailsAsync(Guid id);
    #endregion
}
