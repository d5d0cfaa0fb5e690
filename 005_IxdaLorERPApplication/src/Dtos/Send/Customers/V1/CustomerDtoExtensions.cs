/*
 * Maps a Customer entity into its three event payloads. It takes the display name from the linked
 * Account rather than from the customer itself, converts enum fields to ints and passes
 * DepartmentId through.
 */
using IxdaLor.ERP.Core.Entities.Customers;

namespace IxdaLor.ERP.Application.Dtos.Send.Customers.V1
{
    public static class CustomerDtoExtensions
    {
        /// <summary>
        /// Requires c.Account to be loaded; DepartmentId is passed through and may be null.
        /// </summary>
        public static CustomerCreatedDto ToCreatedDto(this Customer c)
      => new()
      {
          CustomerId = c.Id,
          AccountId = c.AccountId,
          Name = c.Account.Name,
          Type = (int)c.Type,
          AllowedValue = c.AllowedValue,
          MaximumPaymentPeriod = c.MaximumPaymentPeriod,
          Number = c.Number,
          PhoneNumber = c.PhoneNumber,
          SecondPhoneNumber = c.SecondPhoneNumber,
          IsVIP = c.IsVIP,
          IsCompletedData = c.IsCompletedData,
          Email = c.Email,
          Note = c.Note,
          StartDate = c.StartDate,
          DefaultSaleType = c.DefaultSaleType,
          InvoiceLanguage = (int?)c.InvoiceLanguage,
          PriceLevel = c.PriceLevel,
          IsDeleted = c.IsDeleted,
          CreatedBy = c.CreatedBy,
          CreatedAt = c.CreatedAt,
          DepartmentId = c.DepartmentId
      };


        /// <summary>
        /// Also reads c.Account.Name, so the account has to be loaded. oldName is required and
        /// fills OldName for the edit sentence, while Name comes from the entity as it is at
        /// mapping time.
        /// </summary>
        public static CustomerUpdatedDto ToUpdatedDto(this Customer c, string oldName)
      => new()
      {
          CustomerId = c.Id,
          AccountId = c.AccountId,
          Name = c.Account.Name,
          Type = (int)c.Type,
          AllowedValue = c.AllowedValue,
          MaximumPaymentPeriod = c.MaximumPaymentPeriod,
          Number = c.Number,
          PhoneNumber = c.PhoneNumber,
          SecondPhoneNumber = c.SecondPhoneNumber,
          IsVIP = c.IsVIP,
          IsCompletedData = c.IsCompletedData,
          Email = c.Email,
          Note = c.Note,
          StartDate = c.StartDate,
          DefaultSaleType = c.DefaultSaleType,
          PriceLevel = c.PriceLevel,
          InvoiceLanguage = (int?)c.InvoiceLanguage,
          IsDeleted = c.IsDeleted,
          CreatedBy = c.CreatedBy,
          CreatedAt = c.CreatedAt,
          UpdatedBy = c.UpdatedBy,
          UpdatedAt = c.UpdatedAt,
          DepartmentId = c.DepartmentId,
          OldName = oldName
      };

        /// <summary>
        /// Also copies the account id and name, which JsonIgnore in CustomerDeletedDto keeps out of
        /// the serialized payload. Account must be loaded here as well.
        /// </summary>
        public static CustomerDeletedDto ToDeletedDto(this Customer c)
            => new()
            {
                CustomerId = c.Id,
                AccountId = c.AccountId,
                Name = c.Account.Name,
                DepartmentId = c.DepartmentId
            };
    }
}
