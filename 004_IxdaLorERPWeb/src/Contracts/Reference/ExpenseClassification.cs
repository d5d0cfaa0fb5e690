/*
 * Byte-backed expense categories numbered from 1, leaving 0 without a name.
 */
namespace IxdaLor.ERP.Web.Contracts.Reference;

public enum ExpenseClassification : byte
{
    GeneralExpenses = 1,
    ShippingExpenses = 2
}
