/*
 * Maps an AccountTransfer entity to its created, updated and cancelled event payloads by copying
 * fields at call time. The created and updated mappings copy the same ten fields, so a field added
 * to one payload needs adding to the other; the cancelled mapping keeps four.
 */
using IxdaLor.ERP.Core.Entities.AccountTransfers;

namespace IxdaLor.ERP.Application.Dtos.Send.AccountTransfers.V1
{
    // Lives in Application, NOT the Domain entity (keeps Domain free of Application DTO references).
    public static class AccountTransferDtoExtensions
    {
        public static AccountTransferCreatedDto ToCreatedDto(this AccountTransfer t) => new()
        {
            Id             = t.Id,
            Number         = t.Number,
            Date           = t.Date,
            Value          = t.Value,
            Note           = t.Note,
            DebitAccountId = t.DebitAccountId,
            CreditAccountId = t.CreditAccountId,
            UserId         = t.UserId,
            IsCancel       = t.IsCancel,
            DepartmentId   = t.DepartmentId,
        };

        /// <summary>
        /// Same fields as ToCreatedDto; the payload carries only the post-edit values, with no
        /// previous state.
        /// </summary>
        public static AccountTransferUpdatedDto ToUpdatedDto(this AccountTransfer t) => new()
        {
            Id             = t.Id,
            Number         = t.Number,
            Date           = t.Date,
            Value          = t.Value,
            Note           = t.Note,
            DebitAccountId = t.DebitAccountId,
            CreditAccountId = t.CreditAccountId,
            UserId         = t.UserId,
            IsCancel       = t.IsCancel,
            DepartmentId   = t.DepartmentId,
        };

        /// <summary>
        /// IsCancel is read from the entity, so it reflects the cancel flag only if the caller has
        /// already set it.
        /// </summary>
        public static AccountTransferCancelledDto ToCancelledDto(this AccountTransfer t) => new()
        {
            Id           = t.Id,
            Number       = t.Number,
            IsCancel     = t.IsCancel,
            DepartmentId = t.DepartmentId,
        };
    }
}
