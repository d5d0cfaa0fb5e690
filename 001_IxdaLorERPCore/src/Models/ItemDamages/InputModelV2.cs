/*
 * Carries a damage record with a single detail row in place of a list, and with no date.
 */
using IxdaLor.ERP.Core.Models.ItemDamageDetils;
using System;

namespace IxdaLor.ERP.Core.Models.ItemDamages;
public class InputModelV2
{
    public Guid UserId { get; set; }
    public string Note { get; set; }
    public int Number { get; set; }
    public IxdaLor.ERP.Core.Models.ItemDamageDetils.InputModel ItemDamageDetil { get; set; }
}
