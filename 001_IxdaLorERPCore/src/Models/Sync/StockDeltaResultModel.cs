/*
 * One delta batch with its items, a Cursor string that defaults to empty, and HasMore and
 * BaselineRequired flags.
 */
using System.Collections.Generic;

namespace IxdaLor.ERP.Core.Models.Sync;

public class StockDeltaResultModel
{
    public ICollection<StockDeltaItemModel> Items { get; set; } = new List<StockDeltaItemModel>();

    public string Cursor { get; set; } = string.Empty;

    public bool HasMore { get; set; }

    public bool BaselineRequired { get; set; }
}
