/*
 * Maps an AccountsTree entity to created, updated and deleted event payloads, copying values at
 * call time and turning Nature and Level enums into their names.
 */
using IxdaLor.ERP.Core.Entities.AccountingComponent.BonodAccount;

namespace IxdaLor.ERP.Application.Dtos.Send.AccountsTrees.V1
{
    public static class AccountsTreeDtoExtensions
    {
        public static AccountsTreeCreatedDto ToCreatedDto(this AccountsTree at) => new()
        {
            AccountsTreeId = at.Id,
            Name = at.Name,
            Number = at.Number,
            Nature = at.Nature.ToString(),
            Level = at.Level.ToString(),
            CanDelete = at.CanDelete,
            CanUserAddAccount = at.CanUserAddAccount,
            ParentId = at.ParentId
        };

        /// <summary>
        /// The caller supplies oldName because Name is read from the entity at call time; it
        /// becomes the before value of the log text.
        /// </summary>
        public static AccountsTreeUpdatedDto ToUpdatedDto(this AccountsTree at, string oldName) => new()
        {
            AccountsTreeId = at.Id,
            Name = at.Name,
            Number = at.Number,
            Nature = at.Nature.ToString(),
            Level = at.Level.ToString(),
            CanDelete = at.CanDelete,
            CanUserAddAccount = at.CanUserAddAccount,
            ParentId = at.ParentId,
            OldName = oldName
        };

        /// <summary>
        /// Reads Name and Number from the entity, so it must be called while they still hold the
        /// node's values.
        /// </summary>
        public static AccountsTreeDeletedDto ToDeletedDto(this AccountsTree at) => new()
        {
            AccountsTreeId = at.Id,
            Name = at.Name,
            Number = at.Number
        };
    }
}
