/*
 * Sales-line input extended with the Id of an existing invoice line.
 */
namespace IxdaLor.ERP.Core.Models.SalesInvoiceDetail;

public class EditModel : InputModel
{
    public Guid Id { get; set; }
}
