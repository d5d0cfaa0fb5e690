/*
 * Represents an application user with a number, stored password, group, department, optional email
 * and inverse collections for the documents, sessions and logs tied to the user.
 * ResetPasswordToTemporary stores a temporary value and sets MustChangePassword, and
 * ChangePassword stores a new value and clears it, so the flag tracks that cycle. The public
 * Password setter and both Modify overloads replace the password without touching the flag. Delete
 * only sets IsDelete, which no method here checks.
 */
using IxdaLor.ERP.Core.Domains.Departments;
using IxdaLor.ERP.Core.Entities.AccountingComponent.BonodAccount;
using IxdaLor.ERP.Core.Entities.InventoryMovements;
using IxdaLor.ERP.Core.Entities.ItemDamages;
using IxdaLor.ERP.Core.Entities.PurchaseInvoices;
using IxdaLor.ERP.Core.Entities.RecoveredPurchases;
using IxdaLor.ERP.Core.Entities.RecoveredSales;
using IxdaLor.ERP.Core.Entities.SalesInvoices;
using IxdaLor.ERP.Core.Entities.Sessions;
using IxdaLor.ERP.Core.Entities.TransferVouchers;
using IxdaLor.ERP.Core.Entities.UserLogs;
using IxdaLor.ERP.Core.Entities.Vouchers;
using System;
using System.Collections.Generic;

namespace IxdaLor.ERP.Core.Entities
{
    public class User : AggregateRoot
    {
        public ICollection<PurchaseInvoice> PurchaseInvoice { get; private set; } = new HashSet<PurchaseInvoice>();
        public ICollection<Voucher> Vouchers { get; private set; } = new HashSet<Voucher>();
        public ICollection<TransferVoucher> TransferVouchers { get; private set; } = new HashSet<TransferVoucher>();
        public ICollection<SalesInvoice> SalesInvoices { get; private set; } = new HashSet<SalesInvoice>();
        public ICollection<RecoveredPurchase> RecoveredPurchases { get; private set; } = new HashSet<RecoveredPurchase>();
        public ICollection<RecoveredSale> RecoveredSales { get; private set; } = new HashSet<RecoveredSale>();
        public ICollection<InventoryMovement> InventoryMovements { get; private set; } = new HashSet<InventoryMovement>();
        public ICollection<ItemDamage> ItemDamages { get; private set; } = new HashSet<ItemDamage>();
        public ICollection<UserLog> UserLogs { get; private set; } = new HashSet<UserLog>();
        public ICollection<Session> Sessions { get; private set; } = new HashSet<Session>();
        public ICollection<AccountDetail> AccountDetails { get; private set; } = new HashSet<AccountDetail>();

        /// <summary>
        /// Id is not assigned here, Email stays null and MustChangePassword false; no argument is
        /// validated.
        /// </summary>
        public User(string name, int number, string password, Group group, Department department)
        {
            Name = name;
            Number = number;
            Password = password;
            Group = group;
            IsDelete = false;
            Department = department;
        }

        private User()
        {
        }

        public Guid Id { get; private set; }
        public string Name { get; private set; }
        public int Number { get; private set; }
        /// <summary>
        /// The public setter lets outside code replace the password directly; nothing in this class
        /// hashes or checks it.
        /// </summary>
        public string Password { get; set; }

        /// <summary>
        /// البريد الإلكتروني المرتبط بالمستخدم (اختياري).
        /// </summary>
        public string? Email { get; private set; }

        /// <summary>
        /// عند true يُجبر المستخدم على تعيين كلمة مرور جديدة في الدخول التالي.
        /// يُضبط true بعد "نسيت كلمة المرور" (كلمة مؤقتة) ويُمسح عند تغيير كلمة المرور.
        /// </summary>
        public bool MustChangePassword { get; private set; }

        public Guid GroupId { get; private set; }
        public Group Group { get; private set; }
        public bool IsDelete { get; private set; }
        public Guid? DepartmentId { get; private set; }
        public Department? Department { get; private set; }

        /// <summary>
        /// Replaces name, number, password, group and department together; Email,
        /// MustChangePassword and IsDelete are left unchanged.
        /// </summary>
        public void Modify(string name, int number, string password, Group group, Department department)
        {
            Name = name;
            Number = number;
            Password = password;
            Group = group;
            Department = department;
        }

        public void Modify(string password)
        {
            Password = password;
        }

        public void SetEmail(string? email)
        {
            // Null, empty or whitespace-only input stores null; any other value is stored with
            // surrounding spaces trimmed, so " x " becomes "x".
            Email = string.IsNullOrWhiteSpace(email) ? null : email.Trim();
        }

        public void ResetPasswordToTemporary(string temporaryPasswordHash)
        {
            Password = temporaryPasswordHash;
            MustChangePassword = true;
        }

        /// <summary>
        /// Clearing the flag here ends the forced change started by ResetPasswordToTemporary;
        /// Modify(string) would set the password but leave the flag true.
        /// </summary>
        public void ChangePassword(string passwordHash)
        {
            Password = passwordHash;
            MustChangePassword = false;
        }

        public void Delete()
        {
            IsDelete = true;
        }
        /// <summary>
        /// Sets only the navigation; DepartmentId is not written here, and neither IsDelete nor a
        /// null argument is checked.
        /// </summary>
        public void ModifyDepartment(Department mainDepartment)
        {
            Department = mainDepartment;
        }
    }
}
