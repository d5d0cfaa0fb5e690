/*
 * Adds a street, marketing area, optional card and passport numbers and a classification on top of
 * the customer InputModel's fields.
 */
using IxdaLor.ERP.Core.Models.Customer;
using IxdaLor.ERP.Core.Models.Enums.Marketers;
using System;

namespace IxdaLor.ERP.Core.Models.Marketers
{
    public class InputModel : Customer.InputModel
    {
        public Guid StreetId { get; set; }
        public Guid MarketingAreaId { get; set; }
        public string? CardNumber { get; set; }
        public string? PassportNumber { get; set; }
        public MarketerClassification Classification { get; set; }
    }
}
