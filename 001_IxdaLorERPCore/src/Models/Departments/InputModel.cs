namespace IxdaLor.ERP.Core.Models.Departments
{
    /// <summary>
    /// Data for creating a branch. The Create flags ask for an inventory, a treasury and a cash
    /// customer to be created along with it.
    /// </summary>
    public class InputModel : IDepartment
    {
        /// <summary>
        /// اسم الفرع/الشجرة (للفرع الأم أو الفرع الفرعي).
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// True means a main branch and false means a sub-branch.
        /// </summary>
        public bool IsMain { get; set; }

        /// <summary>
        /// رقم الفرع الأب.
        /// </summary>
        public string ParentNumber { get; set; }

        /// <summary>
        /// اختياري؛ يُضاف للرقم الأساسي لتكوين رقم الحساب الفرعي.
        /// </summary>
        public string? NumberSuffix { get; set; }


        /// <summary>
        /// إنشاء المخزن/الخزنة/الزبون النقدي عند إنشاء الفرع.
        /// </summary>
        public bool CreateInventory { get; set; }
        public bool CreateTreasury { get; set; }
        public bool CreateCashCustomer { get; set; }

    }
    }
