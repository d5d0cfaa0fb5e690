/*
 * Builds one DataSet named ItemMovementReport holding five empty tables, each shaped for a
 * different report: item movements, order preparation, vouchers, transfer vouchers and item
 * damage. The constructor fills no rows; it only fixes table names, column names and column types,
 * and the code that adds rows must use the same names. Table names within one DataSet must be
 * unique, so adding another table under a name already used here throws during construction.
 */
using System.Data;

namespace IxdaLor.ERP.Wpf.ReportDatasets
{
    /// <summary>
    /// Report data set behind ItemMovementReport.rdlc, PrepareOrderReport.rdlc, VoucherReport.rdlc, TransferVoucherReport.rdlc, ItemDamageReport.rdlc: one table per data source, named as the report names it,
    /// with the columns its report window fills.
    /// </summary>
    public class ItemMovementReport : DataSet
    {
        public ItemMovementReport() : base(nameof(ItemMovementReport))
        {
            // Columns.Add appends in call order, so column ordinals follow these lines, and code
            // that reads by index shifts if a column is inserted above. Quantity is the only
            // numeric column in this table, while Value is text.
            var itemMovementReport = Tables.Add("ItemMovementReport");
            itemMovementReport.Columns.Add("Quantity", typeof(decimal));
            itemMovementReport.Columns.Add("Note", typeof(string));
            itemMovementReport.Columns.Add("Date", typeof(string));
            itemMovementReport.Columns.Add("MeasureUnitName", typeof(string));
            itemMovementReport.Columns.Add("ItemName", typeof(string));
            itemMovementReport.Columns.Add("DateFrom", typeof(string));
            itemMovementReport.Columns.Add("DateTo", typeof(string));
            itemMovementReport.Columns.Add("OperationNumber", typeof(string));
            itemMovementReport.Columns.Add("Value", typeof(string));

            // Every column except ItemName, DateFrom and DateTo is int, so the piece and box
            // counts set on a row must convert to int.
            var prepareOrderReport = Tables.Add("PrepareOrderReport");
            prepareOrderReport.Columns.Add("ItemName", typeof(string));
            prepareOrderReport.Columns.Add("SalesQuantityPiece", typeof(int));
            prepareOrderReport.Columns.Add("SalesSizingBox", typeof(int));
            prepareOrderReport.Columns.Add("AvailableSizingPiece", typeof(int));
            prepareOrderReport.Columns.Add("AvailableSizingBox", typeof(int));
            prepareOrderReport.Columns.Add("DifferenceSizingPiece", typeof(int));
            prepareOrderReport.Columns.Add("DifferenceSizingBox", typeof(int));
            prepareOrderReport.Columns.Add("DateFrom", typeof(string));
            prepareOrderReport.Columns.Add("DateTo", typeof(string));

            // All thirteen columns are strings, including Value, Paid and Balance, so amounts
            // arrive already formatted as text.
            var voucherReport = Tables.Add("VoucherReport");
            voucherReport.Columns.Add("Number", typeof(string));
            voucherReport.Columns.Add("UserName", typeof(string));
            voucherReport.Columns.Add("Value", typeof(string));
            voucherReport.Columns.Add("Note", typeof(string));
            voucherReport.Columns.Add("Paid", typeof(string));
            voucherReport.Columns.Add("PaymentAccount", typeof(string));
            voucherReport.Columns.Add("TargetAccount", typeof(string));
            voucherReport.Columns.Add("Type", typeof(string));
            voucherReport.Columns.Add("Date", typeof(string));
            voucherReport.Columns.Add("Balance", typeof(string));
            voucherReport.Columns.Add("CompanyName", typeof(string));
            voucherReport.Columns.Add("CompanyImagePath", typeof(string));
            voucherReport.Columns.Add("IsCancel", typeof(string));

            // Same columns in the same order as VoucherReport except that CompanyImagePath is
            // absent, leaving twelve.
            var transferVoucherReport = Tables.Add("TransferVoucherReport");
            transferVoucherReport.Columns.Add("Number", typeof(string));
            transferVoucherReport.Columns.Add("UserName", typeof(string));
            transferVoucherReport.Columns.Add("Value", typeof(string));
            transferVoucherReport.Columns.Add("Note", typeof(string));
            transferVoucherReport.Columns.Add("Paid", typeof(string));
            transferVoucherReport.Columns.Add("PaymentAccount", typeof(string));
            transferVoucherReport.Columns.Add("TargetAccount", typeof(string));
            transferVoucherReport.Columns.Add("Type", typeof(string));
            transferVoucherReport.Columns.Add("Date", typeof(string));
            transferVoucherReport.Columns.Add("Balance", typeof(string));
            transferVoucherReport.Columns.Add("CompanyName", typeof(string));
            transferVoucherReport.Columns.Add("IsCancel", typeof(string));

            // Matches, column for column and type for type, the table in the separate
            // ItemDamageReport data set, so a report reading either one sees the same nine fields.
            var itemDamageReport = Tables.Add("ItemDamageReport");
            itemDamageReport.Columns.Add("ItemName", typeof(string));
            itemDamageReport.Columns.Add("SizingPiece", typeof(int));
            itemDamageReport.Columns.Add("SizingBox", typeof(int));
            itemDamageReport.Columns.Add("InventoryName", typeof(string));
            itemDamageReport.Columns.Add("TotalPrice", typeof(decimal));
            itemDamageReport.Columns.Add("Note", typeof(string));
            itemDamageReport.Columns.Add("Date", typeof(string));
            itemDamageReport.Columns.Add("UserName", typeof(string));
            itemDamageReport.Columns.Add("Number", typeof(int));
        }
    }
}
