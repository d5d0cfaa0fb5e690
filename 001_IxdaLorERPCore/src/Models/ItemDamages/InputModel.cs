/*
 * Carries a damage record to save: user, note, date, number, and a list of detail rows that starts
 * empty.
 */
using IxdaLor.ERP.Core.Models.ItemDamageDetils;
using System;
using System.Collections.Generic;

namespace IxdaLor.ERP.Core.Models.ItemDamages
{
    public class InputModel
    {
        public Guid UserId { get; set; }
        public string Note { get; set; }
        public DateTime Date { get; set; }

        public int Number { get; set; }
        public List<IxdaLor.ERP.Core.Models.ItemDamageDetils.InputModel> ItemDamageDetils { get; set; } = new List<IxdaLor.ERP.Core.Models.ItemDamageDetils.InputModel>();
    }
}
