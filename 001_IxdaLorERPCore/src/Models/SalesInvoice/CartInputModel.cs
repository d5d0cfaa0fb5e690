/*
 * Cart types. CartInputModel carries item, unit and quantity lines with an optional note and
 * ClientRequestId. CartResultModel returns an Id, a number, priced lines, a total and a Duplicate
 * flag. CartStatusModel reports an Id, a number, a certified flag and a total.
 */
namespace IxdaLor.ERP.Core.Models.SalesInvoice;

public class CartInputModel
{
    /// <summary>
    /// Starts empty; the type itself places no minimum on the number of lines.
    /// </summary>
    public ICollection<CartLineInputModel> Lines { get; set; } = new List<CartLineInputModel>();
    public string? Note { get; set; }
    /// <summary>
    /// Optional caller-supplied string; null is allowed.
    /// </summary>
    public string? ClientRequestId { get; set; }
}

public class CartLineInputModel
{
    public Guid ItemId { get; set; }
    public Guid MeasureUnitId { get; set; }
    public decimal Quantity { get; set; }
}

public class CartResultModel
{
    public int Number { get; set; }
    public Guid Id { get; set; }
    public ICollection<CartResultLineModel> Lines { get; set; } = new List<CartResultLineModel>();
    public decimal Total { get; set; }
    public bool Duplicate { get; set; }
}

/// <summary>
/// Input lines carry no price; the price and line total appear only on this result side.
/// </summary>
public class CartResultLineModel
{
    public Guid ItemId { get; set; }
    public Guid MeasureUnitId { get; set; }
    public decimal Quantity { get; set; }
    public decimal Price { get; set; }
    public decimal Total { get; set; }
}

public class CartStatusModel
{
    public Guid Id { get; set; }
    public int Number { get; set; }
    public bool IsCertified { get; set; }
    public decimal Total { get; set; }
}
