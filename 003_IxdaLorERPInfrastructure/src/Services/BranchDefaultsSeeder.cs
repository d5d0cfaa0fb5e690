/*
 * Creates the default records a new department needs: a payment method tied to the default bank,
 * plus an optional cash customer, inventory and cash treasury, each backed by its own ledger
 * account where one applies. Each step first looks for the department's existing records and
 * returns early when they are already linked, so running the seeder again adds no duplicates.
 * Records are only added to the shared ERPDbContext and nothing here calls save, so they persist
 * only when the context is saved afterwards.
 */
using Microsoft.EntityFrameworkCore;
using IxdaLor.ERP.Application.Contracts.Services;
using IxdaLor.ERP.Core.Domains.Departments;
using IxdaLor.ERP.Core.Entities;
using IxdaLor.ERP.Core.Entities.AccountingComponent.BonodAccount;
using IxdaLor.ERP.Core.Entities.Customers;
using IxdaLor.ERP.Core.Entities.Treasuries;
using IxdaLor.ERP.Core.Models.Enums.BonodAccount;
using IxdaLor.ERP.Core.Models.Enums.Customers;
using IxdaLor.ERP.Core.Models.Enums.PurchaseInvoice;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Resource;

namespace IxdaLor.ERP.Infrastructure.Services
{
    public class BranchDefaultsSeeder : IBranchDefaultsSeeder
    {
        private readonly ERPDbContext _context;

        public BranchDefaultsSeeder(ERPDbContext context)
        {
            _context = context;
        }

        public async Task SeedForDepartmentAsync(Department department, BranchDefaultOptions options, CancellationToken cancellationToken = default)
        {
            // The payment method is seeded for every department whatever the options say; the
            // three optional records follow in this fixed order.
            await SeedDefaultPaymentMethodAsync(department, cancellationToken);

            if (options.CreateCashCustomer)
            {
                await SeedCashCustomerAsync(department, cancellationToken);
            }

            if (options.CreateInventory)
            {
                await SeedInventoryAsync(department, cancellationToken);
            }

            if (options.CreateTreasury)
            {
                await SeedTreasuryAsync(department, cancellationToken);
            }
        }

