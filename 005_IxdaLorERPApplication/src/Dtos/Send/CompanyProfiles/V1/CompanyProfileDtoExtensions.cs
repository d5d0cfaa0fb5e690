/*
 * Maps a CompanyProfile domain object into its three event payloads. The created and updated
 * copies carry every descriptive field, while the deleted payload keeps just the id and a name
 * used for the audit sentence.
 */
using IxdaLor.ERP.Core.Domains.CompanyProfiles;

namespace IxdaLor.ERP.Application.Dtos.Send.CompanyProfiles.V1
{
    public static class CompanyProfileDtoExtensions
    {
        /// <summary>
        /// Audit stamps come straight from the entity, so CreatedBy and CreatedAt go out as default
        /// values unless they are set before mapping.
        /// </summary>
        public static CompanyProfileCreatedDto ToCreatedDto(this CompanyProfile c)
            => new()
            {
                Id = c.Id,
                Name = c.Name,
                EnglishName = c.EnglishName,
                Note = c.Note,
                EnglishNote = c.EnglishNote,
                LogoPath = c.LogoPath,
                BankAccount = c.BankAccount,
                IsDeleted = c.IsDeleted,
                CreatedBy = c.CreatedBy,
                CreatedAt = c.CreatedAt
            };

        /// <summary>
        /// originalName is stored in OriginalName, which JsonIgnore keeps local. Leaving it null
        /// empties the old-name slot of the update sentence.
        /// </summary>
        public static CompanyProfileUpdatedDto ToUpdatedDto(this CompanyProfile c, string? originalName = null)
            => new()
            {
                Id = c.Id,
                Name = c.Name,
                EnglishName = c.EnglishName,
                Note = c.Note,
                EnglishNote = c.EnglishNote,
                LogoPath = c.LogoPath,
                BankAccount = c.BankAccount,
                IsDeleted = c.IsDeleted,
                CreatedBy = c.CreatedBy,
                CreatedAt = c.CreatedAt,
                UpdatedBy = c.UpdatedBy,
                UpdatedAt = c.UpdatedAt,
                OriginalName = originalName
            };

        /// <summary>
        /// The id names the deleted profile; the name is copied only for the description.
        /// </summary>
        public static CompanyProfileDeletedDto ToDeletedDto(this CompanyProfile c)
            => new()
            {
                Id = c.Id,
                DeletedName = c.Name
            };
    }
}
