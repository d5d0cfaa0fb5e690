/*
 * Adds a unique index on the Name column of the Categories table, removes it again on rollback,
 * and records the full entity model as it stands once that index exists. Up and Down form a pair
 * that must name the same index and table, so a change to one needs the same change in the other.
 * BuildTargetModel works in two passes: it first declares every entity's columns, key, indexes and
 * table, then reopens the same entity names to attach foreign keys and delete rules. Nothing in
 * that model touches the database; EF Core reads it as this migration's target model. Its Category
 * entry carries the same unique Name index that Up creates, so the model and the schema agree.
 */
using System;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore;
using IxdaLor.ERP.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;

namespace IxdaLor.ERP.Infrastructure.Migrations
{
    /// <summary>
    /// The DbContext attribute binds this migration to ERPDbContext, so the EF Core tools list and
    /// apply it only for that context. The id string in the Migration attribute is what the
    /// __EFMigrationsHistory table records and what orders this migration among the context's
    /// others, so it must not change once a database has applied it.
    /// </summary>
    [DbContext(typeof(ERPDbContext))]
    [Migration("20220329182507_ApplyIndexToCategoryName")]
    public class ApplyIndexToCategoryName : Migration
    {
        /// <summary>
        /// Runs when the database moves forward past this migration and makes one schema change: a
        /// unique index over Categories.Name. On SQL Server, creating a unique index fails if
        /// existing rows already hold duplicate values, so any categories that share a name have to
        /// be renamed or merged before this runs.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The positional arguments are index name, table, column, schema and the unique flag.
            // A null schema means the connection's default schema. Because Name is a required
            // column, no filter for NULL values is needed, unlike the optional names on FastMenus
            // and ItemGroups further down.
            migrationBuilder.CreateIndex("IX_Categories_Name", "Categories", "Name", null, true);
        }

