/*
 * Reports a bulk item import: the rows counted, one counter per skip reason, and the skipped rows
 * themselves.
 */
using System.Collections.Generic;

namespace IxdaLor.ERP.Core.Models.ItemComponent.Item;

public class AddRangeOutPutModel
{
    public int CountRow;
    public int SkippedDuplicateName;
    public int SkippedDuplicateMeasureUnit;
    public int SkippedDuplicateBarcodeWithinItem;
    public int SkippedValidationFailed;
    public int SkippedCategoryNotFound;
    /// <summary>
    /// Computed again on each read from the five counters, for example 2 + 1 + 0 + 3 + 1 = 7.
    /// </summary>
    public int TotalSkipped => SkippedDuplicateName + SkippedDuplicateMeasureUnit + SkippedDuplicateBarcodeWithinItem + SkippedValidationFailed + SkippedCategoryNotFound;
    public List<SkippedImportRowModel> SkippedRows { get; set; } = new List<SkippedImportRowModel>();
}
