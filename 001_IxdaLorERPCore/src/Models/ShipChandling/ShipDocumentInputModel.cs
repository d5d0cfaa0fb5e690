/*
 * Ship chandling data for a document: optional ship, port and currency ids, exchange rate and bank
 * reference, with one clear flag for each id.
 */
namespace IxdaLor.ERP.Core.Models.ShipChandling;

public class ShipDocumentInputModel
{
    public bool ClearShip { get; set; }
    public bool ClearPort { get; set; }
    public bool ClearCurrency { get; set; }
    /// <summary>
    /// A null id and a set clear flag are separate inputs, so the two cases can be told apart.
    /// </summary>
    public Guid? ShipId { get; set; }
    public Guid? PortId { get; set; }
    public Guid? CurrencyId { get; set; }
    public decimal? ExchangeRate { get; set; }
    public string? BankReference { get; set; }
}
