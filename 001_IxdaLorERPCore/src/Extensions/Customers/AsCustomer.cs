/*
 * Maps Customer entities to output models and offers filters on the soft-delete flag. The Model
 * expression serves queries directly, while ToModel and ToModels compile it to convert objects
 * that are already loaded.
 */
using IxdaLor.ERP.Core.Entities.Customers;
using IxdaLor.ERP.Core.Models.Customer;
using IxdaLor.ERP.Core.Models.Enums.Customers;
using IxdaLor.ERP.Core.Shared;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace IxdaLor.ERP.Core.Extensions.Customers
{
    public static class AsCustomer
    {
        public static Expression<Func<Customer, OutputModel>>
         Model
        {
            get
            {
                // Name and IsActive come from the linked Account, not from the customer itself, so
                // Account must be present.
                return customer => new OutputModel
                {
                    Id = customer.Id,
                    Name = customer.Account.Name,
                    Number = customer.Number,
                    PhoneNumber = customer.PhoneNumber,
                    SecondPhoneNumber = customer.SecondPhoneNumber,
                    Email = customer.Email,
                    IsActive = customer.Account.IsActive,
                    IsVIP = customer.IsVIP,
                    IsCompletedData = customer.IsCompletedData,
                    AllowedValue = customer.AllowedValue,
                    MaximumPaymentPeriod = customer.MaximumPaymentPeriod,
                    StartDate = customer.StartDate,
                    Note = customer.Note,
                    DefaultSaleType=customer.DefaultSaleType,
                    PriceLevel = customer.PriceLevel
            };
            }
        }

        public static OutputModel ToModel(this Customer customer)
        {
            return Model.Compile().Invoke(customer);
        }

        /// <summary>
        /// Calls ToModel for each customer, which compiles Model again for every element, and an
        /// empty sequence gives an empty list.
        /// </summary>
        public static ICollection<OutputModel> ToModels(this IEnumerable<Customer> customers)
        {
            return customers.Select(c => c.ToModel()).ToList();
        }

        public static Expression<Func<Customer, AccountModel>>
            AccountModel
        {
            get
            {
                // Carries only AllowedValue and IsVIP, a much smaller shape than Model.
                return customer => new AccountModel
                {
                    AllowedValue = customer.AllowedValue,
                    IsVIP = customer.IsVIP,

                };
            }
        }

        public static Expression<Func<Customer, bool>> IgnoreDeleted
        {
            get
            {
                // IgnoreDeleted and OnlyDeleted are exact complements on IsDeleted, so together
                // they split every customer into one group or the other.
                return c => !c.IsDeleted;
            }
        }
        public static Expression<Func<Customer, bool>> OnlyDeleted
        {
            get
            {
                return c => c.IsDeleted;
            }
        }
    }
}
