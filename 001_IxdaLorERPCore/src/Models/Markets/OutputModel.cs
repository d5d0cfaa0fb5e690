/*
 * Defines a market listing row with number, name, owner, classification, phone and an
 * IsCompletedData flag, and it does not inherit InputModel.
 */
using IxdaLor.ERP.Core.Models.Enums.Market;
using IxdaLor.ERP.Core.Shared;
using System;

namespace IxdaLor.ERP.Core.Models.Markets
{
    public class OutputModel
    {
        public Guid Id { get; set; }
        public int Number { get; set; }
        public string Name { get; set; } = null!;
        public string OwnerName { get; set; } = null!;
        public MarketClassification Classification { get; set; }
        public string PhoneNumber { get; set; } = null!;
        public bool IsCompletedData { get; set; }
    }
}
