/*
 * Seeding routines that bring system accounting data in an ERPDbContext to a known state.
 * RestoreNonArabicSystemTreeNamesAsync matches stored account-tree rows to canonical levels by
 * Number. It renames rows whose name has no Arabic letter back to the canonical name, while
 * keeping names unique. SeedSharedSystemAccountsAsync builds a fixed set of system accounts, each
 * hung on a tree node found by its title, and inserts those not yet present without a department.
 * SeedCustomer creates one cash customer, and its account when missing, but only while the
 * customer table is empty.
 */
using Microsoft.EntityFrameworkCore;
using IxdaLor.ERP.Core.Domains.Departments;
using IxdaLor.ERP.Core.Entities;
using IxdaLor.ERP.Core.Entities.AccountingComponent.BonodAccount;
using IxdaLor.ERP.Core.Entities.Customers;
using IxdaLor.ERP.Core.Models.Enums;
using IxdaLor.ERP.Core.Models.Enums.BonodAccount;
using IxdaLor.ERP.Core.Models.Enums.Customers;
using IxdaLor.ERP.Core.Models.Enums.PurchaseInvoice;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Infrastructure.Services;
using IxdaLor.ERP.Infrastructure;
using IxdaLor.ERP.Resource;
using UserModel = IxdaLor.ERP.Core.Entities.User;

namespace IxdaLor.ERP.Infrastructure.Seeders
{
    public partial class Seeder
    {
        /// <summary>
        /// With no levels passed, the dictionary stays empty, the Number query matches no rows and
        /// nothing is saved.
        /// </summary>
        private static async Task RestoreNonArabicSystemTreeNamesAsync(
            ERPDbContext context,
            params List<AccountsTree>[] canonicalLevels)
        {
            var canonical = new Dictionary<string, string>();
            foreach (var item in canonicalLevels.SelectMany(level => level))
            {
                // Entries with a blank Number or Name are dropped. When a Number appears in more
                // than one level, the later level's name overwrites the earlier one.
                if (!string.IsNullOrWhiteSpace(item.Number)
                    && !string.IsNullOrWhiteSpace(item.Name))
                    canonical[item.Number] = item.Name;
            }

            // The keys are copied to a list so the Contains call can be turned into a filter on
            // Number in the query.
            var numbers = canonical.Keys.ToList();
            var stored = await context.AccountsTrees
                .Where(accountTree => numbers.Contains(accountTree.Number))
                .ToListAsync();

            var restored = 0;
            // Names from the whole tree table are collected, not only the matched rows. Comparison
            // is ordinal, so names that differ only in case count as distinct.
            var usedNames = (await context.AccountsTrees
                    .Select(accountTree => accountTree.Name)
                    .ToListAsync())
                .Where(name => !string.IsNullOrWhiteSpace(name))
                .Select(name => name!)
                .ToHashSet(StringComparer.Ordinal);

            foreach (var accountTree in stored)
            {
                // Only non-blank names with no character in the Arabic block are candidates. Any
                // row already holding an Arabic letter keeps its name.
                if (string.IsNullOrWhiteSpace(accountTree.Name)
                    || ContainsArabicLetter(accountTree.Name))
                    continue;

                var targetName = canonical[accountTree.Number];
                // The row is skipped when any row already uses the canonical name, including this
                // row itself or one renamed earlier in this loop.
                if (usedNames.Contains(targetName))
                    continue;

                // The set is updated in the same pass so later rows see the rename. For example,
                // renaming a row from A to B frees A and stops a second row from also taking B.
                usedNames.Remove(accountTree.Name);
                usedNames.Add(targetName);

                accountTree.Modify(targetName);
                restored++;
            }

            // SaveChangesAsync runs only when at least one row was renamed.
            if (restored > 0)
                await context.SaveChangesAsync();
        }

        /// <summary>
        /// Tests for any character from U+0600 to U+06FF. Arabic-Indic digits and punctuation in
        /// that block also count, while letters in other Arabic blocks do not.
        /// </summary>
        private static bool ContainsArabicLetter(string value)
        {
            return value.Any(character =>
                character is >= '\u0600' and <= '\u06FF');
        }

