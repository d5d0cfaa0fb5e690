using LinqKit;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using IxdaLor.ERP.Application.Contracts.Services;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Domains.Departments;
using IxdaLor.ERP.Core.Domains.Settings;
using IxdaLor.ERP.Core.Entities;
using IxdaLor.ERP.Core.Entities.AccountingComponent.BonodAccount;
using IxdaLor.ERP.Core.Entities.Expenses;
using IxdaLor.ERP.Core.Models.Enums;
using IxdaLor.ERP.Infrastructure.Services;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Models.Enums.BonodAccount;
using IxdaLor.ERP.Resource;

using Account = IxdaLor.ERP.Core.Entities.AccountingComponent.BonodAccount.Account;

namespace IxdaLor.ERP.Infrastructure.Seeders
{
    /// <summary>
    /// Main seeder class responsible for initializing database with required system data.
    /// </summary>
    public partial class Seeder
    {
        /// <summary>
        /// Seeds the transportation expense account (40200001) as an Expense entity
        /// for use in sales/purchase invoice transportation costs.
        /// </summary>
        public async Task SeedTransportationExpensesAsync(ERPDbContext context)
        {
            var transportExpense = await context.Expenses
                .Include(e => e.Account)
                .FirstOrDefaultAsync(e => e.Account.Number == AccountsNumbers.TransportationExpenses);

            // The expense is found through its account number, so re-running never adds a second
            // transport expense for the same account.
            if (transportExpense is null)
            {
                var transportAccount = await context.Accounts
                    .FirstOrDefaultAsync(a => a.Number == AccountsNumbers.TransportationExpenses);

                // If account 40200001 does not exist yet, nothing is seeded; the method must run
                // after the accounts are created to have any effect.
                if (transportAccount is not null)
                {
                    transportExpense = new Expense(
                        Core.Models.Enums.ExpenseClassifications.Classification.ShippingExpenses, 
                        transportAccount);
                    
                    await context.Expenses.AddAsync(transportExpense);
                    await context.SaveChangesAsync();
                }
            }
        }

        /// <summary>
        /// Seeds base permissions if they don't exist in the database.
        /// </summary>
        public async Task SeedPermissionsAsync(ERPDbContext context)
        {
            var permissions = GetPermissions();
            foreach (var permission in permissions)
            {
                // Each permission is checked by name one query at a time, so duplicate names from
                // GetPermissions would both pass the check in the same run.
                var exists = await context.Permissions.AnyAsync(p => p.Name == permission.Name);
                if (!exists)
                {
                    await context.Permissions.AddAsync(permission);
                }
            }

            // A single save covers every new permission; a failure here stores none of them.
            await context.SaveChangesAsync();
        }

        /// <summary>
        /// Seeds the main system group with all permissions.
        /// </summary>
        public async Task SeedGroupAsync(ERPDbContext context)
        {
            // This reads from the instance field _context rather than the context parameter, so a
            // permission added in the other context and not yet saved is not picked up.
            var permissions = await _context.Permissions
                .ToListAsync();

            var groupPermissions = new List<GroupPermission>();

            foreach (var permission in permissions)
            {
                groupPermissions.Add(new GroupPermission(permission));
            }

            var mainGroup = await context.Groups
                .Include(g => g.Permissions)
                .FirstOrDefaultAsync(g => g.Name == "مجموعة النظام");

            if (mainGroup is null)
            {
                await context.Groups.AddAsync(
                    new Group("مجموعة النظام", groupPermissions));
            }
            else
            {
                // An existing group is rewritten with the full current permission list, so
                // permissions added since the last run reach it as well.
                mainGroup.Modify(groupPermissions);
            }

            await context.SaveChangesAsync();
        }

