/*
 * Maps supplier output models field by field into supplier grid rows, one row per model. Names,
 * owner, numbers, phones, classification, email, active flag, start date, note and address parts
 * are copied unchanged.
 */
using IxdaLor.ERP.Core.Models.Supplier;
using IxdaLor.ERP.Wpf.ViewModel.Supplier;

namespace IxdaLor.ERP.Wpf.Extentions.Supplier;

public static class SupplierExtentions
{
    public static SupplierGridRow ToGridRow(this OutputModel model)
    {
        return new SupplierGridRow
        {
            Id = model.Id,
            Name = model.Name,
            EnglishName = model.EnglishName,
            OwnarName = model.OwnarName,
            Number = model.Number,
            PhoneNumber = model.PhoneNumber,
            SecondPhoneNumber = model.SecondPhoneNumber,
            Classification = model.Classification,
            Email = model.Email,
            IsActive = model.IsActive,
            StartDate = model.StartDate,
            Note = model.Note,
            Country = model.Country,
            City = model.City,
            Location = model.Location,
            Street = model.Street,
        };
    }

    /// <summary>
    /// Select is deferred; each enumeration of the result calls ToGridRow again and creates fresh
    /// row objects.
    /// </summary>
    public static IEnumerable<SupplierGridRow> ToGridRows(this IEnumerable<OutputModel> items)
    {
        return items.Select(i => i.ToGridRow());
    }
}
