/*
 * Fills in a missing DepartmentId on newly added entities just before a save, using the current
 * user's CurrentBranchId. Both save hooks run the same Stamp pass and then let the save continue.
 * Stamp walks the tracked Added entries, and TryStamp matches each entity against a fixed list of
 * types and sets the department only if it is empty. Every entity stamped this way is counted by
 * type name in DepartmentStampFallbacks, so the stamps made by this interceptor can be tracked.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.ChangeTracking;
using Microsoft.EntityFrameworkCore.Diagnostics;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Core.Entities.AccountingComponent.BonodAccount;
using IxdaLor.ERP.Core.Entities.Customers;
using IxdaLor.ERP.Core.Entities.InventoryDetailAccountingHistories;
using IxdaLor.ERP.Core.Entities.ItemComponent.ItemMovements;
using IxdaLor.ERP.Core.Entities.ItemDamages;
using IxdaLor.ERP.Core.Entities.ManualRecoveredPurchases;
using IxdaLor.ERP.Core.Entities.ManualRecoveredSales;
using IxdaLor.ERP.Core.Entities.PurchaseExpenses;
using IxdaLor.ERP.Core.Entities.PurchaseInvoices;
using IxdaLor.ERP.Core.Entities.RecoveredPurchases;
using IxdaLor.ERP.Core.Entities.RecoveredSales;
using IxdaLor.ERP.Core.Entities.Sessions;
using IxdaLor.ERP.Core.Entities.SalesInvoices;
using IxdaLor.ERP.Core.Entities.Treasuries;
using IxdaLor.ERP.Core.Entities.TransferVouchers;
using IxdaLor.ERP.Core.Entities.UserLogs;
using IxdaLor.ERP.Core.Entities.Vouchers;

namespace IxdaLor.ERP.Infrastructure.Persistence.Interceptors;

/// <summary>
/// يختم الكيانات المضافة حديثاً من الأنواع المدرجة بقسم المستخدم الحالي
/// (CurrentBranchId) عند الحفظ إن كان DepartmentId فارغاً. الكيان المعدَّل
/// لا يُلمَس، ولا يُختَم شيء إن لم يكن للمستخدم الحالي فرع.
/// </summary>
public sealed class DepartmentStampingInterceptor : SaveChangesInterceptor
{
    /// <summary>
    /// The current-user service is injected once, so the branch is read at each save rather than
    /// fixed when the interceptor is built.
    /// </summary>
    private readonly ICurrentUser _currentUser;

    public DepartmentStampingInterceptor(ICurrentUser currentUser)
    {
        _currentUser = currentUser;
    }

    public override InterceptionResult<int> SavingChanges(
        DbContextEventData eventData,
        InterceptionResult<int> result)
    {
        Stamp(eventData);
        return base.SavingChanges(eventData, result);
    }

    public override ValueTask<InterceptionResult<int>> SavingChangesAsync(
        DbContextEventData eventData,
        InterceptionResult<int> result,
        CancellationToken cancellationToken = default)
    {
        Stamp(eventData);
        return base.SavingChangesAsync(eventData, result, cancellationToken);
    }

    private void Stamp(DbContextEventData eventData)
    {
        // Stamping is skipped completely when there is no context or the user has no current
        // branch, and those entities are saved with whatever DepartmentId they already have.
        if (eventData.Context == null || _currentUser?.CurrentBranchId == null)
            return;

        var departmentId = _currentUser.CurrentBranchId.Value;
        foreach (var entry in eventData.Context.ChangeTracker.Entries())
        {
            // Only Added entries are considered, so an existing row whose DepartmentId is null
            // stays untouched when it is modified.
            if (entry.State != EntityState.Added) continue;
            // Record runs only when TryStamp reports it set a value, so entities that already had
            // a department are not counted.
            if (TryStamp(entry.Entity, departmentId))
            {
                // كل ختم احتياطي يُسجَّل في DepartmentStampFallbacks.
                DepartmentStampFallbacks.Record(entry.Entity.GetType().Name);
            }
        }
    }

    /// <summary>
    /// Returns true only when the entity is one of the listed types and its DepartmentId was null,
    /// in which case SetDepartmentId has been called with departmentId.
    /// </summary>
    private static bool TryStamp(object entity, Guid departmentId)
    {
        // Each case pairs a type test with a null check on DepartmentId, so an entity that already
        // has a department falls through to return false. Cases are tested top to bottom.
        switch (entity)
        {
            case Voucher a when a.DepartmentId == null:
                a.SetDepartmentId(departmentId);
                return true;
            case TransferVoucher a when a.DepartmentId == null:
                a.SetDepartmentId(departmentId);
                return true;
            case AccountDetail a when a.DepartmentId == null:
                a.SetDepartmentId(departmentId);
                return true;
            case InventoryDetailAccountingHistory a when a.DepartmentId == null:
                a.SetDepartmentId(departmentId);
                return true;
            case ItemMovement a when a.DepartmentId == null:
                a.SetDepartmentId(departmentId);
                return true;
            case ItemDamage a when a.DepartmentId == null:
                a.SetDepartmentId(departmentId);
                return true;
            case PurchaseExpense a when a.DepartmentId == null:
                a.SetDepartmentId(departmentId);
                return true;
            case Session a when a.DepartmentId == null:
                a.SetDepartmentId(departmentId);
                return true;
            case UserLog a when a.DepartmentId == null:
                a.SetDepartmentId(departmentId);
                return true;
            case Customer a when a.DepartmentId == null:
                a.SetDepartmentId(departmentId);
                return true;
            case Core.Entities.Supplier a when a.DepartmentId == null:
                a.SetDepartmentId(departmentId);
                return true;
            case Treasury a when a.DepartmentId == null:
                a.SetDepartmentId(departmentId);
                return true;
            // HasValue == false is the same null test on a Nullable value as the other cases use.
            case Account a when a.DepartmentId.HasValue == false:
                a.SetDepartmentId(departmentId);
                return true;
            case PurchaseInvoice a when a.DepartmentId.HasValue == false:
                a.SetDepartmentId(departmentId);
                return true;
            case SalesInvoice a when a.DepartmentId.HasValue == false:
                a.SetDepartmentId(departmentId);
                return true;
            case RecoveredPurchase a when a.DepartmentId == null:
                a.SetDepartmentId(departmentId);
                return true;
            case RecoveredSale a when a.DepartmentId == null:
                a.SetDepartmentId(departmentId);
                return true;
            case ManualRecoveredSale a when a.DepartmentId == null:
                a.SetDepartmentId(departmentId);
                return true;
            case ManualRecoveredPurchase a when a.DepartmentId == null:
                a.SetDepartmentId(departmentId);
                return true;
        }
        // Reached for types not in the list and for listed entities that already had a department.
        return false;
    }
}
