/*
 * One stock movement of an item measure unit. It records the quantity, value, counterpart account
 * name, movement type and operation number. The department, inventory, source line and
 * before/after balances are optional and are set through separate setters. Date stays at its
 * default until SetDate or the first Modfiy sets it, and nothing shown sets CreatedAt. The two
 * Modfiy overloads compute Value with opposite signs.
 */
using IxdaLor.ERP.Core.Domains.Departments;
using IxdaLor.ERP.Core.Entities.ItemComponent;
using IxdaLor.ERP.Core.Models.Enum.ItemMovements;
using System;

namespace IxdaLor.ERP.Core.Entities.ItemComponent.ItemMovements
{
    public class ItemMovement
    {
        private ItemMovement() { }


        public ItemMovement(ItemMeasureUnit itemMeasureUnit, decimal quantity,string targetAccountName, ItemMovementType itemMovementType, int operationNumber, decimal value, Guid departmentId)
        {
            ItemMeasureUnit = itemMeasureUnit;
            Quantity = quantity;
            TargetAccountName = targetAccountName;
            ItemMovementType = itemMovementType;
            OperationNumber = operationNumber;
            Value = value;
            // The constructor stores departmentId even when it is Guid.Empty, and so does
            // SetDepartmentId. Only SetSourceDetailId turns Empty into null.
            DepartmentId = departmentId;
        }
        public Guid Id { get; private set; }
        public Guid ItemMeasureUnitId { get; private set; }
        public ItemMeasureUnit ItemMeasureUnit { get; private set; }

        public decimal Quantity { get; private set; }
        public string TargetAccountName { get; private set; }

        public ItemMovementType ItemMovementType { get; private set; }
        public int OperationNumber { get; private set; }
        public decimal Value { get; private set; }
        public DateTime Date { get; private set; }
        public DateTime? CreatedAt { get; private set; }

        /// <summary>Balance before the movement</summary>
        public decimal? QuantityBefore { get; private set; }

        /// <summary>Balance after the movement</summary>
        public decimal? QuantityAfter { get; private set; }
        public Guid? DepartmentId { get; private set; }
        public Department? Department { get; private set; }

        /// <summary>Source line Id (PurchaseInvoiceDetail, SalesInvoiceDetail, OutgoingShipmentDetail, etc.)</summary>
        public Guid? SourceDetailId { get; private set; }
        /// <summary>
        /// Both null and Guid.Empty become null, so an empty Guid never counts as a real source
        /// line.
        /// </summary>
        public void SetSourceDetailId(Guid? sourceDetailId) =>
            SourceDetailId = (sourceDetailId == null || sourceDetailId == Guid.Empty) ? null : sourceDetailId;
        public Guid? InventoryId { get; private set; }

        public void SetDepartmentId(Guid departmentId) => DepartmentId = departmentId;
        public void SetInventoryId(Guid inventoryId) => InventoryId = inventoryId;
        public void SetDate(DateTime date) => Date = date;

        /// <summary>
        /// Stores both balances as given. Nothing checks them against Quantity, so before 10 and
        /// after 7 for a quantity of 3 is the caller's responsibility.
        /// </summary>
        public void SetBalances(decimal before, decimal after)
        {
            QuantityBefore = before;
            QuantityAfter = after;
        }
        public void Modfiy(ItemMeasureUnit itemMeasureUnit, decimal quantity, string targetAccountName, DateTime date, ItemMovementType itemMovementType, int operationNumber, decimal price)
        {
            ItemMeasureUnit = itemMeasureUnit;
            Quantity = quantity;
            TargetAccountName = targetAccountName;
            Date = date;
            ItemMovementType = itemMovementType;
            OperationNumber = operationNumber;
            // Value is the negated line total: price 4 and quantity 5 give -20. DepartmentId,
            // InventoryId, SourceDetailId and the balances keep their earlier values.
            Value = price * quantity * -1;
        }
        /// <summary>
        /// دالة لتحديث حركة تم إرجاعها بسبب التعديل
        /// </summary>
        /// <param name="itemMeasureUnitId"> وحدة القياس</param>
        /// <param name="quantity">الكمية</param>
        /// <param name="targetAccountName">اسم الحساب بالمقابل</param>
        public void Modfiy(Guid itemMeasureUnitId, decimal quantity, decimal price ,string targetAccountName)
        {
            // Sets only the foreign key; the ItemMeasureUnit navigation keeps its old object until
            // it is reloaded.
            ItemMeasureUnitId = itemMeasureUnitId;
            Quantity = quantity;
            // Value stays positive here: quantity 5 at price 4 gives 20, the opposite sign of the
            // other overload.
            Value = quantity * price;
            TargetAccountName = targetAccountName;
        }
    }
}
