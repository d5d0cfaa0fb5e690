/*
 * Key and two allowed values for the adjustment display mode. The default repeats the PerBatch
 * literal instead of referencing DisplayModePerBatch.
 */
namespace IxdaLor.ERP.Core.Constants;

public static class InventoryAdjustmentSettings
{
    public const string DisplayModeKey = "InventoryAdjustment.DisplayMode";
    public const string DisplayModePerBatch = "PerBatch";
    public const string DisplayModePerItem = "PerItem";
    public const string DefaultDisplayMode = "PerBatch";
}
