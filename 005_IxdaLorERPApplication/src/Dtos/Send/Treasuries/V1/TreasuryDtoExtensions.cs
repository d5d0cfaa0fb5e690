/*
 * Builds the treasury created, updated and deleted events from a Treasury entity. Each one reads
 * Name from t.Account, so that navigation must be loaded and non-null before any of these calls.
 */
using IxdaLor.ERP.Core.Entities.Treasuries;

namespace IxdaLor.ERP.Application.Dtos.Send.Treasuries.V1;

public static class TreasuryDtoExtensions
{
    public static TreasuryCreatedDto ToCreatedDto(this Treasury t) => new()
    {
        TreasuryId = t.Id,
        AccountId = t.AccountId,
        Name = t.Account.Name,
        IsAvailable = t.IsAvailable,
        IsDelete = t.IsDelete,
        CreatedBy = t.CreatedBy,
        CreatedAt = t.CreatedAt,
        DepartmentId = t.DepartmentId,
    };

    /// <summary>
    /// oldName defaults to null, and string.Format then writes an empty old-name slot into the
    /// update description.
    /// </summary>
    public static TreasuryUpdatedDto ToUpdatedDto(this Treasury t, string? oldName = null) => new()
    {
        TreasuryId = t.Id,
        AccountId = t.AccountId,
        Name = t.Account.Name,
        IsAvailable = t.IsAvailable,
        IsDelete = t.IsDelete,
        CreatedBy = t.CreatedBy,
        CreatedAt = t.CreatedAt,
        UpdatedBy = t.UpdatedBy,
        UpdatedAt = t.UpdatedAt,
        DepartmentId = t.DepartmentId,
        OldName = oldName,
    };

    /// <summary>
    /// Name is filled even though the deleted event hides it from JSON, because its description is
    /// built from it.
    /// </summary>
    public static TreasuryDeletedDto ToDeletedDto(this Treasury t) => new()
    {
        TreasuryId = t.Id,
        AccountId = t.AccountId,
        Name = t.Account.Name,
        DepartmentId = t.DepartmentId,
    };
}
