namespace IxdaLor.ERP.Web.Contracts.Reference;

/// <summary>
/// التاريخ: 2026-05-03 — DTOs المكوّنات المشتركة.
/// الخطر المتوقع: PlaceType رقم (1=بلد,2=مدينة,3=منطقة,4=شارع).
/// </summary>
public sealed class PlaceRow
{
    public Guid Id { get; set; }
    public string Name { get; set; } = string.Empty;
    public Guid? ParentPlaceId { get; set; }
    /// <summary>
    /// A numeric level: 1 country, 2 city, 3 area, 4 street. ParentPlaceId points one level up.
    /// </summary>
    public int PlaceType { get; set; }
}

/// <summary>التاريخ: 16/06/2026. صف باسم ومعرّف.</summary>
public sealed class NameRow
{
    public Guid Id { get; set; }
    public string Name { get; set; } = string.Empty;
}

/// <summary>
/// التاريخ: 2026-06-13 — نموذج الاسم للأماكن.
/// </summary>
public sealed class NameForm
{
    public string? Name { get; set; }
}
