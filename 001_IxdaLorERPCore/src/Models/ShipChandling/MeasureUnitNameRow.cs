using System;

namespace IxdaLor.ERP.Core.Models.ShipChandling
{
    /// <summary>
    /// Measure unit row for editing English names, showing both names.
    /// </summary>
    public class MeasureUnitNameRow
    {
        public Guid Id { get; set; }

        public string Name { get; set; }

        public string EnglishName { get; set; }
    }
}
