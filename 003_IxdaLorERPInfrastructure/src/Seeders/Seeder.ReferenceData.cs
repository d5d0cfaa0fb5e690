using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using IxdaLor.ERP.Core.Entities.AccountingComponent.BonodAccount;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Models.Enums.BonodAccount;
using System.Linq;
using IxdaLor.ERP.Core.Entities.ItemComponent;
using IxdaLor.ERP.Core.Domains.Departments;
using IxdaLor.ERP.Core.Entities.Treasuries;
using IxdaLor.ERP.Core.Entities;
using IxdaLor.ERP.Core.Entities.Lockers;
using IxdaLor.ERP.Core.Entities.CompanyInfos;
using IxdaLor.ERP.Resource;

namespace IxdaLor.ERP.Infrastructure.Seeders
{
    public partial class Seeder
    {
        public async Task SeedTreasury(ERPDbContext context)
        {
            // First check: the main treasury account exists and already has a treasury
            var account = await context.Accounts
                .FirstOrDefaultAsync(a => a.Name == Titles.MainTreasury && a.Type == AccountType.Treasury);

            // The treasury check runs only when the account was found, so a missing account is
            // never looked up by a null Id.
            var treasuryExist = account is not null
                && await context.Treasuries.AnyAsync(t => t.AccountId == account.Id);

            if (treasuryExist)
            {
                return;
            }
            
            // Second check: Any treasury exists (regardless of AccountId)
            if (await context.Treasuries.AnyAsync())
            {
                // Any existing treasury stops seeding, even one on another account, so at most one
                // main treasury is ever created by this method.
                return;
            }

            // Get the cash account tree (10201 is the "Cash in Safe - General" account)
            var cashAccountTree = await context.AccountsTrees
                .Where(a => a.Number == AccountTreeNumbers.Cash)
                .FirstOrDefaultAsync();

            // The main department is looked up before the account is built because both the new
            // account and the treasury take its Id. When it is not found, both are saved with no
            // department.
            Guid mainDeptForTreasuryId = await GetMainDepartmentIdAsync(context);
            Department? mainDepartment = await context.Departments
                .FirstOrDefaultAsync(d => d.Id == mainDeptForTreasuryId);

            // An account that already exists but has no treasury is reused as it is, so its number
            // and department are not overwritten.
            if (account is null)
            {
                account = new Account(Titles.MainTreasury, AccountsNumbers.CashTreasury, AccountType.Treasury,
                    true, cashAccountTree, Guid.Empty, null);

                // Set department on account if found
                if (mainDepartment != null)
                {
                    account.SetDepartmentId(mainDepartment.Id);
                }
            }

            // A new account is saved together with the treasury through the treasury's reference,
            // so it is not added to the context on its own.
            var treasury = new Treasury(account, Guid.Empty);
            
            // Set department on treasury if found
            if (mainDepartment != null)
            {
                treasury.SetDepartmentId(mainDepartment.Id);
            }
            
            await _context.Treasuries.AddAsync(treasury);
            // The treasury and any new account are written in one SaveChanges.
            await _context.SaveChangesAsync();
        }

        public async Task SeedBank(ERPDbContext context)
        {
            // Seeds only into an empty table, so a renamed or deleted default bank is never
            // recreated once any bank exists.
            if (!await context.Banks.AnyAsync())
            {
                var bank = new IxdaLor.ERP.Core.Entities.Bank(Titles.DefaultBank, Guid.Empty);
                await _context.Banks.AddAsync(bank);
                await _context.SaveChangesAsync();
            }
        }

