/*
 * Pairs a Guid id with an English name string.
 */
using System;

namespace IxdaLor.ERP.Core.Models.ShipChandling
{
    public class EnglishNameEdit
    {
        public Guid Id { get; set; }

        public string EnglishName { get; set; }
    }
}