        /// <summary>
        /// Seeds the main department if it doesn't exist, or marks an existing
        /// department as main when none is.
        /// </summary>
        public async Task SeedDepartmentAsync(ERPDbContext context)
        {
            var hasAny = await context.Departments.IgnoreQueryFilters().AnyAsync();
            if (!hasAny)
            {
                var mainDept = new Department(
                    new Guid("0dc0551c-96f4-434e-956c-08d86ef29811"),
                    "الادارة الرئيسية",
                    "01",
                    true);
                await context.Departments.AddAsync(mainDept);
                
                // Seed branch defaults for the main department
                await new BranchDefaultsSeeder(context).SeedForDepartmentAsync(
                    mainDept,
                    new BranchDefaultOptions(false, false, true));
                
                await context.SaveChangesAsync();
                return;
            }

            // From here on departments exist; nothing is added, at most one existing row is
            // promoted to main, and the method returns early once any row is already main.
            var anyMain = await context.Departments.IgnoreQueryFilters().AnyAsync(d => d.IsMain);
            if (anyMain)
            {
                return;
            }

            var preferred = await context.Departments.IgnoreQueryFilters()
                .FirstOrDefaultAsync(d => d.Id == new Guid("0dc0551c-96f4-434e-956c-08d86ef29811"));
            if (preferred is not null)
            {
                preferred.SetIsMain(true);
            }
            else
            {
                // Ordering by Id makes the fallback choice repeatable across runs; FirstAsync
                // cannot fail here because the table was shown to be non-empty above.
                var first = await context.Departments.IgnoreQueryFilters().OrderBy(d => d.Id).FirstAsync();
                first.SetIsMain(true);
            }

            await context.SaveChangesAsync();
        }

        /// <summary>
        /// Gets the main department ID, or returns the default constant if not found.
        /// </summary>
        public static async Task<Guid> GetMainDepartmentIdAsync(ERPDbContext context)
        {
            var mainDept = await context.Departments.IgnoreQueryFilters().FirstOrDefaultAsync(d => d.IsMain);
            // When no department is flagged main, this returns the fixed main-department id even
            // if no such row exists, so callers must still check the lookup result.
            return mainDept?.Id ?? new Guid("0dc0551c-96f4-434e-956c-08d86ef29811");
        }

        /// <summary>
        /// Seeds the initial system user with hashed password.
        /// </summary>
        public async Task SeedUserAsync(ERPDbContext context)
        {
            var group = await context.Groups.FirstOrDefaultAsync(
                g => g.Name == "مجموعة النظام");

            var mainDepartmentId = await GetMainDepartmentIdAsync(context);
            // This lookup keeps the default query filters, unlike the id lookup above, so a main
            // department hidden by a filter leads to the exception below.
            var mainDepartment = await context.Departments.FirstOrDefaultAsync(d => d.Id == mainDepartmentId);

            if (mainDepartment is not null)
            {
                // The first user is created only on an empty Users table, query filters ignored,
                // so soft-hidden users also block re-creating it on later runs.
                if (!await context.Users.IgnoreQueryFilters().AnyAsync())
                {
                    // Source: SystemUser:InitialPassword configuration key. If unset,
                    // fall back to the well-known default.
                    var initialPassword = _configuration?["SystemUser:InitialPassword"];
                    if (string.IsNullOrWhiteSpace(initialPassword))
                    {
                        // An unset or blank setting falls back to the shared default, which
                        // HashPlaintextPasswordsAsync also treats as temporary.
                        initialPassword = WellKnownDefaultPassword;
                    }

                    var hashedPassword = PasswordHasher.Hash(initialPassword.Trim());

                    var user = new User(
                        "مستخدم النظام",
                        1,
                        hashedPassword,
                        group!,
                        mainDepartment);

                    // Mark password as temporary — forces change on first login.
                    user.ResetPasswordToTemporary(hashedPassword);

                    await context.Users.AddAsync(user);
                    await context.SaveChangesAsync();
                }
                else
                {
                    // Backfill: assign users without a department to the main department.
                    var usersWithoutDepartment = context.Users
                        .IgnoreQueryFilters()
                        .Where(u => u.DepartmentId == null);
                    var users = await usersWithoutDepartment.ToListAsync();
                    foreach (var user in users)
                    {
                        user.ModifyDepartment(mainDepartment);
                    }
                    await context.SaveChangesAsync();
                }
            }
            else
            {
                // Thrown before any password hashing, so a database without a usable main
                // department gets neither a first user nor migrated passwords.
                throw new Exception("mainDepartment is null");
            }

            // Hash any plaintext passwords already in the database.
            await HashPlaintextPasswordsAsync(context);
        }

