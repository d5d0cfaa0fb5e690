/*
 * Copies a fiscal year entity, field for field, into either its created or its closed audit
 * payload.
 */
using IxdaLor.ERP.Core.Domains.FiscalYears;

namespace IxdaLor.ERP.Application.Dtos.Send.FiscalYears.V1
{
    public static class FiscalYearDtoExtensions
    {
        public static FiscalYearCreatedDto ToCreatedDto(this FiscalYear f) => new()
        {
            Id = f.Id,
            Code = f.Code,
            StartDate = f.StartDate,
            EndDate = f.EndDate,
            CreatedBy = f.CreatedBy,
            CreatedAt = f.CreatedAt
        };

        /// <summary>
        /// The nullable close stamps get fallbacks: a missing ClosedAt becomes the current local
        /// time and a missing ClosedBy becomes Guid.Empty, so the payload never holds null.
        /// </summary>
        public static FiscalYearClosedDto ToClosedDto(this FiscalYear f) => new()
        {
            Id = f.Id,
            Code = f.Code,
            ClosedAt = f.ClosedAt ?? DateTime.Now,
            ClosedBy = f.ClosedBy ?? Guid.Empty
        };
    }
}
