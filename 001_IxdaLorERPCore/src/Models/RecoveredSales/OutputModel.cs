/*
 * Flat list row for a recovered sale, with the account names, user name and date already rendered
 * as strings.
 */
namespace IxdaLor.ERP.Core.Models.RecoveredSales;

public class OutputModel
{
    public Guid Id { get; set; }

    public int Number { get; set; }

    public int SalesInvoiceNumber { get; set; }

    public string? TargetAccount { get; set; }

    public decimal Total { get; set; }

    public decimal PaidValue { get; set; }

    /// <summary>
    /// Date is a string here, unlike the DateTime in the other recovered-sale models, so whoever
    /// fills the row chooses its format.
    /// </summary>
    public string? Date { get; set; }

    public string? UserName { get; set; }

    public string? PaymentAccountName { get; set; }
}