        /// <summary>
        /// Hashes plaintext passwords of all users (query filters ignored).
        /// A password equal to the well-known default is stored as a temporary password.
        /// </summary>
        private static async Task HashPlaintextPasswordsAsync(ERPDbContext context)
        {
            var users = await context.Users.IgnoreQueryFilters().ToListAsync();
            int migratedCount = 0;

            foreach (var user in users)
            {
                // Only hash if not already hashed (e.g., plaintext legacy passwords)
                if (!string.IsNullOrWhiteSpace(user.Password) && !PasswordHasher.IsHashed(user.Password))
                {
                    // Trimming matches the trim used when the first user is created, so a default
                    // stored with surrounding spaces still becomes temporary.
                    var plain = user.Password.Trim();
                    
                    if (plain == WellKnownDefaultPassword)
                    {
                        // Hash the well-known default and mark it as temporary
                        user.ResetPasswordToTemporary(PasswordHasher.Hash(plain));
                    }
                    else
                    {
                        var hashed = PasswordHasher.Hash(plain);
                        user.Modify(hashed);
                    }
                    migratedCount++;
                }
            }

            // SaveChanges is skipped when nothing changed, avoiding an empty round trip on every
            // start-up.
            if (migratedCount > 0)
            {
                await context.SaveChangesAsync();
            }
        }

        /// <summary>
        /// Seeds initial accounts trees data (levels 1-3).
        /// </summary>
        public async Task SeedAccountsTreesAsync(ERPDbContext context)
        {
            var firstAccountsTrees = GetFirstLevelAccountsTree();
            
            foreach (var accountTree in firstAccountsTrees)
            {
                // A row matching either the number or the name counts as present, so a renamed or
                // renumbered existing node is not added a second time.
                var exists = await context.AccountsTrees.AnyAsync(
                    a => a.Number == accountTree.Number || a.Name == accountTree.Name);

                if (!exists)
                {
                    await context.AccountsTrees.AddAsync(accountTree);
                }
            }

            await context.SaveChangesAsync();
            
            // The second and third levels are built only after the previous level is saved, since
            // their builders receive the context and read the rows saved just before.
            var secondAccountsTrees = GetSecondLevelAccountsTree(context);

            foreach (var accountTree in secondAccountsTrees)
            {
                var exists = await context.AccountsTrees.AnyAsync(
                    a => a.Number == accountTree.Number || a.Name == accountTree.Name);

                if (!exists)
                {
                    await context.AccountsTrees.AddAsync(accountTree);
                }
            }

            await context.SaveChangesAsync();
            

            var thirdAccountsTrees = GetThirdLevelAccountsTree(context);

            foreach (var accountTree in thirdAccountsTrees)
            {
                var exists = await context.AccountsTrees.AnyAsync(
                    a => a.Number == accountTree.Number || a.Name == accountTree.Name);

                if (!exists)
                {
                    await context.AccountsTrees.AddAsync(accountTree);
                }
            }

            await context.SaveChangesAsync();

            // One-time restoration of system tree names, gated by a Settings row
            // so it never runs again on an already-restored database.
            var alreadyHealed = await context.Settings.AnyAsync(s => s.Key == SystemTreeNamesHealedKey);
            // The Settings row is added after the restore within the same run, so a failure during
            // the restore leaves the key absent and the restore runs again next time.
            if (!alreadyHealed)
            {
                await RestoreNonArabicSystemTreeNamesAsync(
                    context,
                    firstAccountsTrees,
                    secondAccountsTrees,
                    thirdAccountsTrees);
                await context.Settings.AddAsync(
                    new Setting(SystemTreeNamesHealedKey, "true", SettingScope.Department, null));
                await context.SaveChangesAsync();
            }
        }

