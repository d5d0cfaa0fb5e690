/*
 * One payment row of an invoice event, copied from an entry in the invoice's Payments, with
 * PaymentId taken from the entry's Id.
 */
using System;

namespace IxdaLor.ERP.Application.Dtos.Send.SalesInvoices.V1
{
    public class SalesInvoicePaymentDto
    {
        public Guid PaymentId { get; set; }
        public Guid PaymentAccountId { get; set; }
        public decimal Value { get; set; }
    }
}
