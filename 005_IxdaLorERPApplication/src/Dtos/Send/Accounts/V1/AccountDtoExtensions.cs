/*
 * Maps an Account entity to its created, updated and disabled event payloads, reading the entity
 * at call time. The created and updated mappings turn the Type enum into its name and derive
 * IsShared from a null DepartmentId.
 */
using IxdaLor.ERP.Core.Entities.AccountingComponent.BonodAccount;

namespace IxdaLor.ERP.Application.Dtos.Send.Accounts.V1
{
    public static class AccountDtoExtensions
    {
        public static AccountCreatedDto ToCreatedDto(this Account a) => new()
        {
            AccountId = a.Id,
            Name = a.Name,
            Number = a.Number,
            Type = a.Type.ToString(),
            IsActive = a.IsActive,
            RegisterDate = a.RegisterDate,
            AccountsTreeId = a.AccountsTreeId,
            DepartmentId = a.DepartmentId,
            IsShared = a.DepartmentId is null,
            CreatedBy = a.CreatedBy,
            CreatedAt = a.CreatedAt
        };

        /// <summary>
        /// Name is read from the entity, so the caller passes the previous name as oldName; passing
        /// the current name makes both halves of the audit text the same. For example, oldName
        /// "Cash" with a.Name "Main Cash" yields OldName "Cash" and Name "Main Cash".
        /// </summary>
        public static AccountUpdatedDto ToUpdatedDto(this Account a, string oldName) => new()
        {
            AccountId = a.Id,
            Name = a.Name,
            Number = a.Number,
            Type = a.Type.ToString(),
            IsActive = a.IsActive,
            RegisterDate = a.RegisterDate,
            AccountsTreeId = a.AccountsTreeId,
            OldName = oldName,
            DepartmentId = a.DepartmentId,
            IsShared = a.DepartmentId is null,
            CreatedBy = a.CreatedBy,
            CreatedAt = a.CreatedAt,
            UpdatedBy = a.UpdatedBy,
            UpdatedAt = a.UpdatedAt
        };

        public static AccountDisabledDto ToDisabledDto(this Account a) => new()
        {
            AccountId = a.Id,
            Name = a.Name,
            Number = a.Number,
            DepartmentId = a.DepartmentId,
            UpdatedBy = a.UpdatedBy,
            UpdatedAt = a.UpdatedAt
        };
    }
}
