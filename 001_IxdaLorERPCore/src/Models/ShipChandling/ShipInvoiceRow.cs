/*
 * List row for a ship chandling sales invoice. It holds customer, ship, port and currency data and
 * the customer's invoice language, plus a label for its stage.
 */
using IxdaLor.ERP.Core.Models.Enum;
using IxdaLor.ERP.Core.Resources;

namespace IxdaLor.ERP.Core.Models.ShipChandling;

public class ShipInvoiceRow
{
    public Guid Id { get; set; }
    public int Number { get; set; }
    public DateTime Date { get; set; }
    public bool IsCertified { get; set; }
    public decimal NetValue { get; set; }
    public string? CustomerName { get; set; }

    // Ship chandling fields
    public Guid? ShipId { get; set; }
    public string? ShipName { get; set; }
    public Guid? PortId { get; set; }
    public string? PortName { get; set; }
    public Guid? CurrencyId { get; set; }
    public string? CurrencyName { get; set; }
    /// <summary>
    /// ExchangeRate and CustomerInvoiceLanguage are nullable, so an unset value differs from any
    /// real one.
    /// </summary>
    public decimal? ExchangeRate { get; set; }
    public string? BankReference { get; set; }
    public DocumentLanguage? CustomerInvoiceLanguage { get; set; }

    /// <summary>
    /// Chosen from the Titles resources: certified rows show SalesInvoiceStageFinal and the others
    /// show SalesInvoiceStageProforma.
    /// </summary>
    public string StateText => IsCertified ? Titles.SalesInvoiceStageFinal : Titles.SalesInvoiceStageProforma;
}
