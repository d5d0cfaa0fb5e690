/*
 * One supplier report row: id, note, operation date and entry date, OperationType, a nullable
 * operation number, and decimal amounts for value, paid, remaining, actual value and total
 * reduction.
 */
using IxdaLor.ERP.Core.Models.Enums.BonodAccount;
using System;

namespace IxdaLor.ERP.Core.Models.Supplier.SupplierReport;

public class OutputModel
{
    public Guid Id { get; set; }

    public string Note { get; set; }

    public decimal Paid { get; set; }

    public DateTime Date { get; set; }

    public DateTime EntryDate { get; set; }

    public decimal Value { get; set; }

    public OperationType OperationType { get; set; }

    public int? OperationNumber { get; set; }

    public decimal Remain { get; set; }

    public decimal ActualValue { get; set; }

    public decimal TotalReduction { get; set; }

}