        public async Task SeedPaymentMethod(ERPDbContext context)
        {
            // First check: the default payment method account exists and already has a payment method
            var account = await context.Accounts
                .FirstOrDefaultAsync(a => a.Name == Titles.DefaultPaymentMethod && a.Type == AccountType.Treasury);

            // Same two-step check as the treasury: first the named account, then any payment
            // method at all.
            var paymentMethodExist = account is not null
                && await context.PaymentMethods.AnyAsync(p => p.AccountId == account.Id);

            if (paymentMethodExist)
            {
                return;
            }
            
            // Second check: Any payment method exists (regardless of AccountId)
            if (await context.PaymentMethods.AnyAsync())
            {
                // At most one default payment method is seeded. Once any exists, this method does
                // nothing.
                return;
            }

            var bankAccountTree = await context.AccountsTrees
                .Where(a => a.Number == AccountTreeNumbers.Bank)
                .FirstOrDefaultAsync();

            // The bank is looked up by its default title. If SeedBank has not run first, bank
            // stays null and the payment method is built without one.
            var bank = await context.Banks
                .Where(b => b.Name == Titles.DefaultBank)
                .FirstOrDefaultAsync();

            // An existing account with this name is reused, and its department is left unchanged.
            if (account is null)
            {
                account = new Account(Titles.DefaultPaymentMethod, "111111", AccountType.Treasury,
                    true, bankAccountTree, Guid.Empty, null);

                Guid mainDeptId = await GetMainDepartmentIdAsync(context);
                var add = await context.Departments.FirstOrDefaultAsync(d => d.Id == mainDeptId);
                if (add is not null)
                    account.SetDepartmentId(add.Id);
            }

            // The new payment method starts with a zero decimal amount.
            var paymentMethod = new PaymentMethod(account, bank, "123456", 0m);
            // The payment method and any new account are written in one SaveChanges.
            await _context.PaymentMethods.AddAsync(paymentMethod);
            await _context.SaveChangesAsync();
        }

        public async Task SeedLocker(ERPDbContext context)
        {
            // Seeds only while there are no lockers, so running this again is harmless.
            if (!await context.Lockers.AnyAsync())
            {
                // The locker gets the same default title as the default store.
                var bank = new Locker(Titles.DefaultInventory, Guid.Empty);
                await _context.Lockers.AddAsync(bank);
                await _context.SaveChangesAsync();
            }
        }

        /// <summary>
        /// Seeds Barcodes from old Barcodes column in ItemMeasureUnit to new Barcodes table
        /// This method preserves old Barcodes column for rollback and only migrates data if Barcodes table is empty
        /// </summary>
        /// <param name="context">ERPDbContext instance</param>
        /// <returns>Task representing the asynchronous operation</returns>
        public async Task SeedBarcodesFromOldColumnAsync(ERPDbContext context)
        {
            // Any exception here is swallowed after logging, so callers can never tell whether the
            // migration ran. The empty-table check means a failed run is tried again on the next
            // start.
            try
            {
                // Only migrate data if Barcodes table is empty (first time migration)
                if (await context.Barcodes.CountAsync() > 0)
                {
                    // Data already migrated, skip
                    return;
                }

                // Get all ItemMeasureUnit entries with their Barcodes from JSON column
                var itemMeasureUnits = await context.ItemMeasureUnits
                    .Include(imu => imu.Barcodes) // Include old JSON column for reading
                    .ToListAsync();

                // An empty table of units leaves Barcodes empty, so the migration is tried again
                // on every run until units exist.
                if (!itemMeasureUnits.Any())
                {
                    // No data to migrate
                    return;
                }

                // Migrate barcodes from JSON arrays to Barcodes table
                // Note: We do NOT clear old Barcodes column - it stays for rollback
                foreach (var itemMeasureUnit in itemMeasureUnits)
                {
                    // Migrate from JSON column (Barcodes property)
                    foreach (var barcodeModel in itemMeasureUnit.Barcodes)
                    {
                        // Only migrate if barcode value is not empty
                        if (!string.IsNullOrWhiteSpace(barcodeModel.Value))
                        {
                            // Create new Barcode entity in Barcodes table (normalized).
                            // Value is persisted as string; IsDefault preserved from BarcodeModel.
                            var barcode = new Barcode(itemMeasureUnit.Id, barcodeModel.Value, barcodeModel.IsDefault);
                            // Adding through the navigation collection lets EF Core track each new
                            // Barcode as added and tie it to this unit, so one SaveChanges at the
                            // end writes every migrated row together.
                            itemMeasureUnit.BarcodesV2.Add(barcode);
                        }
                    }

                    // Note: Old Barcodes column is NOT cleared - stays for rollback
                }

                // There is a single save for the whole migration, so on failure nothing from this
                // run is written; the catch then clears the tracked entities so a later save on
                // the same context does not retry them.
                await context.SaveChangesAsync();
            }
            catch (Exception ex)
            {
                // If migration fails, clear change tracker to prevent partial state
                context.ChangeTracker.Clear();
                // Log error but don't throw - allow application to continue
                // Old Barcodes column still has data, so application can still function
                System.Console.WriteLine($"Warning: Failed to seed Barcodes from old column: {ex.Message}");
            }
        }