        /// <summary>
        /// Existence is keyed on Number plus a null DepartmentId. A same-numbered account that
        /// belongs to a department does not block the shared one. IgnoreQueryFilters lets rows
        /// hidden by global filters still count, so they are not inserted twice. SaveChangesAsync
        /// runs even when nothing was added.
        /// </summary>
        public async Task SeedSharedSystemAccountsAsync(ERPDbContext context)
        {
            var accounts = BuildSharedSystemAccounts(context);

            foreach (var account in accounts)
            {
                var accountExists = await context.Accounts
                    .IgnoreQueryFilters()
                    .AnyAsync(a => a.Number == account.Number && a.DepartmentId == null);

                if (accountExists)
                    continue;

                // The department is cleared explicitly so the inserted row has the null
                // DepartmentId that the existence check above looks for.
                account.SetDepartmentId(null);
                await context.Accounts.AddAsync(account);
            }

            await context.SaveChangesAsync();
        }

        /// <summary>
        /// Builds 15 accounts, each with the flag true, Guid.Empty and null as the last three
        /// arguments. Each parent tree node is found by an exact Name match in its own synchronous
        /// query. If no node has that name, FirstOrDefault yields null and the account is built
        /// with a null tree.
        /// </summary>
        private List<Account> BuildSharedSystemAccounts(ERPDbContext context)
        {
            List<Account> accounts = new List<Account>();

            accounts.Add(new Account(Titles.EarnedDiscount, AccountsNumbers.EarnedDiscount, AccountType.Revenues, true,
                context.AccountsTrees.FirstOrDefault(at => at.Name == Titles.DiscountPayments), Guid.Empty, null));
            accounts.Add(new Account(Titles.AllowableDiscount, AccountsNumbers.AllowableDiscount, AccountType.Expenses, true,
                context.AccountsTrees.FirstOrDefault(at => at.Name == Titles.DiscountReceipts), Guid.Empty, null));
            accounts.Add(new Account(Titles.Sales, AccountsNumbers.Sales, AccountType.Revenues, true,
                context.AccountsTrees.FirstOrDefault(at => at.Name == Titles.SalesRevenue), Guid.Empty, null));
            accounts.Add(new Account(Titles.Commission, AccountsNumbers.Commission, AccountType.Expenses, true,
                context.AccountsTrees.FirstOrDefault(at => at.Name == Titles.WagesAndSalaries), Guid.Empty, null));
            accounts.Add(new Account(Titles.PurchasesForSale, AccountsNumbers.PurchasesForSale, AccountType.Expenses, true,
                context.AccountsTrees.FirstOrDefault(at => at.Name == Titles.Purchases), Guid.Empty, null));
            accounts.Add(new Account(Titles.RecoveredPurchase1, AccountsNumbers.RecoveredPurchase, AccountType.Revenues, true,
                context.AccountsTrees.FirstOrDefault(at => at.Name == Titles.RecoveredPurchases), Guid.Empty, null));
            accounts.Add(new Account(Titles.RecoveredSaleAccount, AccountsNumbers.RecoveredSales, AccountType.Expenses, true,
                context.AccountsTrees.FirstOrDefault(at => at.Name == Titles.RecoveredSales), Guid.Empty, null));
            accounts.Add(new Account(Titles.LaborExpenses, AccountsNumbers.LaborExpenses, AccountType.Expenses, true,
                context.AccountsTrees.FirstOrDefault(at => at.Name == Titles.GeneralExpenses1), Guid.Empty, null));
            accounts.Add(new Account(Titles.TransportationExpenses, AccountsNumbers.TransportationExpenses, AccountType.Expenses, true,
                context.AccountsTrees.FirstOrDefault(at => at.Name == Titles.ShippingExpenses), Guid.Empty, null));
            // Either of two titles is accepted here. There is no ordering, so which node is
            // returned is not fixed when both exist.
            accounts.Add(new Account(Titles.firstPeriodProductos, AccountsNumbers.FirstPeriodProductos, AccountType.Productos, true,
                context.AccountsTrees.FirstOrDefault(at => at.Name == Titles.firstPeriodProductos || at.Name == Titles.firstPeriodProductos1), Guid.Empty, null));
            accounts.Add(new Account(Titles.lastPeriodProducts, AccountsNumbers.LastPeriodProducts, AccountType.Productos, true,
                context.AccountsTrees.FirstOrDefault(at => at.Name == Titles.lastPeriodProducts), Guid.Empty, null));
            accounts.Add(new Account(Titles.ShareCapital, AccountsNumbers.ShareCapital, AccountType.Liabilities, true,
                context.AccountsTrees.FirstOrDefault(at => at.Name == Titles.ShareCapital), Guid.Empty, null));
            accounts.Add(new Account(Titles.Profit, AccountsNumbers.Profit, AccountType.Liabilities, true,
                context.AccountsTrees.FirstOrDefault(at => at.Name == Titles.Profit), Guid.Empty, null));
            accounts.Add(new Account(Titles.ChequesUnderCollection, AccountsNumbers.ChequesUnderCollection, AccountType.PaymentMethod, true,
                context.AccountsTrees.FirstOrDefault(at => at.Name == Titles.ChequesUnderCollection), Guid.Empty, null));
            accounts.Add(new Account(Titles.ExchangeRateDifference, AccountsNumbers.ExchangeRateDifference, AccountType.Expenses, true,
                context.AccountsTrees.FirstOrDefault(at => at.Name == Titles.ExchangeRateDifference), Guid.Empty, null));

            return accounts;
        }

