namespace IxdaLor.ERP.Web.Contracts.Reference;

/// <summary>التاريخ: 16/06/2026. يطابق CurrencyPreload.Currencies.</summary>
public sealed class CurrencyPreload
{
    public List<CurrencyRow> Currencies { get; set; } = new();
}

/// <summary>التاريخ: 16/06/2026. نموذج إضافة/تعديل عملة.</summary>
public sealed class CurrencyForm
{
    public string? Name { get; set; }
    public string? Code { get; set; }
    /// <summary>
    /// Defaults to 1 so a new currency starts at parity rather than at a zero rate.
    /// </summary>
    public decimal ExchangeRate { get; set; } = 1m;
}

/// <summary>One currency row of the preload list.</summary>
public sealed class CurrencyRow
{
    public Guid Id { get; set; }
    public string? Name { get; set; }
    public string? Code { get; set; }
    public decimal ExchangeRate { get; set; }
}