        private async Task SeedCashCustomerAsync(Department department, CancellationToken cancellationToken)
        {
            // IgnoreQueryFilters also finds accounts that the context's global filters would hide,
            // so such an account is reused rather than created again with the same number.
            var existingAccount = await _context.Accounts
                .IgnoreQueryFilters()
                .FirstOrDefaultAsync(a => a.DepartmentId == department.Id && a.Number == AccountsNumbers.CashCustomer, cancellationToken);

            if (existingAccount != null)
            {
                var cashCustomerLinked = await _context.Customers
                    .IgnoreQueryFilters()
                    .AnyAsync(c => c.AccountId == existingAccount.Id, cancellationToken);

                // An existing account that already has a customer means this step is done; an
                // account without one is reused, and only the customer is created.
                if (cashCustomerLinked)
                    return;
            }

            // The tree lookup runs synchronously and its result is passed on with the
            // null-forgiving operator, so the Customers account tree must already exist.
            var clientsTree = _context.AccountsTrees
                .FirstOrDefault(at => at.Number == AccountTreeNumbers.Customers);

            // When a new account is built, the currency query orders by IsDeleted, and because
            // false sorts before true, a non-deleted currency with the DenarCode code wins over a
            // deleted one.
            var account = existingAccount
                ?? new Account(
                    Titles.CashCustomer,
                    AccountsNumbers.CashCustomer,
                    AccountType.Customer,
                    true,
                    clientsTree!,
                    Guid.Empty,
                    (await _context.Currencies
                        .OrderBy(c => c.IsDeleted)
                        .FirstOrDefaultAsync(c => c.Code == Titles.DenarCode, cancellationToken))!);

            if (existingAccount == null)
            {
                account.SetDepartmentId(department.Id);
                await _context.Accounts.AddAsync(account, cancellationToken);
            }

            // The cash customer is always number 1, with zero allowed value and zero maximum
            // payment period.
            var cashCustomer = new Customer(
                account: account,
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
            cashCustomer.SetDepartmentId(department.Id);
            await _context.Customers.AddAsync(cashCustomer, cancellationToken);
        }

        private async Task SeedDefaultPaymentMethodAsync(Department department, CancellationToken cancellationToken)
        {
            var existingAccount = await _context.Accounts
                .IgnoreQueryFilters()
                .FirstOrDefaultAsync(a => a.DepartmentId == department.Id && a.Number == "111111" && a.Type == AccountType.Treasury, cancellationToken);

            if (existingAccount != null)
            {
                // This check applies the global query filters, so only payment methods visible
                // under them count as linked.
                var paymentMethodLinked = await _context.PaymentMethods
                    .AnyAsync(p => p.AccountId == existingAccount.Id, cancellationToken);

                if (paymentMethodLinked)
                    return;
            }

            var bank = await _context.Banks.FirstOrDefaultAsync(b => b.Name == Titles.DefaultBank, cancellationToken);
            // Without a bank named DefaultBank no payment method can be built, so the step ends
            // quietly before any account is created.
            if (bank == null)
                return;

            var bankTree = _context.AccountsTrees
                .FirstOrDefault(at => at.Number == AccountTreeNumbers.Bank);

            var account = existingAccount
                ?? new Account(
                    Titles.DefaultPaymentMethod,
                    "111111",
                    AccountType.Treasury,
                    true,
                    bankTree!,
                    Guid.Empty,
                    (await _context.Currencies
                        .OrderBy(c => c.IsDeleted)
                        .FirstOrDefaultAsync(c => c.Code == Titles.DenarCode, cancellationToken))!);

            if (existingAccount == null)
            {
                account.SetDepartmentId(department.Id);
                await _context.Accounts.AddAsync(account, cancellationToken);
            }

            // The code joins a fixed prefix to the department number, so department 7 gets
            // "123456-7".
            var paymentMethod = new PaymentMethod(account, bank, "123456-" + department.Number, 0m);
            await _context.PaymentMethods.AddAsync(paymentMethod, cancellationToken);
        }

        private async Task SeedInventoryAsync(Department department, CancellationToken cancellationToken)
        {
            // المخزن موجود سلفاً داخل الفرع → لا نعيد إنشاءه (تجنّب التكرار)
            var exists = await _context.Inventories
                .IgnoreQueryFilters()
                .AnyAsync(i => i.DepartmentId == department.Id, cancellationToken);

            // Any inventory already in the department counts as existing, whatever its name.
            if (exists)
                return;

            // The name appends the department number to the default title, so department 7 gets
            // the DefaultInventory title followed by " - 7".
            var inventory = new Inventory(
                Titles.DefaultInventory + " - " + department.Number,
                string.Empty,
                0,
                0m,
                DateTime.Now,
                department,
                Guid.Empty);

            await _context.Inventories.AddAsync(inventory, cancellationToken);
        }

        private async Task SeedTreasuryAsync(Department department, CancellationToken cancellationToken)
        {
            var existingAccount = await _context.Accounts
                .IgnoreQueryFilters()
                .FirstOrDefaultAsync(a => a.DepartmentId == department.Id && a.Number == AccountsNumbers.CashTreasury && a.Type == AccountType.Treasury, cancellationToken);

            if (existingAccount != null)
            {
                // The account is looked up by number and Treasury type, so an account with that number
                // but a different type is not matched and a new one is created.
                var treasuryLinked = await _context.Treasuries
                    .IgnoreQueryFilters()
                    .AnyAsync(t => t.AccountId == existingAccount.Id, cancellationToken);

                if (treasuryLinked)
                    return;
            }

            // The treasury account sits under the Cash tree, which must already exist, like the
            // other trees.
            var treasuriesTree = _context.AccountsTrees
                .FirstOrDefault(at => at.Number == AccountTreeNumbers.Cash);

            var account = existingAccount
                ?? new Account(
                    Titles.MainTreasury,
                    AccountsNumbers.CashTreasury,
                    AccountType.Treasury,
                    true,
                    treasuriesTree!,
                    Guid.Empty,
                    (await _context.Currencies
                        .OrderBy(c => c.IsDeleted)
                        .FirstOrDefaultAsync(c => c.Code == Titles.DenarCode, cancellationToken))!);

            if (existingAccount == null)
            {
                account.SetDepartmentId(department.Id);
                await _context.Accounts.AddAsync(account, cancellationToken);
            }

            // The treasury gets the department id here; a reused account already carries it, since
            // the lookup matched on DepartmentId.
            var treasury = new Treasury(account, Guid.Empty);
            treasury.SetDepartmentId(department.Id);
            await _context.Treasuries.AddAsync(treasury, cancellationToken);
        }
    }
}