        /// <summary>
        /// The first level of the chart of accounts: assets, liabilities, revenues, expenses and
        /// goods (AccountTreeNumbers).
        /// </summary>
        private static List<AccountsTree> GetFirstLevelAccountsTree() =>
        [
            new AccountsTree("الأصول", AccountTreeNumbers.Assets, false, AccountNature.Debtor, null),
            new AccountsTree("الخصوم", AccountTreeNumbers.Liabilities, false, AccountNature.Creditor, null),
            new AccountsTree("الإيرادات", AccountTreeNumbers.Revenues, false, AccountNature.Creditor, null),
            new AccountsTree("المصروفات", AccountTreeNumbers.Expenses, false, AccountNature.Debtor, null),
            new AccountsTree(Titles.Productos, AccountTreeNumbers.Productos, false, AccountNature.Debtor, null)
        ];

        /// <summary>
        /// The second level, under the saved first-level nodes; the names are the ones the shared
        /// system accounts look their parents up by.
        /// </summary>
        private static List<AccountsTree> GetSecondLevelAccountsTree(ERPDbContext context) =>
            BuildLevel(context,
            [
                ("الأصول الثابتة", AccountTreeNumbers.FixedAssets),
                ("الأصول المتداولة", AccountTreeNumbers.CurrentAssets),
                ("المدينون", AccountTreeNumbers.Debtors),
                (Titles.InterBranchAccounts, AccountTreeNumbers.InterBranchAccounts),
                ("دائنون آخرون", AccountTreeNumbers.OtherCreditors),
                (Titles.ShareCapital, AccountTreeNumbers.ShareCapital),
                (Titles.Profit, AccountTreeNumbers.Profit),
                (Titles.DiscountPayments, AccountTreeNumbers.DiscountPayments),
                (Titles.SalesRevenue, AccountTreeNumbers.SalesRevenue),
                (Titles.RecoveredPurchases, AccountTreeNumbers.RecoveredPurchases),
                (Titles.GeneralExpenses1, AccountTreeNumbers.GeneralExpenses),
                (Titles.ShippingExpenses, AccountTreeNumbers.ShippingExpenses),
                (Titles.DiscountReceipts, AccountTreeNumbers.DiscountReceipts),
                (Titles.Purchases, AccountTreeNumbers.Purchases),
                (Titles.WagesAndSalaries, AccountTreeNumbers.WagesAndSalaries),
                (Titles.RecoveredSales, AccountTreeNumbers.RecoveredSales),
                (Titles.ExchangeRateDifference, AccountTreeNumbers.ExchangeRateDifferences),
                (Titles.firstPeriodProductos, AccountTreeNumbers.FirstPeriodProductos),
                (Titles.lastPeriodProducts, AccountTreeNumbers.LastPeriodProducts)
            ]);

        /// <summary>
        /// The third level: cash, bank, cheques, customers, the inter-branch accounts and suppliers.
        /// </summary>
        private static List<AccountsTree> GetThirdLevelAccountsTree(ERPDbContext context) =>
            BuildLevel(context,
            [
                (Titles.Cash, AccountTreeNumbers.Cash),
                (Titles.Bank, AccountTreeNumbers.Bank),
                (Titles.ChequesUnderCollection, AccountTreeNumbers.ChequesUnderCollection),
                (Titles.Customers, AccountTreeNumbers.Customers),
                (Titles.InterBranch, AccountsNumbers.InterBranchPrefix),
                ("الموردون", AccountTreeNumbers.Supplier)
            ]);

        /// <summary>
        /// Each node hangs under the saved node whose number is its own without the last two digits
        /// and takes that parent's nature; a node whose parent is missing is left out.
        /// </summary>
        private static List<AccountsTree> BuildLevel(ERPDbContext context, (string Name, string Number)[] nodes)
        {
            var parentNumbers = nodes.Select(n => n.Number[..^2]).Distinct().ToList();
            var parents = context.AccountsTrees.Where(t => parentNumbers.Contains(t.Number)).ToList();
            return nodes
                .Select(n => (n.Name, n.Number, Parent: parents.FirstOrDefault(p => p.Number == n.Number[..^2])))
                .Where(n => n.Parent != null)
                .Select(n => new AccountsTree(n.Name, n.Number, false, n.Parent!.Nature, n.Parent))
                .ToList();
        }
    }
}