        /// <summary>
        /// Returns early if the cash account exists and already has a customer. Otherwise it also
        /// returns when any customer exists. An existing cash account without a customer is
        /// therefore left alone once other customers exist.
        /// </summary>
        public async Task SeedCustomer(ERPDbContext context)
        {
            // Check if CashCustomer already exists
            var cashCustomerAccount = await context.Accounts
                .FirstOrDefaultAsync(a => a.Name == Titles.CashCustomer && a.Type == AccountType.Customer);

            if (cashCustomerAccount != null)
            {
                var customerExists = await context.Customers
                    .AnyAsync(c => c.AccountId == cashCustomerAccount.Id);
                if (customerExists)
                    return; // CashCustomer already seeded
            }

            var anyCustomerExists = await context.Customers.AnyAsync();
            if (anyCustomerExists)
                return; // Other customers exist, no need to seed

            // Get AccountsTree for number 10301 (customers account tree)
            var customersAccountTree = await context.AccountsTrees
                .Where(a => a.Number == AccountTreeNumbers.Customers)
                .FirstOrDefaultAsync();

            // When the main department row is not found, neither the account nor the customer is
            // given a department id.
            var mainDepartmentId = await GetMainDepartmentIdAsync(context);
            var department = await context.Departments
                .FirstOrDefaultAsync(d => d.Id == mainDepartmentId);

            // Create the account first
            if (cashCustomerAccount == null)
            {
                // The account is built only when the lookup above found none. An existing account
                // is reused as is, with its department untouched.
                cashCustomerAccount = new Account(
                    Titles.CashCustomer,
                    AccountsNumbers.CashCustomer,
                    AccountType.Customer,
                    true,
                    customersAccountTree,
                    Guid.Empty,
                    null
                );
                if (department != null)
                {
                    cashCustomerAccount.SetDepartmentId(department.Id);
                }
            }

            // Create the customer linked to the account
            var cashCustomer = new Customer(
                account: cashCustomerAccount,
                type: CustomerType.Customer,
                allowedValue: 0,
                maximumPaymentPeriod: 0,
                number: 1,
                phoneNumber: null,
                isVIP: false,
                isCompletedData: false,
                email: null,
                note: null,
                startDate: DateTime.Now,
                createdBy: Guid.Empty);

            if (department != null)
            {
                cashCustomer.SetDepartmentId(department.Id);
            }

            await _context.Customers.AddAsync(cashCustomer);
            await _context.SaveChangesAsync();
        }
    }
}
