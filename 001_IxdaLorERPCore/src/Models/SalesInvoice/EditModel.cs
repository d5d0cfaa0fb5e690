/*
 * Edit payload for a sales invoice: the input fields plus its Id and the detail lines removed in
 * this edit.
 */
using IxdaLor.ERP.Core.Models.SalesInvoiceDetail;

namespace IxdaLor.ERP.Core.Models.SalesInvoice;

public class EditModel : InputModel
{
	public Guid Id { get; set; }

	/// <summary>
	/// Redeclares InvoiceDetails with the EditModel element type. This hides the base property, so
	/// code holding the object as InputModel sees the base collection instead.
	/// </summary>
	public ICollection<SalesInvoiceDetail.EditModel> InvoiceDetails { get; set; } = new HashSet<SalesInvoiceDetail.EditModel>();

	public ICollection<SalesInvoiceDetail.EditModel> RemovedDetails { get; set; } = new HashSet<SalesInvoiceDetail.EditModel>();

}
