/*
 * Projects suppliers to output models. The name and active flag come from the linked account, and
 * a four-level place hierarchy is flattened into country, city, location and street pairs.
 * Separate filters select live, deleted or all suppliers.
 */
using IxdaLor.ERP.Core.Entities;
using IxdaLor.ERP.Core.Extensions.Place;
using IxdaLor.ERP.Core.Models.Supplier;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace IxdaLor.ERP.Core.Extensions;
public static class AsSupplier
{
    #region To Model
    public static Expression<Func<Supplier, OutputModel>> Model
        => s => new OutputModel()
        {
            Id = s.Id,
            Name = s.Account.Name,
            EnglishName = s.EnglishName,
            OwnarName = s.OwnarName,
            Number = s.Number,
            PhoneNumber = s.PhoneNumber,
            SecondPhoneNumber = s.SecondPhoneNumber,
            Classification = s.Classification,
            StartDate = s.StartDate,
            Email = s.Email,
            Note = s.Note,
            IsActive = s.Account.IsActive,
            Country = s.Place.Parent.Parent.Parent.ToKeyValuePair(),
            City = s.Place.Parent.Parent.ToKeyValuePair(),
            Location = s.Place.Parent.ToKeyValuePair(),
            Street = s.Place.ToKeyValuePair()
        };

    public static OutputModel ToModel(this Supplier suplier)
        => Model.Compile()(suplier);
    public static ICollection<OutputModel> ToModels(this IEnumerable<Supplier> suppliers)
        => suppliers.Select(s => s.ToModel()).ToList();


    #endregion
    #region Where Deleted
    public static Expression<Func<Supplier, bool>> IgnoreDeleted => s => !s.IsDeleted;
    public static Expression<Func<Supplier, bool>> OnlyDeleted => s => s.IsDeleted;
    public static Expression<Func<Supplier, bool>> GetAll => s => s.IsDeleted || !s.IsDeleted;
    #endregion
}
