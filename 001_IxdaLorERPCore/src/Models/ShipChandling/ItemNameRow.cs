/*
 * One row with an item's Guid id, integer item number, name and English name.
 */
using System;

namespace IxdaLor.ERP.Core.Models.ShipChandling
{
    public class ItemNameRow
    {
        public Guid Id { get; set; }

        public int ItemNumber { get; set; }

        public string Name { get; set; }

        public string EnglishName { get; set; }
    }
}
