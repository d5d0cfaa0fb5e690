/*
 * One payment entry: a payment account id and its value.
 */
namespace IxdaLor.ERP.Core.Models.SalesInvoice;

public class PaymentInputModel
{
    public Guid PaymentAccountId { get; set; }

    public decimal Value { get; set; }
}
