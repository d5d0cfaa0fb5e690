/*
 * Aggregate for one damage entry, holding its detail lines, user, note, number, a running total
 * price and a state. The constructor fills these values, while Id, Date and CreatedAt are left
 * unset here. After construction, TotalPrice changes only by deltas through AddToTotalPrice, and
 * DepartmentId is attached separately through SetDepartmentId.
 */
using IxdaLor.ERP.Core.Domains.Departments;
using IxdaLor.ERP.Core.Entities;
using IxdaLor.ERP.Core.Entities.InventoryDetails;
using IxdaLor.ERP.Core.Entities.ItemDamageDetails;
using IxdaLor.ERP.Core.Models.Enums.ItemDamages;

namespace IxdaLor.ERP.Core.Entities.ItemDamages
{

    public class ItemDamage : AggregateRoot
    {
        public ICollection<ItemDamageDetail> ItemDamageDetails { get; set; } = new HashSet<ItemDamageDetail>();

        private ItemDamage() { } // Required for EF Core
        public ItemDamage(User user, string note, int number, ICollection<ItemDamageDetail> itemDamageDetails, decimal totalPrice, DamageState damageState)
        {
            User = user;
            Note = note;
            Number = number;
            // Keeps the caller's collection itself in place of the default empty set, so later
            // changes through either reference affect both.
            ItemDamageDetails = itemDamageDetails;
            TotalPrice = totalPrice;
            DamageState = damageState;
        }

        public Guid Id { get; private set; }
        public Guid UserId { get; private set; }
        public User User { get; private set; } = default!;
        public DateTime Date { get; private set; }
        public string Note { get; private set; }
        public int Number { get; private set; }
        public decimal TotalPrice { get; private set; }
        /// <summary>
        /// Unlike the other properties, this one has a public setter and can be changed from
        /// outside without a method.
        /// </summary>
        public DamageState DamageState { get; set; }
        public DateTime? CreatedAt { get; private set; }

        // Department
        public Guid? DepartmentId { get; private set; }
        public Department? Department { get; private set; } = default!;

        /// <summary>
        /// Sets only the key; the Department navigation is not touched here.
        /// </summary>
        public void SetDepartmentId(Guid departmentId)
        {
            DepartmentId = departmentId;
        }

        /// <summary>
        /// Adds (or subtracts) an amount to the total price.
        /// </summary>
        public void AddToTotalPrice(decimal delta) => TotalPrice += delta;
    }
}