        /// <summary>
        /// Fills barcodes for ItemMeasureUnit entries that have barcodes with empty references (Guid.Empty)
        /// This ensures that all barcodes have valid references after data migration or manual creation
        /// </summary>
        /// <param name="context">ERPDbContext instance</param>
        /// <returns>Task representing the asynchronous operation</returns>
        public async Task FillBarcods(ERPDbContext context)
        {
            // Unlike the barcode migration, failures here are rethrown to the caller. Work saved
            // by earlier units in the loop stays in the database.
            try
            {
                // Get all ItemMeasureUnit entries with their BarcodesV2 collection
                var itemMeasureUnits = await _context.ItemMeasureUnits
                    .Include(imu => imu.BarcodesV2) // Include Barcodes collection
                    .Where(c => c.BarcodesV2.Any(b => b.Refrence == Guid.Empty)) // Only entries with an empty barcode reference
                    .ToListAsync();

                // Process each ItemMeasureUnit
                foreach (var itemMeasureUnit in itemMeasureUnits)
                {
                    // Filter barcodes by RefrenceId and set default for those with Guid.Empty
                    foreach (var barcode in itemMeasureUnit.BarcodesV2.Where(b => b.Refrence == Guid.Empty))
                    {
                        // Only barcodes still holding Guid.Empty are changed, so running this
                        // again leaves barcodes that already have a reference alone.
                        barcode.SetDefaultRefrence();
                    }

                    // Save changes for this ItemMeasureUnit
                    await _context.SaveChangesAsync();
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public async Task SeedStore(ERPDbContext context)
        {
            var mainDepartmentId = await GetMainDepartmentIdAsync(context);
            // On an empty table a single default store is created. Otherwise existing stores with
            // no department are moved to the main department.
            if(!await context.Inventories.AnyAsync())
            {
                var mainDepartment = await context.Departments                   
                        .FirstOrDefaultAsync(d => d.Id == mainDepartmentId);
                // The store may be created with a null department when the main department is not
                // found. The else branch fills that in on a later run.
                var inventory = new Inventory(Titles.DefaultInventory, string.Empty, 0f, 0m, DateTime.Now, mainDepartment, Guid.Empty);
                // Marked default so that exactly one default store exists after first seeding.
                inventory.SetIsDefault(isDefault: true);
                await _context.Inventories.AddAsync(inventory);
                await _context.SaveChangesAsync();
            }
            else
            {               
                var inventories = await context.Inventories
                   .Where(i=>i.DepartmentId==null)
                   .ToListAsync();

                // The main department is needed only when there is something to fix, so a missing
                // one is an error only in that case.
                if (inventories.Count > 0)
                {
                    // This throws instead of leaving stores without a department, so startup fails
                    // until a main department exists.
                    var mainDepartment = await context.Departments                   
                        .FirstOrDefaultAsync(d => d.Id == mainDepartmentId)??throw new Exception("mainDepartment is null when trying to set inventory department in SeedStoreAsync");

                    foreach (var inventory in inventories)
                    {
                        inventory.ModifyDepartment(mainDepartment);
                    }

                    // All reassigned stores are saved together in one SaveChanges.
                    await context.SaveChangesAsync();
                }
            }
        }

        /// <summary>
        /// Seeds initial category data. Checks if a category with the specified ID already exists before adding.
        /// </summary>
        /// <param name="context">ERPDbContext instance</param>
        /// <returns>Task representing the asynchronous operation</returns>
        public async Task SeedCategoriesAsync(ERPDbContext context)
        {
            // Check if category doesn't exist
            if (!await context.Categories.AnyAsync(c => c.Id == new Guid("0dc0841c-21f4-488e-956c-08d86ef29889")))
            {
                // Create parent categories first
                var parentCategory2 = new Category(
                    new Guid("0dc0841c-96f4-488e-956c-08d86ef29810"),
                    "فئة أولى",
                    null);

                // Parents are passed as object references and the parent is built before its
                // child. Adding only the child brings the whole parent chain in with it.
                var parentCategory1 = new Category(
                    new Guid("0dc0841c-66f4-488e-956c-08d86ef29855"),
                    "فئة ثانية",
                    parentCategory2);

                // Create new category with ID 0dc0841c-21f4-488e-956c-08d86ef29889, name "فئة ثالثة", and parent category
                var category = new Category(
                    new Guid("0dc0841c-21f4-488e-956c-08d86ef29889"),
                    "فئة ثالثة",
                    parentCategory1);

                // Add category to context
                await _context.Categories.AddAsync(category);
                
                // Save changes to database
                await context.SaveChangesAsync();
            }
        }

        /// <summary>
        /// Seeds initial measure unit data. Checks if measure units with specified IDs already exist before adding.
        /// </summary>
        /// <param name="context">ERPDbContext instance</param>
        /// <returns>Task representing the asynchronous operation</returns>
        public async Task SeedMeasureUnitAsync(ERPDbContext context)
        {
            // Check if first measure unit doesn't exist
            if (!await context.MeasureUnits.AnyAsync(m => m.Id == new Guid("0dc5541c-96f4-488e-996c-08d89ef29810")))
            {
                // Create new measure unit list with 5 items:
                // Item 0: قطعه (new) - Guid 0dc5541c-96f4-488e-996c-08d89ef29810
                // Item 1-4: Other measure units
                var measureUnits = new List<MeasureUnit>
                {
                    // New measure unit قطعه with specific Guid
                    new MeasureUnit(
                        new Guid("0dc5541c-96f4-488e-996c-08d89ef29810"),
                        "قطعة",
                        Guid.Empty),
                    
                    new MeasureUnit(
                        new Guid("0dc0841c-66f4-218e-956c-08d14ef29855"),
                        "صندوق",
                        Guid.Empty),
                    
                    new MeasureUnit(
                        new Guid("0dc3641c-22f4-488e-922c-08d89ef29889"),
                        "ستيكة",
                        Guid.Empty),
                    
                    new MeasureUnit(
                        new Guid("0dc5641c-22f4-488e-912c-09d89ef29489"),
                        "قطعـه 1",
                        Guid.Empty),
                    
                    new MeasureUnit(
                        new Guid("0dc3631c-21f4-486e-923c-08d59ef29859"),
                        "شريط",
                        Guid.Empty)
                };

                // Add the measure units not already stored to context
                var existingIds = await context.MeasureUnits.Select(m => m.Id).ToListAsync();
                await context.MeasureUnits.AddRangeAsync(measureUnits.Where(m => !existingIds.Contains(m.Id)));
                
                // Save changes to database
                await context.SaveChangesAsync();
            }

            // Check if second measure unit doesn't exist
            if (!await context.MeasureUnits.AnyAsync(m => m.Id == new Guid("0dc5641c-22f4-488e-912c-09d89ef29489")))
            {
                // Create new measure unit list with 2 items:
                // Item 0: قطعـه 1 - Guid 0dc5641c-22f4-488e-912c-09d89ef29489
                // Item 1: شريط
                var measureUnits = new List<MeasureUnit>
                {
                    new MeasureUnit(
                        new Guid("0dc5641c-22f4-488e-912c-09d89ef29489"),
                        "قطعـه 1",
                        Guid.Empty),
                    
                    new MeasureUnit(
                        new Guid("0dc3631c-21f4-486e-923c-08d59ef29859"),
                        "شريط",
                        Guid.Empty)
                };

                // Add all measure units to context
                await context.MeasureUnits.AddRangeAsync(measureUnits);

                // Save changes to database
                await context.SaveChangesAsync();
            }
        }

        /// <summary>
        /// The base currency, the Denar (exchange rate 1, not editable), looked up by its code.
        /// </summary>
        public async Task SeedCurrenciesAsync(ERPDbContext context)
        {
            if (await context.Currencies.IgnoreQueryFilters().AnyAsync(c => c.Code == Titles.DenarCode))
                return;

            await context.Currencies.AddAsync(new Currency("دينار", Titles.DenarCode, 1m, false, Guid.Empty));
            await context.SaveChangesAsync();
        }

        /// <summary>
        /// The company information keys CompanyInfoRepository reads, each added empty when missing.
        /// </summary>
        public async Task SeedInfosAsync(ERPDbContext context)
        {
            string[] keys = ["Name", "Image", "CompanyNote", "Phone", "Email", "Address"];
            var existing = await context.Infos.Select(i => i.Id).ToListAsync();
            var missing = keys.Except(existing).Select(key => new Info { Id = key, Value = string.Empty }).ToList();
            if (missing.Count == 0)
                return;

            await context.Infos.AddRangeAsync(missing);
            await context.SaveChangesAsync();
        }
    }
}
