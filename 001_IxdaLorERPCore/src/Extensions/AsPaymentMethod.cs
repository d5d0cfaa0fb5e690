/*
 * Maps payment-method entities to output models and key-value pairs, and supplies deletion
 * filters. Each mapping is an expression tree that can serve as a query projection. The ToX
 * extension methods compile that same tree to map objects already in memory, so both paths give
 * the same fields.
 */
using IxdaLor.ERP.Core.Entities;
using IxdaLor.ERP.Core.Models.PaymentMethods;
using IxdaLor.ERP.Core.Shared;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace IxdaLor.ERP.Core.Extensions;
public static class AsPaymentMethod
{
    #region To Model
    public static Expression<Func<PaymentMethod, OutputModel>> Model
    => domain => new()
    {
        Id = domain.Id,
        Name = domain.Account.Name,
        BankAccountNumber = domain.BankAccountNumber,
        Bank = domain.Bank.ToKeyValuePair(),
        DiscountPercentage = domain.DiscountPercentage ?? 0.00M
    };
    public static OutputModel ToModel(this PaymentMethod paymentMethod)
        => Model.Compile()(paymentMethod);
    public static ICollection<OutputModel> ToModels(this ICollection<PaymentMethod> paymentMethods)
        => paymentMethods.Select(p => p.ToModel()).ToList();


    #endregion

    /// <summary>
    /// Only Key is set. Value keeps its default.
    /// </summary>
    public static Expression<Func<PaymentMethod, KeyValuePair>> KeyValuePair
    => g => new()
    {
        Key = g.Id
    };
    public static KeyValuePair ToKeyValuePair(this PaymentMethod paymentMethod)
       => KeyValuePair.Compile()(paymentMethod);
    public static ICollection<KeyValuePair> ToKeyValuePairs(this IEnumerable<PaymentMethod> paymentMethods)
        => paymentMethods.Select(b => b.ToKeyValuePair()).ToList();

    #region Where Deleted

    public static Expression<Func<PaymentMethod, bool>> IgnoreDeleted => p => !p.IsDeleted;
    public static Expression<Func<PaymentMethod, bool>> OnlyDeleted => p => p.IsDeleted;
    /// <summary>
    /// Matches every row, deleted or not.
    /// </summary>
    public static Expression<Func<PaymentMethod, bool>> GetAll => p => p.IsDeleted || !p.IsDeleted;
    #endregion
}
