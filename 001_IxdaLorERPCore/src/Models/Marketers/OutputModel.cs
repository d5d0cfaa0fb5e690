using IxdaLor.ERP.Core.Models.Enums.Marketers;
using System;

namespace IxdaLor.ERP.Core.Models.Marketers
{
    /// <summary>
    /// One row of the marketers list; MarketingArea is the area's name only.
    /// </summary>
    public class OutputModel
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public int Number { get; set; }
        public string PhoneNumber { get; set; }
        public MarketerClassification Classification { get; set; }
        public string MarketingArea { get; set; }
        public bool IsCompletedData { get; set; }
    }
}