        /// <summary>
        /// Runs when the database is moved back below this migration. It looks up the index by the
        /// same name and table that Up used. If either string changes in only one of the two
        /// methods, the rollback targets an index that does not exist and fails.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Only IX_Categories_Name is removed. Other indexes on Categories stay, and after the
            // drop the database no longer stops two categories from sharing a name.
            migrationBuilder.DropIndex("IX_Categories_Name", "Categories");
        }

        /// <summary>
        /// Describes the model as it stands after this migration, for EF Core to read through the
        /// migration's TargetModel; it is never executed as SQL. Each Entity call with a name that
        /// already appeared returns the same entity builder. That lets the relationships in the
        /// second half attach to properties declared in the first half, so the property
        /// declarations for an entity must come before any foreign key that names them.
        /// </summary>
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
            // ProductVersion records the EF Core build the model was captured with.
            // MaxIdentifierLength 128 is SQL Server's limit on identifier names and bounds the
            // names EF Core gives keys, indexes and constraints. The IdentityColumn strategy
            // applies only to integer keys, and every key in this model is either a Guid or, in
            // Infos, a string.
            modelBuilder
                .HasAnnotation("ProductVersion", "2.2.6-servicing-10079")
                .HasAnnotation("Relational:MaxIdentifierLength", 128)
                .HasAnnotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn);

            // Account rows hold a decimal Balance, a required Name of up to 1000 characters and a
            // required Number of up to 255. The Type byte maps to tinyint, so it holds 0 to 255.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.AccountingComponent.BonodAccount.Account", b =>
            {
                // A Guid key marked ValueGeneratedOnAdd is filled in by EF Core's value generator
                // when the entity is added, not by an IDENTITY column or a database default. The
                // same pattern repeats for every Guid key below.
                b.Property<Guid>("Id")
                    .ValueGeneratedOnAdd();

                // AccountsTreeId is a required Guid; its foreign key to AccountsTrees and the
                // cascade rule are added in the second pass.
                b.Property<Guid>("AccountsTreeId");

                // decimal(18, 3) keeps 15 digits before the point and 3 after. A value such as
                // 1234.5678 keeps only three fractional digits, and an amount of 10^15 or more
                // does not fit and fails on save.
                b.Property<decimal>("Balance")
                    .HasColumnType("decimal(18, 3)");

                b.Property<bool>("IsActive");

                // IsRequired makes the column NOT NULL, so saving an account with a null Name
                // fails. HasMaxLength(1000) gives nvarchar(1000).
                b.Property<string>("Name")
                    .IsRequired()
                    .HasMaxLength(1000);

                b.Property<string>("Number")
                    .IsRequired()
                    .HasMaxLength(255);

                // The Date column type keeps only the calendar day: a RegisterDate at 14:30 reads
                // back with a time of midnight.
                b.Property<DateTime>("RegisterDate")
                    .HasColumnType("Date");

                b.Property<byte>("Type");

                b.HasKey("Id");

                // A non-unique index on the foreign key lets lookups of a tree node's accounts,
                // and cascades from AccountsTrees, seek instead of scanning Accounts.
                b.HasIndex("AccountsTreeId");

                // Account numbers are unique across the whole table, whatever the Type.
                b.HasIndex("Number")
                    .IsUnique();

                // Uniqueness covers the pair, so one Name may appear once per Type value. The same
                // name under Type 1 and under Type 2 is allowed; two rows with that name under
                // Type 1 are rejected.
                b.HasIndex("Name", "Type")
                    .IsUnique();

                b.ToTable("Accounts");
            });

            // AccountDetail rows belong to one Account through AccountId and carry decimal(18, 3)
            // Balance, Creditor and Debtor amounts with an optional Note of up to 500 characters.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.AccountingComponent.BonodAccount.AccountDetail", b =>
            {
                b.Property<Guid>("Id")
                    .ValueGeneratedOnAdd();

                b.Property<Guid>("AccountId");

                b.Property<decimal>("Balance")
                    .HasColumnType("decimal(18, 3)");

                b.Property<decimal>("Creditor")
                    .HasColumnType("decimal(18, 3)");

                // Date has no column type, so on SQL Server it maps to datetime2 and keeps the
                // time of day, unlike the Date-typed columns elsewhere in this model.
                b.Property<DateTime>("Date");

                b.Property<decimal>("Debtor")
                    .HasColumnType("decimal(18, 3)");

                b.Property<string>("Note")
                    .HasMaxLength(500);

                // OperationNumber is a nullable int, so a detail row need not carry one. The
                // composite index below still includes such rows, with NULL in that key position.
                b.Property<int?>("OperationNumber");

                b.Property<int>("OperationType");

                b.HasKey("Id");

                b.HasIndex("AccountId");

                // The order of a composite index decides which queries can seek on it. It serves
                // filters on Date, on Date plus OperationNumber, or on all three, but a filter on
                // OperationType alone cannot use it to seek.
                b.HasIndex("Date", "OperationNumber", "OperationType");

                b.ToTable("AccountDetails");
            });

            // AccountsTree rows form a hierarchy through the nullable ParentId, with a Level int,
            // a Nature int and two permission-style bools. Name and Number are both required.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.AccountingComponent.BonodAccount.AccountsTree", b =>
            {
                b.Property<Guid>("Id")
                    .ValueGeneratedOnAdd();

                b.Property<bool>("CanDelete");

                b.Property<bool>("CanUserAddAccount");

                // Level is indexed on its own, so queries that pick all nodes at one depth seek on
                // it.
                b.Property<int>("Level");

                b.Property<string>("Name")
                    .IsRequired()
                    .HasMaxLength(1000);

                b.Property<int>("Nature");

                b.Property<string>("Number")
                    .IsRequired()
                    .HasMaxLength(255);

                // ParentId is nullable, so top-level nodes store NULL. The self-referencing
                // foreign key is added in the second pass without an explicit delete rule.
                b.Property<Guid?>("ParentId");

                b.HasKey("Id");

                b.HasIndex("Level");

                // Unlike Account's pair index, tree node names are unique across the whole table,
                // not per Type or per parent. Numbers are unique the same way.
                b.HasIndex("Name")
                    .IsUnique();

                b.HasIndex("Number")
                    .IsUnique();

                b.HasIndex("ParentId");

                b.ToTable("AccountsTrees");
            });

            // Bank has a required Name of up to 100 characters and an IsDeleted flag. The unique
            // Name index has no filter on IsDeleted, so a row that is only flagged as deleted
            // still holds its name and a new bank cannot reuse it.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.Bank", b =>
            {
                b.Property<Guid>("Id")
                    .ValueGeneratedOnAdd();

                b.Property<bool>("IsDeleted");

                b.Property<string>("Name")
                    .IsRequired()
                    .HasMaxLength(100);

                b.HasKey("Id");

                b.HasIndex("Name")
                    .IsUnique();

                b.ToTable("Banks");
            });

            // ClaimsMenuDetail rows tie a ClaimsMenu to an Account through SupplierAccountId, with
            // an int Number, a bool Status and a decimal(18, 3) Value. Both links are indexed and,
            // in the second pass, both cascade.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.ClaimsMenuDetails.ClaimsMenuDetail", b =>
            {
                b.Property<Guid>("Id")
                    .ValueGeneratedOnAdd();

                b.Property<Guid>("ClaimsMenuId");

                b.Property<int>("Number");

                b.Property<bool>("Status");

                b.Property<Guid>("SupplierAccountId");

                b.Property<decimal>("Value")
                    .HasColumnType("decimal(18, 3)");

                b.HasKey("Id");

                b.HasIndex("ClaimsMenuId");

                b.HasIndex("SupplierAccountId");

                b.ToTable("ClaimsMenuDetails");
            });

            // ClaimsMenu rows carry a date, an hour range and a total Value. FromHour and ToHour
            // are TimeSpan values, which map to SQL Server time. That type ranges from 00:00 to
            // just under 24:00, so a TimeSpan of one day or more fails on save.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.ClaimsMenus.ClaimsMenu", b =>
            {
                b.Property<Guid>("Id")
                    .ValueGeneratedOnAdd();

                b.Property<DateTime>("Date");

                b.Property<TimeSpan>("FromHour");

                b.Property<int>("Number");

                b.Property<TimeSpan>("ToHour");

                b.Property<decimal>("Value")
                    .HasColumnType("decimal(18, 3)");

                b.HasKey("Id");

                b.ToTable("ClaimsMenus");
            });

            // Info is the one entity keyed by a string rather than a Guid. EF Core gives string
            // key columns on SQL Server nvarchar(450), which at 2 bytes per character stays within
            // the 900-byte key limit. Value is nvarchar(max), so no length is enforced on it.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.CompanyInfos.Info", b =>
            {
                b.Property<string>("Id")
                    .ValueGeneratedOnAdd();

                b.Property<string>("Value")
                    .HasColumnType("nvarchar(max)");

                b.HasKey("Id");

                b.ToTable("Infos");
            });

            // Currency has a required Name, an optional Code and a decimal(18, 3) ExchangeRate. A
            // rate of 0.12345 keeps only 0.123, so rates needing more than three fractional digits
            // lose precision. Code has no index here, so two currencies may share a code.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.Currency", b =>
            {
                b.Property<Guid>("Id")
                    .ValueGeneratedOnAdd();

                b.Property<string>("Code")
                    .HasMaxLength(255);

                b.Property<decimal>("ExchangeRate")
                    .HasColumnType("decimal(18, 3)");

                b.Property<bool>("IsEditable");

                b.Property<string>("Name")
                    .IsRequired()
                    .HasMaxLength(1000);

                b.HasKey("Id");

                b.ToTable("Currencies");
            });

            // CustomerCommission rows record a decimal(18, 3) Value and an IsPaid flag for one
            // Account and one SalesInvoice. Both foreign keys are indexed; the second pass makes
            // the account link Restrict and the invoice link Cascade.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.CustomerCommissions.CustomerCommission", b =>
            {
                b.Property<Guid>("Id")
                    .ValueGeneratedOnAdd();

                b.Property<Guid>("AccountId");

                b.Property<bool>("IsPaid");

                b.Property<Guid>("SalesInvoiceId");

                b.Property<decimal>("Value")
                    .HasColumnType("decimal(18, 3)");

                b.HasKey("Id");

                b.HasIndex("AccountId");

                b.HasIndex("SalesInvoiceId");

                b.ToTable("CustomerCommissions");
            });

            // Customer rows link one-to-one to an Account and carry contact fields, a decimal(18,
            // 3) AllowedValue, an int MaximumPaymentPeriod and several flags. The Type byte takes
            // part in the unique number index below.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.Customers.Customer", b =>
            {
                b.Property<Guid>("Id")
                    .ValueGeneratedOnAdd();

                b.Property<Guid>("AccountId");

                b.Property<decimal>("AllowedValue")
                    .HasColumnType("decimal(18, 3)");

                b.Property<string>("Email")
                    .HasMaxLength(100);

                b.Property<bool>("IsCompletedData");

                b.Property<bool>("IsDeleted");

                b.Property<bool>("IsVIP");

                b.Property<int>("MaximumPaymentPeriod");

                b.Property<string>("Note")
                    .HasMaxLength(500);

                b.Property<int>("Number");

                b.Property<string>("PhoneNumber")
                    .HasMaxLength(50);

                b.Property<string>("SecondPhoneNumber")
                    .HasMaxLength(50);

                // StartDate is stored as Date, so only the calendar day survives.
                b.Property<DateTime>("StartDate")
                    .HasColumnType("Date");

                b.Property<byte>("Type");

                b.HasKey("Id");

                // The unique AccountId index is what makes the Account link one-to-one at the
                // database level: no two customers can point at the same account.
                b.HasIndex("AccountId")
                    .IsUnique();

                // Customer numbers are unique per Type, not overall. Number 7 may exist once for
                // each Type value, but twice for the same Type is rejected.
                b.HasIndex("Number", "Type")
                    .IsUnique();

                // A non-unique composite index on both phone numbers and the completeness flag.
                // Because PhoneNumber leads, a search on SecondPhoneNumber alone cannot seek on
                // it.
                b.HasIndex("PhoneNumber", "SecondPhoneNumber", "IsCompletedData");

                b.ToTable("Customers");
            });

            // Expense adds a Classification byte and an IsDeleted flag to an Account. The unique
            // AccountId index limits each account to one expense row, which matches the one-to-one
            // link in the second pass.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.Expenses.Expense", b =>
            {
                b.Property<Guid>("Id")
                    .ValueGeneratedOnAdd();

                b.Property<Guid>("AccountId");

                b.Property<byte>("Classification");

                b.Property<bool>("IsDeleted");

                b.HasKey("Id");

                b.HasIndex("AccountId")
                    .IsUnique();

                b.ToTable("Expenses");
            });

            // FastMenu has only an optional Name of up to 255 characters, plus its key.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.FastMenus.FastMenu", b =>
            {
                b.Property<Guid>("Id")
                    .ValueGeneratedOnAdd();

                b.Property<string>("Name")
                    .HasMaxLength(255);

                b.HasKey("Id");

                // Name is optional, so the unique index is filtered to [Name] IS NOT NULL. Without
                // the filter SQL Server treats NULLs as equal and would allow only one unnamed
                // menu. With it, any number of unnamed menus can exist while two equal names are
                // still rejected.
                b.HasIndex("Name")
                    .IsUnique()
                    .HasFilter("[Name] IS NOT NULL");

                b.ToTable("FastMenus");
            });

            // FastMenuItem rows join FastMenus to Items, with each foreign key indexed on its own.
            // In the second pass both links cascade, so deleting either the menu or the item
            // removes the join row.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.FastMenusItems.FastMenuItem", b =>
            {
                b.Property<Guid>("Id")
                    .ValueGeneratedOnAdd();

                b.Property<Guid>("FastMenuId");

                b.Property<Guid>("ItemId");

                b.HasKey("Id");

                b.HasIndex("FastMenuId");

                b.HasIndex("ItemId");

                b.ToTable("FastMenuItems");
            });

            // Group has a required, unique Name of up to 1000 characters. Users and
            // GroupPermissions hang off it in the second pass.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.Group", b =>
            {
                b.Property<Guid>("Id")
                    .ValueGeneratedOnAdd();

                b.Property<string>("Name")
                    .IsRequired()
                    .HasMaxLength(1000);

                b.HasKey("Id");

                b.HasIndex("Name")
                    .IsUnique();

                b.ToTable("Groups");
            });

            // GroupPermission rows join Groups to Permissions. Both links cascade, so removing
            // either side removes the pairing.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.GroupPermission", b =>
            {
                b.Property<Guid>("Id")
                    .ValueGeneratedOnAdd();

                b.Property<Guid>("GroupId");

                b.Property<Guid>("PermissionId");

                b.HasKey("Id");

                b.HasIndex("GroupId");

                b.HasIndex("PermissionId");

                b.ToTable("GroupPermissions");
            });

            // Inventory rows hold a required, unique Name, a decimal(18, 3) RentValue and flags
            // for default and deleted. Area is a C# float, which maps to SQL Server real, a 4-byte
            // floating-point type that keeps about 7 significant digits.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.Inventory", b =>
            {
                b.Property<Guid>("Id")
                    .ValueGeneratedOnAdd();

                b.Property<float>("Area");

                b.Property<bool>("IsDefault");

                b.Property<bool>("IsDeleted");

                b.Property<string>("Name")
                    .IsRequired()
                    .HasMaxLength(1000);

                // PlaseId is a string with no length, so it maps to nvarchar(max), and no foreign
                // key is declared on it in this model.
                b.Property<string>("PlaseId");

                b.Property<decimal>("RentValue")
                    .HasColumnType("decimal(18, 3)");

                // StartDate keeps only the day.
                b.Property<DateTime>("StartDate")
                    .HasColumnType("Date");

                b.HasKey("Id");

                b.HasIndex("Name")
                    .IsUnique();

                b.ToTable("Inventories");
            });

            // InventoryDetail rows hold stock of one Item in one Inventory, tied back to the
            // PurchaseInvoicedetail it came in on, with an AvailableQuantity and three price
            // columns.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.InventoryDetails.InventoryDetail", b =>
            {
                b.Property<Guid>("Id")
                    .ValueGeneratedOnAdd();

                b.Property<int>("AvailableQuantity");

                b.Property<Guid>("InventoryId");

                // ItemExpiryDate is nullable and indexed on its own. Rows without an expiry date
                // hold NULL, and the value is datetime2 because no column type is set.
                b.Property<DateTime?>("ItemExpiryDate");

                b.Property<Guid>("ItemId");

                // These price columns use decimal(18, 9): nine fractional digits leave nine before
                // the point. The largest value that fits is 999999999.999999999, so an amount of
                // 1000000000 fails on save.
                b.Property<decimal>("PurchaseExpenses")
                    .HasColumnType("decimal(18, 9)");

                b.Property<Guid>("PurchaseInvoicedetailId");

                b.Property<decimal>("PurchaseOutReduction")
                    .HasColumnType("decimal(18, 9)");

                b.Property<decimal>("PurchasePrice")
                    .HasColumnType("decimal(18, 9)");

                // State is a byte, stored as tinyint with a range of 0 to 255.
                b.Property<byte>("State");

                b.HasKey("Id");

                b.HasIndex("InventoryId");

                b.HasIndex("ItemExpiryDate");

                b.HasIndex("ItemId");

                b.HasIndex("PurchaseInvoicedetailId");

                b.ToTable("InventoryDetails");
            });

            // InventoryMovementDetail rows list, for one InventoryMovement, an Item with separate
            // int box and piece quantities. Both foreign keys are indexed and cascade in the
            // second pass.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.InventoryMovementDetails.InventoryMovementDetail", b =>
            {
                b.Property<Guid>("Id")
                    .ValueGeneratedOnAdd();

                b.Property<Guid>("InventoryMovementId");

                b.Property<Guid>("ItemId");

                b.Property<int>("SizingBoxQuantity");

                b.Property<int>("SizingPieceQuantity");

                b.HasKey("Id");

                b.HasIndex("InventoryMovementId");

                b.HasIndex("ItemId");

                b.ToTable("InventoryMovementDetails");
            });

            // InventoryMovement rows record a transfer between two Inventory rows by one User,
            // with a Date-typed day, a Note of up to 1000 characters and a unique Number.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.InventoryMovements.InventoryMovement", b =>
            {
                b.Property<Guid>("Id")
                    .ValueGeneratedOnAdd();

                b.Property<DateTime>("Date")
                    .HasColumnType("Date");

                // FromInventoryId and ToInventoryId both point at Inventories. The second pass
                // sets both to Restrict, so neither inventory can be deleted while a movement
                // names it.
                b.Property<Guid>("FromInventoryId");

                b.Property<string>("Note")
                    .HasMaxLength(1000);

                b.Property<int>("Number");

                b.Property<Guid>("ToInventoryId");

                b.Property<Guid>("UserId");

                b.HasKey("Id");

                b.HasIndex("Date");

                b.HasIndex("FromInventoryId");

                // Movement numbers are unique across all movements, not per inventory or per user.
                b.HasIndex("Number")
                    .IsUnique();

                b.HasIndex("ToInventoryId");

                b.HasIndex("UserId");

                b.ToTable("InventoryMovemens");
            });

            // Category is the entity this migration's Up targets. The unique Name index declared
            // below is the model-side twin of IX_Categories_Name, so the model and database agree
            // after Up and differ again after Down.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.ItemComponent.Category", b =>
            {
                b.Property<Guid>("Id")
                    .ValueGeneratedOnAdd();

                // Name is required nvarchar(100), so every row has a value and the unique index
                // needs no NULL filter.
                b.Property<string>("Name")
                    .IsRequired()
                    .HasMaxLength(100);

                // ParentId is nullable; root categories store NULL and subcategories point at
                // another Category.
                b.Property<Guid?>("ParentId");

                b.HasKey("Id");

                // Because the index covers Name alone, uniqueness spans the whole category tree.
                // The same name cannot be used under two different parents, unlike Places, whose
                // unique index pairs Name with ParentId.
                b.HasIndex("Name")
                    .IsUnique();

                // The ParentId index lets children of one category be found by seeking rather than
                // scanning.
                b.HasIndex("ParentId");

                b.ToTable("Categories");
            });

            // Item rows belong to one Category and carry a required Name, a unique ItemNumber,
            // alert flags, packing counts, an optional Image and an IsDeleted flag.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.ItemComponent.Item", b =>
            {
                b.Property<Guid>("Id")
                    .ValueGeneratedOnAdd();

                b.Property<bool>("AlertInPurchase");

                b.Property<bool>("AlertInSales");

                b.Property<int>("BoxesBalaita");

                b.Property<int>("Boxescontainer20");

                b.Property<int>("Boxescontainer40");

                b.Property<Guid>("CategoryId");

                b.Property<string>("Country")
                    .HasMaxLength(1000);

                // byte[] with no length maps to varbinary(max), so the image size is bounded only
                // by the 2 GB limit of max types.
                b.Property<byte[]>("Image");

                b.Property<bool>("IsDeleted");

                b.Property<int>("ItemNumber");

                b.Property<int>("MinimumQuantity");

                b.Property<string>("Name")
                    .IsRequired()
                    .HasMaxLength(1000);

                b.Property<int>("NumberAlarmDays");

                b.Property<int>("Sizelevel");

                b.Property<string>("Tariff")
                    .HasMaxLength(1000);

                // Weightbox is a C# float and maps to SQL Server real.
                b.Property<float>("Weightbox");

                b.HasKey("Id");

                b.HasIndex("CategoryId");

                // ItemNumber and Name are each unique on their own, so neither can repeat even
                // across categories.
                b.HasIndex("ItemNumber")
                    .IsUnique();

                b.HasIndex("Name")
                    .IsUnique();

                // A non-unique composite index on Country then Tariff. It serves filters on
                // Country, or on both, but not on Tariff alone.
                b.HasIndex("Country", "Tariff");

                b.ToTable("Items");
            });

            // ItemMeasureUnit rows pair an Item with a MeasureUnit and give that pairing a Price,
            // a Quantity and an optional Barcode. Item movements and the rows of sales, purchases
            // and both kinds of returns point here rather than at Item directly.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.ItemComponent.ItemMeasureUnit", b =>
            {
                b.Property<Guid>("Id")
                    .ValueGeneratedOnAdd();

                // Barcode is nvarchar(4000) and indexed without uniqueness, so more than one row
                // may share a barcode.
                b.Property<string>("Barcode")
                    .HasMaxLength(4000);

                b.Property<Guid>("ItemId");

                b.Property<Guid>("MeasureUnitId");

                b.Property<decimal>("Price")
                    .HasColumnType("decimal(18, 3)");

                b.Property<int>("Quantity")
                    .HasMaxLength(1000);

                b.HasKey("Id");

                b.HasIndex("Barcode");

                b.HasIndex("ItemId");

                b.HasIndex("MeasureUnitId");

                b.ToTable("ItemMeasureUnits");
            });

            // ItemMovement rows log a Quantity of one ItemMeasureUnit on a Date-typed day, with an
            // int ItemMovementType, an OperationNumber and the target account's name kept as text.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.ItemComponent.ItemMovements.ItemMovement", b =>
            {
                b.Property<Guid>("Id")
                    .ValueGeneratedOnAdd();

                b.Property<DateTime>("Date")
                    .HasColumnType("Date");

                b.Property<Guid>("ItemMeasureUnitId");

                b.Property<int>("ItemMovementType");

                b.Property<int>("OperationNumber");

                b.Property<int>("Quantity");

                // TargetAccountName is plain text of up to 1000 characters, not a foreign key, so
                // renaming an account does not change rows already written.
                b.Property<string>("TargetAccountName")
                    .HasMaxLength(1000);

                b.HasKey("Id");

                b.HasIndex("ItemMeasureUnitId");

                // The composite index on Date then ItemMovementType supports date-range queries
                // that also narrow by type.
                b.HasIndex("Date", "ItemMovementType");

                b.ToTable("ItemMovements");
            });

            // MeasureUnit has a required, unique Name of up to 255 characters.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.ItemComponent.MeasureUnit", b =>
            {
                b.Property<Guid>("Id")
                    .ValueGeneratedOnAdd();

                b.Property<string>("Name")
                    .IsRequired()
                    .HasMaxLength(255);

                b.HasKey("Id");

                b.HasIndex("Name")
                    .IsUnique();

                b.ToTable("MeasureUnits");
            });

            // ItemDamageDetail rows list, for one ItemDamage, an Item and the Inventory it was in,
            // with separate box and piece quantities. All three links are indexed and cascade in
            // the second pass.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.ItemDamageDetails.ItemDamageDetail", b =>
            {
                b.Property<Guid>("Id")
                    .ValueGeneratedOnAdd();

                b.Property<Guid>("InventoryId");

                b.Property<Guid>("ItemDamageId");

                b.Property<Guid>("ItemId");

                b.Property<int>("SizingBoxQuantity");

                b.Property<int>("SizingPieceQuantity");

                b.HasKey("Id");

                b.HasIndex("InventoryId");

                b.HasIndex("ItemDamageId");

                b.HasIndex("ItemId");

                b.ToTable("ItemDamageDetails");
            });

            // ItemDamage rows hold a unique Number, an int DamageState, a Date-typed day, a
            // decimal(18, 3) TotalPrice and the User who recorded them.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.ItemDamages.ItemDamage", b =>
            {
                b.Property<Guid>("Id")
                    .ValueGeneratedOnAdd();

                b.Property<int>("DamageState");

                b.Property<DateTime>("Date")
                    .HasColumnType("Date");

                b.Property<string>("Note")
                    .HasMaxLength(1000);

                b.Property<int>("Number");

                b.Property<decimal>("TotalPrice")
                    .HasColumnType("decimal(18, 3)");

                b.Property<Guid>("UserId");

                b.HasKey("Id");

                b.HasIndex("Number")
                    .IsUnique();

                b.HasIndex("UserId");

                b.ToTable("ItemDamages");
            });

            // ItemGroupItem rows join ItemGroups to Items. Both links cascade, so deleting either
            // side removes the join row.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.ItemGroupItems.ItemGroupItem", b =>
            {
                b.Property<Guid>("Id")
                    .ValueGeneratedOnAdd();

                b.Property<Guid>("ItemGroupId");

                b.Property<Guid>("ItemId");

                b.HasKey("Id");

                b.HasIndex("ItemGroupId");

                b.HasIndex("ItemId");

                b.ToTable("ItemGroupItems");
            });

            // ItemGroup has an optional Name with an int Quantity and Sizelevel.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.ItemGroups.ItemGroup", b =>
            {
                b.Property<Guid>("Id")
                    .ValueGeneratedOnAdd();

                b.Property<string>("Name")
                    .HasMaxLength(255);

                b.Property<int>("Quantity");

                b.Property<int>("Sizelevel");

                b.HasKey("Id");

                // Like FastMenu, the optional Name gets a unique index filtered to non-NULL
                // values, so many unnamed groups may coexist while duplicate names are rejected.
                b.HasIndex("Name")
                    .IsUnique()
                    .HasFilter("[Name] IS NOT NULL");

                b.ToTable("ItemGroups");
            });

            // Marketer rows extend one Customer, one-to-one through the unique CustomerId index,
            // with card and passport numbers, a Classification byte and two links to Places:
            // MarketingAreaId and StreetId.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.Marketers.Marketer", b =>
            {
                b.Property<Guid>("Id")
                    .ValueGeneratedOnAdd();

                b.Property<string>("CardNumber")
                    .HasMaxLength(100);

                b.Property<byte>("Classification");

                b.Property<Guid>("CustomerId");

                b.Property<Guid>("MarketingAreaId");

                b.Property<string>("PassportNumber")
                    .HasMaxLength(100);

                b.Property<Guid>("StreetId");

                b.HasKey("Id");

                // The unique CustomerId index limits each customer to at most one Marketer row.
                b.HasIndex("CustomerId")
                    .IsUnique();

                b.HasIndex("MarketingAreaId");

                b.HasIndex("StreetId");

                b.ToTable("Marketers");
            });

            // Market rows also extend one Customer one-to-one and add an OwnerName and a StreetId
            // link to Places.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.Markets.Market", b =>
            {
                b.Property<Guid>("Id")
                    .ValueGeneratedOnAdd();

                b.Property<byte>("Classification");

                b.Property<Guid>("CustomerId");

                b.Property<string>("OwnerName")
                    .HasMaxLength(100);

                b.Property<Guid>("StreetId");

                b.HasKey("Id");

                b.HasIndex("CustomerId")
                    .IsUnique();

                b.HasIndex("StreetId");

                b.ToTable("Markets");
            });

            // PaymentMethod rows tie an Account to a Bank with a required, unique
            // BankAccountNumber and an int PaymentType. AccountId is not unique, so one account
            // may have several payment methods.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.PaymentMethod", b =>
            {
                b.Property<Guid>("Id")
                    .ValueGeneratedOnAdd();

                b.Property<Guid>("AccountId");

                b.Property<string>("BankAccountNumber")
                    .IsRequired()
                    .HasMaxLength(1000);

                b.Property<Guid>("BankId");

                b.Property<bool>("IsDeleted");

                b.Property<int>("PaymentType");

                b.HasKey("Id");

                b.HasIndex("AccountId");

                // Bank account numbers are unique across all payment methods, including rows
                // flagged IsDeleted, because the index has no filter.
                b.HasIndex("BankAccountNumber")
                    .IsUnique();

                b.HasIndex("BankId");

                b.ToTable("PaymentMethods");
            });

            // Permission has only an optional Name with no index, so names may repeat.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.Permission", b =>
            {
                b.Property<Guid>("Id")
                    .ValueGeneratedOnAdd();

                b.Property<string>("Name")
                    .HasMaxLength(255);

                b.HasKey("Id");

                b.ToTable("Permissions");
            });

            // Place rows form a hierarchy through the nullable ParentId and carry a required Name
            // and an int PlaceType. Marketers, Markets and Suppliers point at places.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.Places.Place", b =>
            {
                b.Property<Guid>("Id")
                    .ValueGeneratedOnAdd();

                b.Property<string>("Name")
                    .IsRequired()
                    .HasMaxLength(1000);

                b.Property<Guid?>("ParentId");

                b.Property<int>("PlaceType");

                b.HasKey("Id");

                b.HasIndex("ParentId");

                // Unique on (Name, ParentId), so the same name may repeat under different parents.
                // ParentId is nullable, the index has no filter, and SQL Server treats NULLs as
                // equal in unique indexes, so two top-level places with the same name are still
                // rejected.
                b.HasIndex("Name", "ParentId")
                    .IsUnique();

                b.ToTable("Places");
            });

            // PurchaseExpense rows charge a decimal(18, 3) Value of one Expense to one
            // PurchaseInvoice.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.PurchaseExpenses.PurchaseExpense", b =>
            {
                b.Property<Guid>("Id")
                    .ValueGeneratedOnAdd();

                b.Property<Guid>("ExpenseId");

                b.Property<Guid>("PurchaseInvoiceId");

                b.Property<decimal>("Value")
                    .HasColumnType("decimal(18, 3)");

                b.HasKey("Id");

                b.HasIndex("ExpenseId");

                b.HasIndex("PurchaseInvoiceId");

                b.ToTable("PurchaseExpenses");
            });

            // PurchaseInvoice is the widest entity: a currency with two exchange rates, several
            // dates, totals, the receiving Inventory, a paying Account and a target Account, the
            // User, and an optional supplier invoice number.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.PurchaseInvoices.PurchaseInvoice", b =>
            {
                b.Property<Guid>("Id")
                    .ValueGeneratedOnAdd();

                b.Property<int>("Classification");

                b.Property<Guid>("CurrencyId");

                // Date uses datetime rather than Date or the datetime2 default. It keeps the time
                // of day but rounds to steps of .000, .003 or .007 seconds, so two times a
                // millisecond apart can read back equal.
                b.Property<DateTime>("Date")
                    .HasColumnType("datetime");

                b.Property<decimal>("ExchangeRate")
                    .HasColumnType("decimal(18, 3)");

                // ExpectedArravalDate, ExpectedExitDate and SupplierInvoiceDate are Date-typed and
                // keep only the day.
                b.Property<DateTime>("ExpectedArravalDate")
                    .HasColumnType("Date");

                b.Property<DateTime>("ExpectedExitDate")
                    .HasColumnType("Date");

                b.Property<string>("ImagePath")
                    .HasMaxLength(1000);

                b.Property<Guid>("InventoryId");

                b.Property<bool>("IsCertified");

                // Month is a byte stored as tinyint and Year an int. They are separate columns
                // from Date, so nothing here keeps them consistent with it.
                b.Property<byte>("Month");

                // NewExchangeRate sits beside ExchangeRate, and both keep three fractional digits.
                b.Property<decimal>("NewExchangeRate")
                    .HasColumnType("decimal(18, 3)");

                b.Property<string>("Note")
                    .HasMaxLength(4000);

                b.Property<int>("Number");

                b.Property<decimal>("PaidValue")
                    .HasColumnType("decimal(18, 3)");

                b.Property<Guid>("PaymentAccountId");

                b.Property<int>("PolicyNumber");

                b.Property<int>("Status");

                b.Property<DateTime>("SupplierInvoiceDate")
                    .HasColumnType("Date");

                b.Property<string>("SupplierInvoiceNumber")
                    .HasMaxLength(1000);

                b.Property<Guid>("TargetAccountId");

                b.Property<decimal>("Totel")
                    .HasColumnType("decimal(18, 3)");

                b.Property<decimal>("TotelExpenses")
                    .HasColumnType("decimal(18, 3)");

                b.Property<decimal>("TotelLiby")
                    .HasColumnType("decimal(18, 3)");

                b.Property<decimal>("TotelReduction")
                    .HasColumnType("decimal(18, 3)");

                b.Property<int>("Type");

                b.Property<Guid>("UserId");

                b.Property<int>("Year");

                b.HasKey("Id");

                b.HasIndex("CurrencyId");

                b.HasIndex("InventoryId");

                // Purchase invoice numbers are unique across all invoices, whatever their Type or
                // Status.
                b.HasIndex("Number")
                    .IsUnique();

                b.HasIndex("PaymentAccountId");

                b.HasIndex("TargetAccountId");

                b.HasIndex("UserId");

                // A non-unique composite index led by SupplierInvoiceNumber. It serves lookups by
                // supplier invoice number, optionally narrowed by Date and then Status.
                b.HasIndex("SupplierInvoiceNumber", "Date", "Status");

                b.ToTable("PurchaseInvoices");
            });

            // PurchaseInvoicedetail rows are the lines of one PurchaseInvoice: an ItemMeasureUnit,
            // a Quantity, prices, reductions, expenses and an optional ExpiryDate. InventoryDetail
            // rows point back at them.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.PurchaseInvoices.PurchaseInvoicedetail", b =>
            {
                b.Property<Guid>("Id")
                    .ValueGeneratedOnAdd();

                // ExpiryDate is nullable, so a line may carry no expiry date, and it is datetime2
                // because no column type is set.
                b.Property<DateTime?>("ExpiryDate");

                b.Property<Guid>("ItemMeasureUnitId");

                b.Property<decimal>("LibyPrice")
                    .HasColumnType("decimal(18, 3)");

                b.Property<decimal>("Price")
                    .HasColumnType("decimal(18, 3)");

                b.Property<Guid>("PurchaseInvoiceId");

                b.Property<int>("Quantity");

                b.Property<decimal>("Reduction")
                    .HasColumnType("decimal(18, 3)");

                b.Property<decimal>("TotalExpenses")
                    .HasColumnType("decimal(18, 3)");

                b.Property<decimal>("TotelReduction")
                    .HasColumnType("decimal(18, 3)");

                b.HasKey("Id");

                b.HasIndex("ItemMeasureUnitId");

                b.HasIndex("PurchaseInvoiceId");

                b.ToTable("PurchaseInvoicedetails");
            });

            // RecoveredPurchaseDetail rows are the lines of one RecoveredPurchase: an
            // ItemMeasureUnit with an int Quantity and a decimal(18, 3) Price.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.RecoveredPurchaseDetails.RecoveredPurchaseDetail", b =>
            {
                b.Property<Guid>("Id")
                    .ValueGeneratedOnAdd();

                b.Property<Guid>("ItemMeasureUnitId");

                b.Property<decimal>("Price")
                    .HasColumnType("decimal(18, 3)");

                b.Property<int>("Quantity");

                b.Property<Guid>("RecoveredPurchaseId");

                b.HasKey("Id");

                b.HasIndex("ItemMeasureUnitId");

                b.HasIndex("RecoveredPurchaseId");

                b.ToTable("RecoveredPurchaseDetails");
            });

            // RecoveredPurchase rows belong to one PurchaseInvoice and one User, with a unique
            // Number, a datetime2 Date and a decimal(18, 3) total.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.RecoveredPurchases.RecoveredPurchase", b =>
            {
                b.Property<Guid>("Id")
                    .ValueGeneratedOnAdd();

                b.Property<DateTime>("Date");

                b.Property<int>("Number");

                b.Property<Guid>("PurchaseInvoiceId");

                b.Property<decimal>("Totel")
                    .HasColumnType("decimal(18, 3)");

                b.Property<Guid>("UserId");

                b.HasKey("Id");

                b.HasIndex("Date");

                b.HasIndex("Number")
                    .IsUnique();

                b.HasIndex("PurchaseInvoiceId");

                b.HasIndex("UserId");

                b.ToTable("RecoveredPurchases");
            });

            // RecoveredSale rows belong to one SalesInvoice and one User, with a unique Number, a
            // Date-typed day and a decimal(18, 3) Total.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.RecoveredSales.RecoveredSale", b =>
            {
                b.Property<Guid>("Id")
                    .ValueGeneratedOnAdd();

                b.Property<DateTime>("Date")
                    .HasColumnType("Date");

                b.Property<int>("Number");

                b.Property<Guid>("SalesInvoiceId");

                b.Property<decimal>("Total")
                    .HasColumnType("decimal(18, 3)");

                b.Property<Guid>("UserId");

                b.HasKey("Id");

                b.HasIndex("Date");

                b.HasIndex("Number")
                    .IsUnique();

                b.HasIndex("SalesInvoiceId");

                b.HasIndex("UserId");

                b.ToTable("RecoveredSales");
            });

            // RecoveredSaleDetail rows are the lines of one RecoveredSale: an ItemMeasureUnit, a
            // Quantity, a Price and a TotalPrice.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.RecoveredSales.RecoveredSaleDetail", b =>
            {
                b.Property<Guid>("Id")
                    .ValueGeneratedOnAdd();

                b.Property<Guid>("ItemMeasureUnitId");

                // Price and TotalPrice have no column type, so EF Core falls back to decimal(18,
                // 2) on SQL Server. A value such as 12.345 keeps two fractional digits here, while
                // the sales invoice lines keep three.
                b.Property<decimal>("Price");

                b.Property<int>("Quantity");

                b.Property<Guid>("RecoveredSaleId");

                b.Property<decimal>("TotalPrice");

                b.HasKey("Id");

                b.HasIndex("ItemMeasureUnitId");

                b.HasIndex("RecoveredSaleId");

                b.ToTable("RecoveredSaleDetails");
            });

            // SalesDetailLocation rows link a SalesInvoiceDetail, through SalesDetailId, to an
            // InventoryDetail, with int Quantity, RecoveredQuantity and OrderNumber values.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.SalesInvoices.SalesDetailLocation", b =>
            {
                b.Property<Guid>("Id")
                    .ValueGeneratedOnAdd();

                b.Property<Guid>("InventoryDetailId");

                b.Property<int>("OrderNumber");

                b.Property<int>("Quantity");

                b.Property<int>("RecoveredQuantity");

                b.Property<Guid>("SalesDetailId");

                b.HasKey("Id");

                b.HasIndex("InventoryDetailId");

                b.HasIndex("SalesDetailId");

                b.ToTable("SalesDetailLocation");
            });

            // SalesInvoice rows hold a unique Number, a datetime2 Date, totals, and three Account
            // links: an optional marketer account, a required payment account and a required
            // target account.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.SalesInvoices.SalesInvoice", b =>
            {
                b.Property<Guid>("Id")
                    .ValueGeneratedOnAdd();

                b.Property<DateTime>("Date");

                // MarketerAccountId is a nullable Guid, so an invoice may have no marketer
                // account. PaymentAccountId and TargetAccountId are required.
                b.Property<Guid?>("MarketerAccountId");

                b.Property<decimal>("NetValue")
                    .HasColumnType("decimal(18, 3)");

                b.Property<string>("Note")
                    .HasMaxLength(500);

                b.Property<int>("Number");

                b.Property<decimal>("PaidValue")
                    .HasColumnType("decimal(18, 3)");

                b.Property<Guid>("PaymentAccountId");

                b.Property<Guid>("TargetAccountId");

                b.Property<decimal>("TotalReduction")
                    .HasColumnType("decimal(18, 3)");

                b.Property<decimal>("TotalValue")
                    .HasColumnType("decimal(18, 3)");

                b.Property<int>("Type");

                b.Property<Guid>("UserId");

                b.HasKey("Id");

                b.HasIndex("MarketerAccountId");

                // Sales invoice numbers are unique across all invoices, whatever their Type.
                b.HasIndex("Number")
                    .IsUnique();

                b.HasIndex("PaymentAccountId");

                b.HasIndex("TargetAccountId");

                b.HasIndex("UserId");

                // A composite index on Date then TotalValue serves date-range queries and lets
                // them narrow or sort by total within a date.
                b.HasIndex("Date", "TotalValue");

                b.ToTable("SalesInvoices");
            });

            // SalesInvoiceDetail rows are the lines of one SalesInvoice: an ItemMeasureUnit, a
            // Quantity, a Price, reductions and a NetValue, all in decimal(18, 3).
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.SalesInvoices.SalesInvoiceDetail", b =>
            {
                b.Property<Guid>("Id")
                    .ValueGeneratedOnAdd();

                b.Property<decimal>("InvoicePercentageReduction")
                    .HasColumnType("decimal(18, 3)");

                b.Property<Guid>("ItemMeasureUnitId");

                b.Property<decimal>("NetValue")
                    .HasColumnType("decimal(18, 3)");

                b.Property<decimal>("Price")
                    .HasColumnType("decimal(18, 3)");

                b.Property<int>("Quantity");

                b.Property<decimal>("Reduction")
                    .HasColumnType("decimal(18, 3)");

                b.Property<Guid>("SalesInvoiceId");

                b.Property<decimal>("TotalPrice")
                    .HasColumnType("decimal(18, 3)");

                b.HasKey("Id");

                b.HasIndex("ItemMeasureUnitId");

                b.HasIndex("SalesInvoiceId");

                b.ToTable("SalesInvoiceDetails");
            });

            // Session rows belong to one User and carry an InitialValue, a StartDate and a
            // nullable EndDate.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.Sessions.Session", b =>
            {
                b.Property<Guid>("Id")
                    .ValueGeneratedOnAdd();

                // EndDate is nullable, so a session row can exist before any end is recorded.
                b.Property<DateTime?>("EndDate");

                b.Property<decimal>("InitialValue")
                    .HasColumnType("decimal(18, 3)");

                b.Property<DateTime>("StartDate");

                b.Property<Guid>("UserId");

                b.HasKey("Id");

                b.HasIndex("UserId");

                // The composite index on StartDate then EndDate serves queries by start time,
                // optionally narrowed by end.
                b.HasIndex("StartDate", "EndDate");

                b.ToTable("Sessions");
            });

            // SessionDetail rows record a Value and an int OperationType against one Session and
            // one paying Account, on a datetime2 Date.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.Sessions.SessionDetail", b =>
            {
                b.Property<Guid>("Id")
                    .ValueGeneratedOnAdd();

                b.Property<DateTime>("Date");

                b.Property<int>("OperationType");

                b.Property<Guid>("PaymentAccountId");

                b.Property<Guid>("SessionId");

                b.Property<decimal>("Value")
                    .HasColumnType("decimal(18, 3)");

                b.HasKey("Id");

                b.HasIndex("PaymentAccountId");

                b.HasIndex("SessionId");

                b.ToTable("SessionDetails");
            });

            // Supplier rows link one-to-one to an Account, carry contact fields and a unique
            // Number, and point at a Place through StreetId.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.Supplier", b =>
            {
                b.Property<Guid>("Id")
                    .ValueGeneratedOnAdd();

                b.Property<Guid>("AccountId");

                b.Property<int>("Classification");

                b.Property<string>("Email")
                    .HasMaxLength(1000);

                b.Property<string>("EnglishName")
                    .HasMaxLength(1000);

                b.Property<bool>("IsDeleted");

                b.Property<string>("Note")
                    .HasMaxLength(4000);

                b.Property<int>("Number");

                b.Property<string>("OwnarName")
                    .HasMaxLength(1000);

                b.Property<string>("PhoneNumber")
                    .HasMaxLength(50);

                b.Property<string>("SecondPhoneNumber")
                    .HasMaxLength(50);

                b.Property<DateTime>("StartDate")
                    .HasColumnType("Date");

                b.Property<Guid>("StreetId");

                b.HasKey("Id");

                // The unique AccountId index limits each account to one supplier; Number is unique
                // on its own as well.
                b.HasIndex("AccountId")
                    .IsUnique();

                b.HasIndex("Number")
                    .IsUnique();

                b.HasIndex("StreetId");

                b.ToTable("Suppliers");
            });

            // Treasury rows attach IsAvailable and IsDelete flags to one Account; the unique
            // AccountId index makes that link one-to-one.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.Treasuries.Treasury", b =>
            {
                b.Property<Guid>("Id")
                    .ValueGeneratedOnAdd();

                b.Property<Guid>("AccountId");

                b.Property<bool>("IsAvailable");

                b.Property<bool>("IsDelete");

                b.HasKey("Id");

                b.HasIndex("AccountId")
                    .IsUnique();

                b.ToTable("Treasuries");
            });

            // User rows belong to one Group and carry a unique, required Name of up to 100
            // characters and a Number.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.User", b =>
            {
                b.Property<Guid>("Id")
                    .ValueGeneratedOnAdd();

                b.Property<Guid>("GroupId");

                b.Property<bool>("IsDelete");

                b.Property<string>("Name")
                    .IsRequired()
                    .HasMaxLength(100);

                b.Property<int>("Number");

                // Password is required nvarchar(10). On SQL Server, a longer value fails on save
                // with a truncation error; it is not shortened.
                b.Property<string>("Password")
                    .IsRequired()
                    .HasMaxLength(10);

                b.HasKey("Id");

                b.HasIndex("GroupId");

                b.HasIndex("Name")
                    .IsUnique();

                b.ToTable("Users");
            });

            // UserLog rows record, for one User, a datetime2 Date, a ProcessType byte and an
            // nvarchar(max) Description.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.UserLogs.UserLog", b =>
            {
                b.Property<Guid>("Id")
                    .ValueGeneratedOnAdd();

                b.Property<DateTime>("Date");

                b.Property<string>("Description")
                    .HasColumnType("nvarchar(max)");

                b.Property<byte>("ProcessType");

                b.Property<Guid>("UserId");

                b.HasKey("Id");

                b.HasIndex("UserId");

                // The composite index on Date then ProcessType serves date-range queries of the
                // log, optionally narrowed by process type.
                b.HasIndex("Date", "ProcessType");

                b.ToTable("UserLogs");
            });

            // Voucher rows record money moving between a payment account and a target account:
            // Value, Paid, Discount and Balance amounts, an optional Bank and check number, an
            // IsCancel flag and the User.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.Vouchers.Voucher", b =>
            {
                b.Property<Guid>("Id")
                    .ValueGeneratedOnAdd();

                b.Property<decimal>("Balance")
                    .HasColumnType("decimal(18, 3)");

                // BankId is nullable, so a voucher need not name a bank; its foreign key in the
                // second pass has no explicit delete rule.
                b.Property<Guid?>("BankId");

                b.Property<string>("CheckNumber")
                    .HasMaxLength(50);

                b.Property<DateTime>("Date");

                b.Property<decimal>("Discount")
                    .HasColumnType("decimal(18, 3)");

                b.Property<string>("ImagePath")
                    .HasMaxLength(255);

                b.Property<bool>("IsCancel");

                b.Property<string>("Note")
                    .HasMaxLength(500);

                b.Property<int>("Number");

                b.Property<decimal>("Paid")
                    .HasColumnType("decimal(18, 3)");

                b.Property<Guid>("PaymentAccountId");

                b.Property<Guid>("TargetAccountId");

                b.Property<byte>("Type");

                b.Property<Guid>("UserId");

                b.Property<decimal>("Value")
                    .HasColumnType("decimal(18, 3)");

                b.HasKey("Id");

                b.HasIndex("BankId");

                b.HasIndex("Date");

                b.HasIndex("PaymentAccountId");

                b.HasIndex("TargetAccountId");

                b.HasIndex("UserId");

                // Voucher numbers are unique per Type, so one Number may appear once under each
                // Type value.
                b.HasIndex("Number", "Type")
                    .IsUnique();

                b.ToTable("Vouchers");
            });

            // The second pass starts here. Each Entity call reopens an entity declared above and
            // only adds relationships. HasOne names the principal type and this side's navigation,
            // WithMany or WithOne names the principal's navigation, and HasForeignKey picks a
            // column already declared in the first pass.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.AccountingComponent.BonodAccount.Account", b =>
            {
                // Deleting an AccountsTree node deletes its Accounts, and through them every row
                // that cascades from Account. The whole delete fails if a Restrict link below
                // still points at one of those accounts.
                b.HasOne("IxdaLor.ERP.Core.Domains.AccountingComponent.BonodAccount.AccountsTree", "AccountsTree")
                    .WithMany("Accounts")
                    .HasForeignKey("AccountsTreeId")
                    .OnDelete(DeleteBehavior.Cascade);
            });

            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.AccountingComponent.BonodAccount.AccountDetail", b =>
            {
                // Deleting an Account removes its AccountDetail rows with it.
                b.HasOne("IxdaLor.ERP.Core.Domains.AccountingComponent.BonodAccount.Account", "Account")
                    .WithMany("AccountDetails")
                    .HasForeignKey("AccountId")
                    .OnDelete(DeleteBehavior.Cascade);
            });

            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.AccountingComponent.BonodAccount.AccountsTree", b =>
            {
                // No OnDelete is given for this optional self-reference, so EF Core's
                // ClientSetNull default applies. The database constraint takes no action, so
                // deleting a node that still has children fails in SQL; only children already
                // loaded into the context get their ParentId set to null by EF Core before the
                // delete.
                b.HasOne("IxdaLor.ERP.Core.Domains.AccountingComponent.BonodAccount.AccountsTree", "Parent")
                    .WithMany("Childerens")
                    .HasForeignKey("ParentId");
            });

            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.ClaimsMenuDetails.ClaimsMenuDetail", b =>
            {
                // Deleting a ClaimsMenu deletes its detail rows.
                b.HasOne("IxdaLor.ERP.Core.Domains.ClaimsMenus.ClaimsMenu", "ClaimsMenu")
                    .WithMany("ClaimsMenuDetails")
                    .HasForeignKey("ClaimsMenuId")
                    .OnDelete(DeleteBehavior.Cascade);

                // Deleting the supplier Account also deletes the claims-menu detail rows that
                // point at it.
                b.HasOne("IxdaLor.ERP.Core.Domains.AccountingComponent.BonodAccount.Account", "SupplierAccount")
                    .WithMany("ClaimsMenuDetails")
                    .HasForeignKey("SupplierAccountId")
                    .OnDelete(DeleteBehavior.Cascade);
            });

            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.CustomerCommissions.CustomerCommission", b =>
            {
                // Restrict means an Account that still has commissions cannot be deleted, while
                // the invoice link below cascades, so deleting a SalesInvoice removes its
                // commissions.
                b.HasOne("IxdaLor.ERP.Core.Domains.AccountingComponent.BonodAccount.Account", "Account")
                    .WithMany("CustomerCommissions")
                    .HasForeignKey("AccountId")
                    .OnDelete(DeleteBehavior.Restrict);

                b.HasOne("IxdaLor.ERP.Core.Domains.SalesInvoices.SalesInvoice", "SalesInvoice")
                    .WithMany("CustomerCommissions")
                    .HasForeignKey("SalesInvoiceId")
                    .OnDelete(DeleteBehavior.Cascade);
            });

            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.Customers.Customer", b =>
            {
                // WithOne, together with HasForeignKey naming the Customer type, puts AccountId on
                // the Customer side. With the unique index from the first pass, each account has
                // at most one customer. Deleting the account deletes the customer, and that
                // cascades on to its Marketer and Market rows.
                b.HasOne("IxdaLor.ERP.Core.Domains.AccountingComponent.BonodAccount.Account", "Account")
                    .WithOne("Customer")
                    .HasForeignKey("IxdaLor.ERP.Core.Domains.Customers.Customer", "AccountId")
                    .OnDelete(DeleteBehavior.Cascade);
            });

            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.Expenses.Expense", b =>
            {
                // The same one-to-one pattern for Expense: the Account holds no key, the expense
                // holds AccountId, and deleting the account deletes the expense. That delete is in
                // turn blocked while PurchaseExpense rows, held by a Restrict link, still point at
                // the expense.
                b.HasOne("IxdaLor.ERP.Core.Domains.AccountingComponent.BonodAccount.Account", "Account")
                    .WithOne("Expenses")
                    .HasForeignKey("IxdaLor.ERP.Core.Domains.Expenses.Expense", "AccountId")
                    .OnDelete(DeleteBehavior.Cascade);
            });

            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.FastMenusItems.FastMenuItem", b =>
            {
                // Both sides of the menu-item join cascade, so the join row disappears with
                // whichever side is deleted first.
                b.HasOne("IxdaLor.ERP.Core.Domains.FastMenus.FastMenu", "FastMenu")
                    .WithMany("FastMenuItems")
                    .HasForeignKey("FastMenuId")
                    .OnDelete(DeleteBehavior.Cascade);

                b.HasOne("IxdaLor.ERP.Core.Domains.ItemComponent.Item", "Item")
                    .WithMany("FastMenuItems")
                    .HasForeignKey("ItemId")
                    .OnDelete(DeleteBehavior.Cascade);
            });

            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.GroupPermission", b =>
            {
                // Deleting a Group removes its GroupPermission rows; deleting a Permission removes
                // its pairings with every group.
                b.HasOne("IxdaLor.ERP.Core.Domains.Group", "Group")
                    .WithMany("Permissions")
                    .HasForeignKey("GroupId")
                    .OnDelete(DeleteBehavior.Cascade);

                b.HasOne("IxdaLor.ERP.Core.Domains.Permission", "Permission")
                    .WithMany("Permissions")
                    .HasForeignKey("PermissionId")
                    .OnDelete(DeleteBehavior.Cascade);
            });

            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.InventoryDetails.InventoryDetail", b =>
            {
                // Deleting an Inventory or an Item deletes its InventoryDetail rows, and through
                // them the SalesDetailLocation rows that cascade from those details.
                b.HasOne("IxdaLor.ERP.Core.Domains.Inventory", "Inventory")
                    .WithMany("InventoryDetails")
                    .HasForeignKey("InventoryId")
                    .OnDelete(DeleteBehavior.Cascade);

                b.HasOne("IxdaLor.ERP.Core.Domains.ItemComponent.Item", "Item")
                    .WithMany("InventoryDetails")
                    .HasForeignKey("ItemId")
                    .OnDelete(DeleteBehavior.Cascade);

                // Restrict here means a PurchaseInvoicedetail that stock rows still point at
                // cannot be deleted. Deleting a PurchaseInvoice cascades to its details, so
                // deleting such an invoice fails as a whole until those InventoryDetail rows are
                // gone.
                b.HasOne("IxdaLor.ERP.Core.Domains.PurchaseInvoices.PurchaseInvoicedetail", "PurchaseInvoicedetail")
                    .WithMany("InventoryDetails")
                    .HasForeignKey("PurchaseInvoicedetailId")
                    .OnDelete(DeleteBehavior.Restrict);
            });

            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.InventoryMovementDetails.InventoryMovementDetail", b =>
            {
                // Deleting a movement deletes its detail lines, and deleting an Item deletes the
                // movement lines that name it.
                b.HasOne("IxdaLor.ERP.Core.Domains.InventoryMovements.InventoryMovement", "InventoryMovement")
                    .WithMany("InventoryMovementDetails")
                    .HasForeignKey("InventoryMovementId")
                    .OnDelete(DeleteBehavior.Cascade);

                b.HasOne("IxdaLor.ERP.Core.Domains.ItemComponent.Item", "Item")
                    .WithMany("InventoryMovementDetails")
                    .HasForeignKey("ItemId")
                    .OnDelete(DeleteBehavior.Cascade);
            });

            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.InventoryMovements.InventoryMovement", b =>
            {
                // Both inventory links are Restrict, so an Inventory that is the source or
                // destination of any movement cannot be deleted. Two Cascade links from
                // Inventories into the same table would give SQL Server two cascade paths, which
                // it refuses when the constraint is created.
                b.HasOne("IxdaLor.ERP.Core.Domains.Inventory", "FromInventory")
                    .WithMany("FromInventoryMovements")
                    .HasForeignKey("FromInventoryId")
                    .OnDelete(DeleteBehavior.Restrict);

                b.HasOne("IxdaLor.ERP.Core.Domains.Inventory", "ToInventory")
                    .WithMany("ToInventoryMovements")
                    .HasForeignKey("ToInventoryId")
                    .OnDelete(DeleteBehavior.Restrict);

                // Deleting a User deletes the movements that user recorded.
                b.HasOne("IxdaLor.ERP.Core.Domains.User", "User")
                    .WithMany("InventoryMovements")
                    .HasForeignKey("UserId")
                    .OnDelete(DeleteBehavior.Cascade);
            });

            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.ItemComponent.Category", b =>
            {
                // Same ClientSetNull default as AccountsTree: a category with subcategories cannot
                // be deleted in SQL until its children are moved or removed.
                b.HasOne("IxdaLor.ERP.Core.Domains.ItemComponent.Category", "Parent")
                    .WithMany("categories")
                    .HasForeignKey("ParentId");
            });

            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.ItemComponent.Item", b =>
            {
                // Deleting a Category deletes its Items and, through Item's own cascades, their
                // measure units, stock rows, menu and group entries, damage and movement lines.
                b.HasOne("IxdaLor.ERP.Core.Domains.ItemComponent.Category", "Category")
                    .WithMany("Items")
                    .HasForeignKey("CategoryId")
                    .OnDelete(DeleteBehavior.Cascade);
            });

            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.ItemComponent.ItemMeasureUnit", b =>
            {
                // Deleting an Item or a MeasureUnit deletes the ItemMeasureUnit rows that pair
                // them, and with them the item movements and the sales, purchase and return lines
                // that cascade from those rows.
                b.HasOne("IxdaLor.ERP.Core.Domains.ItemComponent.Item", "Item")
                    .WithMany("ItemMeasureUnits")
                    .HasForeignKey("ItemId")
                    .OnDelete(DeleteBehavior.Cascade);

                b.HasOne("IxdaLor.ERP.Core.Domains.ItemComponent.MeasureUnit", "MeasureUnit")
                    .WithMany("ItemMeasureUnits")
                    .HasForeignKey("MeasureUnitId")
                    .OnDelete(DeleteBehavior.Cascade);
            });

            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.ItemComponent.ItemMovements.ItemMovement", b =>
            {
                // Item movements go with the ItemMeasureUnit they refer to.
                b.HasOne("IxdaLor.ERP.Core.Domains.ItemComponent.ItemMeasureUnit", "ItemMeasureUnit")
                    .WithMany("ItemMovements")
                    .HasForeignKey("ItemMeasureUnitId")
                    .OnDelete(DeleteBehavior.Cascade);
            });

            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.ItemDamageDetails.ItemDamageDetail", b =>
            {
                // All three links of a damage line cascade, so the line disappears with its
                // inventory, its damage record or its item.
                b.HasOne("IxdaLor.ERP.Core.Domains.Inventory", "Inventory")
                    .WithMany("ItemDamageDetails")
                    .HasForeignKey("InventoryId")
                    .OnDelete(DeleteBehavior.Cascade);

                b.HasOne("IxdaLor.ERP.Core.Domains.ItemDamages.ItemDamage", "ItemDamage")
                    .WithMany("ItemDamageDetails")
                    .HasForeignKey("ItemDamageId")
                    .OnDelete(DeleteBehavior.Cascade);

                b.HasOne("IxdaLor.ERP.Core.Domains.ItemComponent.Item", "Item")
                    .WithMany("ItemDamageDetails")
                    .HasForeignKey("ItemId")
                    .OnDelete(DeleteBehavior.Cascade);
            });

            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.ItemDamages.ItemDamage", b =>
            {
                // Deleting a User deletes the damage records that user created, and their lines.
                b.HasOne("IxdaLor.ERP.Core.Domains.User", "User")
                    .WithMany("ItemDamages")
                    .HasForeignKey("UserId")
                    .OnDelete(DeleteBehavior.Cascade);
            });

            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.ItemGroupItems.ItemGroupItem", b =>
            {
                // Both sides of the item-group join cascade.
                b.HasOne("IxdaLor.ERP.Core.Domains.ItemGroups.ItemGroup", "ItemGroup")
                    .WithMany("ItemGroupItems")
                    .HasForeignKey("ItemGroupId")
                    .OnDelete(DeleteBehavior.Cascade);

                b.HasOne("IxdaLor.ERP.Core.Domains.ItemComponent.Item", "Item")
                    .WithMany("ItemGroupItems")
                    .HasForeignKey("ItemId")
                    .OnDelete(DeleteBehavior.Cascade);
            });

            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.Marketers.Marketer", b =>
            {
                // The one-to-one link puts CustomerId on Marketer, and the unique index from the
                // first pass keeps it to one marketer per customer. Deleting the customer deletes
                // the marketer.
                b.HasOne("IxdaLor.ERP.Core.Domains.Customers.Customer", "Customer")
                    .WithOne("Marketer")
                    .HasForeignKey("IxdaLor.ERP.Core.Domains.Marketers.Marketer", "CustomerId")
                    .OnDelete(DeleteBehavior.Cascade);

                // Marketer has two links to Places, and only one cascades. A place used as a
                // marketing area cannot be deleted while marketers name it, whereas deleting a
                // place used as a street deletes the marketers on it.
                b.HasOne("IxdaLor.ERP.Core.Domains.Places.Place", "MarketingArea")
                    .WithMany("MarketingAreas")
                    .HasForeignKey("MarketingAreaId")
                    .OnDelete(DeleteBehavior.Restrict);

                b.HasOne("IxdaLor.ERP.Core.Domains.Places.Place", "Street")
                    .WithMany("MarketerStreets")
                    .HasForeignKey("StreetId")
                    .OnDelete(DeleteBehavior.Cascade);
            });

            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.Markets.Market", b =>
            {
                // Market follows the same one-to-one pattern as Marketer, keyed by the unique
                // CustomerId.
                b.HasOne("IxdaLor.ERP.Core.Domains.Customers.Customer", "Customer")
                    .WithOne("Market")
                    .HasForeignKey("IxdaLor.ERP.Core.Domains.Markets.Market", "CustomerId")
                    .OnDelete(DeleteBehavior.Cascade);

                b.HasOne("IxdaLor.ERP.Core.Domains.Places.Place", "Street")
                    .WithMany("MarketStreets")
                    .HasForeignKey("StreetId")
                    .OnDelete(DeleteBehavior.Cascade);
            });

            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.PaymentMethod", b =>
            {
                // Deleting an Account or a Bank deletes the payment methods that use it.
                b.HasOne("IxdaLor.ERP.Core.Domains.AccountingComponent.BonodAccount.Account", "Account")
                    .WithMany("PaymentMethods")
                    .HasForeignKey("AccountId")
                    .OnDelete(DeleteBehavior.Cascade);

                b.HasOne("IxdaLor.ERP.Core.Domains.Bank", "Bank")
                    .WithMany("PaymentMethods")
                    .HasForeignKey("BankId")
                    .OnDelete(DeleteBehavior.Cascade);
            });

            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.Places.Place", b =>
            {
                // Places use the same ClientSetNull default for their parent link: a place with
                // child places cannot be deleted in SQL until those children are moved or removed.
                b.HasOne("IxdaLor.ERP.Core.Domains.Places.Place", "Parent")
                    .WithMany("Childrens")
                    .HasForeignKey("ParentId");
            });

            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.PurchaseExpenses.PurchaseExpense", b =>
            {
                // An Expense charged to any purchase cannot be deleted, while deleting the
                // PurchaseInvoice removes its expense rows.
                b.HasOne("IxdaLor.ERP.Core.Domains.Expenses.Expense", "Expense")
                    .WithMany("PurchaseExpenses")
                    .HasForeignKey("ExpenseId")
                    .OnDelete(DeleteBehavior.Restrict);

                b.HasOne("IxdaLor.ERP.Core.Domains.PurchaseInvoices.PurchaseInvoice", "PurchaseInvoice")
                    .WithMany("PurchaseExpenses")
                    .HasForeignKey("PurchaseInvoiceId")
                    .OnDelete(DeleteBehavior.Cascade);
            });

            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.PurchaseInvoices.PurchaseInvoice", b =>
            {
                // Deleting a Currency or an Inventory deletes every purchase invoice that uses it,
                // unless a Restrict link further down blocks one of those invoices.
                b.HasOne("IxdaLor.ERP.Core.Domains.Currency", "Currency")
                    .WithMany("PurchaseInvoice")
                    .HasForeignKey("CurrencyId")
                    .OnDelete(DeleteBehavior.Cascade);

                b.HasOne("IxdaLor.ERP.Core.Domains.Inventory", "Inventory")
                    .WithMany("PurchaseInvoice")
                    .HasForeignKey("InventoryId")
                    .OnDelete(DeleteBehavior.Cascade);

                // Of the two Account links, PaymentAccount is Restrict and TargetAccount cascades.
                // That leaves a single cascade path from Accounts into PurchaseInvoices, as SQL
                // Server requires, and an account used to pay any purchase cannot be deleted while
                // those invoices exist.
                b.HasOne("IxdaLor.ERP.Core.Domains.AccountingComponent.BonodAccount.Account", "PaymentAccount")
                    .WithMany("PaymentAccountPurchases")
                    .HasForeignKey("PaymentAccountId")
                    .OnDelete(DeleteBehavior.Restrict);

                b.HasOne("IxdaLor.ERP.Core.Domains.AccountingComponent.BonodAccount.Account", "TargetAccount")
                    .WithMany("TargetAccountPurchases")
                    .HasForeignKey("TargetAccountId")
                    .OnDelete(DeleteBehavior.Cascade);

                // Deleting a User deletes the purchase invoices that user recorded.
                b.HasOne("IxdaLor.ERP.Core.Domains.User", "User")
                    .WithMany("PurchaseInvoice")
                    .HasForeignKey("UserId")
                    .OnDelete(DeleteBehavior.Cascade);
            });

            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.PurchaseInvoices.PurchaseInvoicedetail", b =>
            {
                // Purchase lines go with their ItemMeasureUnit and with their invoice.
                b.HasOne("IxdaLor.ERP.Core.Domains.ItemComponent.ItemMeasureUnit", "ItemMeasureUnit")
                    .WithMany("PurchaseInvoicedetail")
                    .HasForeignKey("ItemMeasureUnitId")
                    .OnDelete(DeleteBehavior.Cascade);

                b.HasOne("IxdaLor.ERP.Core.Domains.PurchaseInvoices.PurchaseInvoice", "PurchaseInvoice")
                    .WithMany("PurchaseInvoicedetails")
                    .HasForeignKey("PurchaseInvoiceId")
                    .OnDelete(DeleteBehavior.Cascade);
            });

            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.RecoveredPurchaseDetails.RecoveredPurchaseDetail", b =>
            {
                // Return lines go with their ItemMeasureUnit and with their RecoveredPurchase.
                b.HasOne("IxdaLor.ERP.Core.Domains.ItemComponent.ItemMeasureUnit", "ItemMeasureUnit")
                    .WithMany("RecoveredPurchaseDetalis")
                    .HasForeignKey("ItemMeasureUnitId")
                    .OnDelete(DeleteBehavior.Cascade);

                b.HasOne("IxdaLor.ERP.Core.Domains.RecoveredPurchases.RecoveredPurchase", "RecoveredPurchase")
                    .WithMany("RecoveredPurchaseDetails")
                    .HasForeignKey("RecoveredPurchaseId")
                    .OnDelete(DeleteBehavior.Cascade);
            });

            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.RecoveredPurchases.RecoveredPurchase", b =>
            {
                // Deleting a PurchaseInvoice deletes its recovered purchases and their lines.
                b.HasOne("IxdaLor.ERP.Core.Domains.PurchaseInvoices.PurchaseInvoice", "PurchaseInvoice")
                    .WithMany("RecoveredPurchases")
                    .HasForeignKey("PurchaseInvoiceId")
                    .OnDelete(DeleteBehavior.Cascade);

                // Restrict on User means a user who has recorded a recovered purchase cannot be
                // deleted. A Group delete that cascades to such a user fails in the same way.
                b.HasOne("IxdaLor.ERP.Core.Domains.User", "User")
                    .WithMany("RecoveredPurchases")
                    .HasForeignKey("UserId")
                    .OnDelete(DeleteBehavior.Restrict);
            });

            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.RecoveredSales.RecoveredSale", b =>
            {
                // Deleting a SalesInvoice deletes its recovered sales and, through them, their
                // lines.
                b.HasOne("IxdaLor.ERP.Core.Domains.SalesInvoices.SalesInvoice", "SalesInvoice")
                    .WithMany("RecoveredSales")
                    .HasForeignKey("SalesInvoiceId")
                    .OnDelete(DeleteBehavior.Cascade);

                // As with recovered purchases, a user with recovered sales cannot be deleted,
                // directly or through the Group cascade.
                b.HasOne("IxdaLor.ERP.Core.Domains.User", "User")
                    .WithMany("RecoveredSales")
                    .HasForeignKey("UserId")
                    .OnDelete(DeleteBehavior.Restrict);
            });

            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.RecoveredSales.RecoveredSaleDetail", b =>
            {
                // Recovered sale lines go with their ItemMeasureUnit and with their RecoveredSale.
                b.HasOne("IxdaLor.ERP.Core.Domains.ItemComponent.ItemMeasureUnit", "ItemMeasureUnit")
                    .WithMany("RecoveredSaleDetails")
                    .HasForeignKey("ItemMeasureUnitId")
                    .OnDelete(DeleteBehavior.Cascade);

                b.HasOne("IxdaLor.ERP.Core.Domains.RecoveredSales.RecoveredSale", "RecoveredSale")
                    .WithMany("RecoveredSaleDetails")
                    .HasForeignKey("RecoveredSaleId")
                    .OnDelete(DeleteBehavior.Cascade);
            });

            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.SalesInvoices.SalesDetailLocation", b =>
            {
                // Location rows go with the InventoryDetail they draw from.
                b.HasOne("IxdaLor.ERP.Core.Domains.InventoryDetails.InventoryDetail", "InventoryDetail")
                    .WithMany("SalesDetailLocations")
                    .HasForeignKey("InventoryDetailId")
                    .OnDelete(DeleteBehavior.Cascade);

                // Deleting a SalesInvoice cascades to its SalesInvoiceDetails, but this Restrict
                // blocks that delete while any location row still points at one of those details.
                b.HasOne("IxdaLor.ERP.Core.Domains.SalesInvoices.SalesInvoiceDetail", "SalesDetail")
                    .WithMany("SalesDetailLocations")
                    .HasForeignKey("SalesDetailId")
                    .OnDelete(DeleteBehavior.Restrict);
            });

            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.SalesInvoices.SalesInvoice", b =>
            {
                // Of the three Account links on a sales invoice, only TargetAccount cascades. The
                // marketer and payment accounts are Restrict, so neither can be deleted while
                // invoices name them, and Accounts keeps a single cascade path into SalesInvoices.
                b.HasOne("IxdaLor.ERP.Core.Domains.AccountingComponent.BonodAccount.Account", "MarketerAccount")
                    .WithMany("MarketerAccountSales")
                    .HasForeignKey("MarketerAccountId")
                    .OnDelete(DeleteBehavior.Restrict);

                b.HasOne("IxdaLor.ERP.Core.Domains.AccountingComponent.BonodAccount.Account", "PaymentAccount")
                    .WithMany("PaymentAccountSales")
                    .HasForeignKey("PaymentAccountId")
                    .OnDelete(DeleteBehavior.Restrict);

                b.HasOne("IxdaLor.ERP.Core.Domains.AccountingComponent.BonodAccount.Account", "TargetAccount")
                    .WithMany("TargetAccountSales")
                    .HasForeignKey("TargetAccountId")
                    .OnDelete(DeleteBehavior.Cascade);

                // Deleting a User deletes the sales invoices that user recorded, with their lines
                // and commissions.
                b.HasOne("IxdaLor.ERP.Core.Domains.User", "User")
                    .WithMany("SalesInvoices")
                    .HasForeignKey("UserId")
                    .OnDelete(DeleteBehavior.Cascade);
            });

            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.SalesInvoices.SalesInvoiceDetail", b =>
            {
                // Sales lines go with their ItemMeasureUnit and with their invoice.
                b.HasOne("IxdaLor.ERP.Core.Domains.ItemComponent.ItemMeasureUnit", "ItemMeasureUnit")
                    .WithMany("SalesInvoiceDetails")
                    .HasForeignKey("ItemMeasureUnitId")
                    .OnDelete(DeleteBehavior.Cascade);

                b.HasOne("IxdaLor.ERP.Core.Domains.SalesInvoices.SalesInvoice", "SalesInvoice")
                    .WithMany("SalesInvoiceDetails")
                    .HasForeignKey("SalesInvoiceId")
                    .OnDelete(DeleteBehavior.Cascade);
            });

            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.Sessions.Session", b =>
            {
                // Deleting a User deletes that user's sessions, and their session details with
                // them.
                b.HasOne("IxdaLor.ERP.Core.Domains.User", "User")
                    .WithMany("Sessions")
                    .HasForeignKey("UserId")
                    .OnDelete(DeleteBehavior.Cascade);
            });

            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.Sessions.SessionDetail", b =>
            {
                // Both links cascade: a session detail disappears with its paying Account or with
                // its Session.
                b.HasOne("IxdaLor.ERP.Core.Domains.AccountingComponent.BonodAccount.Account", "PaymentAccount")
                    .WithMany("SessionDetails")
                    .HasForeignKey("PaymentAccountId")
                    .OnDelete(DeleteBehavior.Cascade);

                b.HasOne("IxdaLor.ERP.Core.Domains.Sessions.Session", "Session")
                    .WithMany("SessionDetails")
                    .HasForeignKey("SessionId")
                    .OnDelete(DeleteBehavior.Cascade);
            });

            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.Supplier", b =>
            {
                // One-to-one from Account, keyed by the unique AccountId on Supplier; deleting the
                // account deletes the supplier.
                b.HasOne("IxdaLor.ERP.Core.Domains.AccountingComponent.BonodAccount.Account", "Account")
                    .WithOne("Supplier")
                    .HasForeignKey("IxdaLor.ERP.Core.Domains.Supplier", "AccountId")
                    .OnDelete(DeleteBehavior.Cascade);

                // The Place navigation uses StreetId as its foreign key, so deleting that place
                // deletes every supplier pointing at it.
                b.HasOne("IxdaLor.ERP.Core.Domains.Places.Place", "Place")
                    .WithMany("Suppliers")
                    .HasForeignKey("StreetId")
                    .OnDelete(DeleteBehavior.Cascade);
            });

            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.Treasuries.Treasury", b =>
            {
                // Treasury is one-to-one with Account, keyed by the unique AccountId, and goes
                // with its account.
                b.HasOne("IxdaLor.ERP.Core.Domains.AccountingComponent.BonodAccount.Account", "Account")
                    .WithOne("Treasury")
                    .HasForeignKey("IxdaLor.ERP.Core.Domains.Treasuries.Treasury", "AccountId")
                    .OnDelete(DeleteBehavior.Cascade);
            });

            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.User", b =>
            {
                // Deleting a Group deletes its Users, which then cascades to their movements,
                // damages, invoices, sessions, logs and vouchers. The delete fails if any of those
                // users has recovered purchases or recovered sales, since those links are
                // Restrict.
                b.HasOne("IxdaLor.ERP.Core.Domains.Group", "Group")
                    .WithMany("Users")
                    .HasForeignKey("GroupId")
                    .OnDelete(DeleteBehavior.Cascade);
            });

            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.UserLogs.UserLog", b =>
            {
                // A user's log rows are deleted with the user.
                b.HasOne("IxdaLor.ERP.Core.Domains.User", "User")
                    .WithMany("UserLogs")
                    .HasForeignKey("UserId")
                    .OnDelete(DeleteBehavior.Cascade);
            });

            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.Vouchers.Voucher", b =>
            {
                // The optional Bank link has no OnDelete, so the ClientSetNull default applies: in
                // SQL, a bank that vouchers still name cannot be deleted, and only vouchers loaded
                // into the context get BankId cleared by EF Core.
                b.HasOne("IxdaLor.ERP.Core.Domains.Bank", "Bank")
                    .WithMany("Vouchers")
                    .HasForeignKey("BankId");

                // A payment account with vouchers cannot be deleted, which keeps a single cascade
                // path from Accounts into Vouchers.
                b.HasOne("IxdaLor.ERP.Core.Domains.AccountingComponent.BonodAccount.Account", "PaymentAccount")
                    .WithMany("PaymentAccountVouchers")
                    .HasForeignKey("PaymentAccountId")
                    .OnDelete(DeleteBehavior.Restrict);

                // Deleting the target Account deletes its vouchers.
                b.HasOne("IxdaLor.ERP.Core.Domains.AccountingComponent.BonodAccount.Account", "TargetAccount")
                    .WithMany("TargetAccountVouchers")
                    .HasForeignKey("TargetAccountId")
                    .OnDelete(DeleteBehavior.Cascade);

                // Deleting a User deletes that user's vouchers.
                b.HasOne("IxdaLor.ERP.Core.Domains.User", "User")
                    .WithMany("Vouchers")
                    .HasForeignKey("UserId")
                    .OnDelete(DeleteBehavior.Cascade);
            });
#pragma warning restore 612, 618
        }
    }
}
