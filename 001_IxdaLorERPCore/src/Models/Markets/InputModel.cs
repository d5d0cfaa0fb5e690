/*
 * Adds a street id, a required owner name and a classification to the customer InputModel.
 */
using IxdaLor.ERP.Core.Models.Customer;
using IxdaLor.ERP.Core.Models.Enums.Market;
using System;

namespace IxdaLor.ERP.Core.Models.Markets
{
    public class InputModel : Customer.InputModel
    {
        public Guid StreetId { get; set; }
        public string OwnerName { get; set; } = null!;
        public MarketClassification Classification { get; set; }
    }
}
