/*
 * Supplies a Namber value and inventory pairs for a damage record form.
 */
using IxdaLor.ERP.Core.Shared;
using System.Collections.Generic;

namespace IxdaLor.ERP.Core.Models.ItemDamages;
public class PreloadModel
{
    public int Namber { get; set; }
    public List<KeyValuePair> Inventorys { get; set; } = new List<KeyValuePair>();

}
