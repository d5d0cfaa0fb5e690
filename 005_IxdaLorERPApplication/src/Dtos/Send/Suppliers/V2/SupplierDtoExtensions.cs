using IxdaLor.ERP.Core.Entities;

namespace IxdaLor.ERP.Application.Dtos.Send.Suppliers.V2
{
    /// <summary>
    /// تحويلات V2 للمورد
    /// </summary>
    public static class SupplierDtoExtensions
    {
        /// <summary>
        /// Requires s.Account to be loaded, because the name is read from the account rather than
        /// the supplier. DepartmentId stays null when the supplier has
        /// no department.
        /// </summary>
        public static SupplierCreatedDto ToCreatedDto(this Supplier s) =>
            new()
            {
                SupplierId = s.Id,
                AccountId = s.AccountId,   // AccountId هو الهوية الجديدة
                Name = s.Account.Name,
                EnglishName = s.EnglishName,
                OwnerName = s.OwnarName,
                Number = s.Number,
                PhoneNumber = s.PhoneNumber,
                SecondPhoneNumber = s.SecondPhoneNumber,
                Email = s.Email,
                Classification = s.Classification.ToString(),
                StartDate = s.StartDate,
                Note = s.Note,
                IsDeleted = s.IsDeleted,
                CreatedBy = s.CreatedBy,
                CreatedAt = s.CreatedAt,
                DepartmentId = s.DepartmentId
            };

        /// <summary>
        /// oldName must be captured before the entity is changed, since it only feeds the audit
        /// line and is not serialized. Needs the same loaded Account as
        /// ToCreatedDto.
        /// </summary>
        public static SupplierUpdatedDto ToUpdatedDto(this Supplier s, string oldName) =>
            new()
            {
                SupplierId = s.Id,
                AccountId = s.AccountId,   // AccountId هو الهوية الجديدة
                Name = s.Account.Name,
                EnglishName = s.EnglishName,
                OwnerName = s.OwnarName,
                Number = s.Number,
                PhoneNumber = s.PhoneNumber,
                SecondPhoneNumber = s.SecondPhoneNumber,
                Email = s.Email,
                Classification = s.Classification.ToString(),
                StartDate = s.StartDate,
                Note = s.Note,
                OldName = oldName,
                IsDeleted = s.IsDeleted,
                CreatedBy = s.CreatedBy,
                CreatedAt = s.CreatedAt,
                UpdatedBy = s.UpdatedBy,
                UpdatedAt = s.UpdatedAt,
                DepartmentId = s.DepartmentId
            };

        /// <summary>
        /// Needs Account loaded even though only DepartmentId is serialized;
        /// call it before the supplier or its account is removed.
        /// </summary>
        public static SupplierDeletedDto ToDeletedDto(this Supplier s) =>
            new()
            {
                SupplierId = s.Id,
                AccountId = s.AccountId,    // AccountId هو الهوية الجديدة
                Name = s.Account.Name,
                DepartmentId = s.DepartmentId
            };
    }
}
