/*
 * Turns a Currency entity into its created, updated and deleted payloads, renaming the entity's Id
 * to CurrencyId in each one.
 */
using IxdaLor.ERP.Core.Entities;

namespace IxdaLor.ERP.Application.Dtos.Send.Currencies.V1
{
    public static class CurrencyDtoExtensions
    {
        public static CurrencyCreatedDto ToCreatedDto(this Currency c)
            => new()
            {
                CurrencyId = c.Id,
                Name = c.Name,
                Code = c.Code,
                ExchangeRate = c.ExchangeRate,
                IsEditable = c.IsEditable,
                IsDeleted = c.IsDeleted,
                CreatedBy = c.CreatedBy,
                CreatedAt = c.CreatedAt
            };

        /// <summary>
        /// oldName is optional; when it is left out, OldName is null and the edit sentence shows an
        /// empty old name. Name is read from the entity at mapping time, so renaming "Dollar" to
        /// "US Dollar" needs "Dollar" captured before the entity changes.
        /// </summary>
        public static CurrencyUpdatedDto ToUpdatedDto(this Currency c, string? oldName = null)
            => new()
            {
                CurrencyId = c.Id,
                Name = c.Name,
                Code = c.Code,
                ExchangeRate = c.ExchangeRate,
                IsEditable = c.IsEditable,
                IsDeleted = c.IsDeleted,
                CreatedBy = c.CreatedBy,
                CreatedAt = c.CreatedAt,
                UpdatedBy = c.UpdatedBy,
                UpdatedAt = c.UpdatedAt,
                OldName = oldName
            };

        public static CurrencyDeletedDto ToDeletedDto(this Currency c)
            => new()
            {
                CurrencyId = c.Id,
                DeletedName = c.Name
            };
    }
}
