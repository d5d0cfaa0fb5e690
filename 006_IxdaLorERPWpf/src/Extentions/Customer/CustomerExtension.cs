/*
 * Maps customer output models to grid rows in two parallel ways that copy the same thirteen
 * fields. One way uses an expression tree that is compiled on use. The other uses a plain object
 * initializer. A field added to one mapping must also be added to the other, or ToGrid and
 * ToGridRow will give different rows.
 */
using System.Linq.Expressions;
using IxdaLor.ERP.Core.Models.Customer;
using IxdaLor.ERP.Wpf.ViewModel.Customer;

namespace IxdaLor.ERP.Wpf.Extentions.Customer
{
    public static class CustomerExtension
    {
        /// <summary>
        /// The property builds a new expression tree on every access rather than caching it.
        /// </summary>
        public static Expression<Func<OutputModel, CustomerGridRow>> Grid
                => model => new CustomerGridRow
                {
                    Id = model.Id,
                    Name = model.Name,
                    Number = model.Number,
                    PhoneNumber = model.PhoneNumber,
                    SecondPhoneNumber = model.SecondPhoneNumber,
                    Email = model.Email,
                    IsActive = model.IsActive,
                    IsVIP = model.IsVIP,
                    IsCompletedData = model.IsCompletedData,
                    AllowedValue = model.AllowedValue,
                    MaximumPaymentPeriod = model.MaximumPaymentPeriod,
                    StartDate = model.StartDate,
                    Note = model.Note,
                };

        /// <summary>
        /// Compiles the expression on every call, so mapping a whole list through ToGrids compiles
        /// once per customer.
        /// </summary>
        public static CustomerGridRow ToGrid(this OutputModel model)
            => Grid.Compile()(model);
        /// <summary>
        /// Materialised eagerly into a List, unlike the deferred ToGridRows.
        /// </summary>
        public static ICollection<CustomerGridRow> ToGrids(this IEnumerable<OutputModel> models)
            => models.Select(m => ToGrid(m)).ToList();
        public static CustomerGridRow ToGridRow(this OutputModel model)
        {
            return new CustomerGridRow()
            {
                Id = model.Id,
                Name = model.Name,
                Number = model.Number,
                PhoneNumber = model.PhoneNumber,
                SecondPhoneNumber = model.SecondPhoneNumber,
                Email = model.Email,
                IsActive = model.IsActive,
                IsVIP = model.IsVIP,
                IsCompletedData = model.IsCompletedData,
                AllowedValue = model.AllowedValue,
                MaximumPaymentPeriod = model.MaximumPaymentPeriod,
                StartDate = model.StartDate,
                Note = model.Note,
            };
        }
        public static IEnumerable<CustomerGridRow> ToGridRows(this IEnumerable<OutputModel> models)
            => models.Select(m => ToGridRow(m));
    }
}
