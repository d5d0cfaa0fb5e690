/*
 * Records an operation type and number together with a first-period productions value, optionally
 * scoped to a department.
 */
using IxdaLor.ERP.Core.Models.Enums.BonodAccount;

namespace IxdaLor.ERP.Core.Entities.InventoryDetailAccountingHistories;

public class InventoryDetailAccountingHistory
{
    private InventoryDetailAccountingHistory() { }
    /// <summary>
    /// Date is not assigned here, and no method of the class sets it, so a new instance holds
    /// default(DateTime).
    /// </summary>
    public InventoryDetailAccountingHistory(OperationType operationType, int operationNumber, decimal firstPeriodProductionsValue)
    {
        OperationType = operationType;
        OperationNumber = operationNumber;
        FirstPeriodProductionsValue = firstPeriodProductionsValue;
    }
    public int Id { get; private set; }
    public OperationType OperationType { get; private set; } 
    public int OperationNumber { get; private set; }
    public decimal FirstPeriodProductionsValue { get; private set; }
    public DateTime Date { get; private set; }
    public Guid? DepartmentId { get; private set; }
    public Domains.Departments.Department Department { get; private set; }
    public void SetDepartmentId(Guid departmentId) => DepartmentId = departmentId;
}
