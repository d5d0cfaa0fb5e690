/*
 * Claims menu shapes: a supplier filter, an input with date, hour window and value, and an output
 * adding id and number.
 */
using System;

namespace IxdaLor.ERP.Core.Models.ClaimsMenus;

public class FilterModel
{
    public string SupplierNumberOrName { get; set; }
    public int SupplierInvoiceNumber { get; set; }
}

public class InputModel : IClaimsMenu
{
    public DateTime Date { get; set; }
    /// <summary>
    /// FromHour and ToHour are TimeSpan values beside Date; nothing here checks that FromHour comes
    /// before ToHour.
    /// </summary>
    public TimeSpan FromHour { get; set; }
    public TimeSpan ToHour { get; set; }
    public decimal Value { get; set; }
}

/// <summary>
/// OutputModel implements IClaimsMenu on its own rather than inheriting InputModel, so a new field
/// must be added to both.
/// </summary>
public class OutputModel : IClaimsMenu
{
    public Guid   Id        { get; set; }
    public int    Number    { get; set; }
    public DateTime Date    { get; set; }
    public TimeSpan FromHour { get; set; }
    public TimeSpan ToHour   { get; set; }
    public decimal  Value    { get; set; }
}
