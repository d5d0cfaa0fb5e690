/*
 * Adds a required true/false column, CanUserAddAccount, to the AccountsTrees table and fills every
 * existing row with false. Rolling back removes the column again. The class is an EF Core
 * migration bound to ERPDbContext: the migrator runs Up when moving the database past this
 * migration's id and Down when moving back below it. BuildTargetModel records the model the
 * database matches once Up has run. It first lists each entity's columns, key and indexes, then
 * adds the relationships between those entities with their delete rules. Only Up and Down issue
 * schema changes; EF Core reads the target model but never runs it against the database.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;
using IxdaLor.ERP.Infrastructure;
using System;

namespace IxdaLor.ERP.Infrastructure.Migrations
{
    /// <summary>
    /// Binds this migration to ERPDbContext, so the migration commands apply it only to the
    /// database that context targets. The id in the Migration attribute is what EF Core sorts
    /// migrations by and what it writes to its history table once Up has run. Changing the id makes
    /// an applied database treat this migration as not yet applied.
    /// </summary>
    [DbContext(typeof(ERPDbContext))]
    [Migration("20191128121345_AddCanUserAddAccountPropertyToAccountTreeTable")]
    public class AddCanUserAddAccountPropertyToAccountTreeTable : Migration
    {
        /// <summary>
        /// Moves the schema forward by one column, and Down exactly undoes it. The AccountsTree
        /// entry in BuildTargetModel lists the same column, so the target model and the table agree
        /// after this runs.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The column is NOT NULL, and AccountsTrees may already hold rows that need a value.
            // Passing defaultValue false gives the column a database default, which SQL Server
            // uses to fill every existing row. So each tree node starts with CanUserAddAccount
            // false until something sets it. Later inserts that leave the column out also get
            // false from that default.
            migrationBuilder.AddColumn<bool>(
                name: "CanUserAddAccount",
                table: "AccountsTrees",
                nullable: false,
                defaultValue: false);
        }
        /// <summary>
        /// Moves the schema back to its state before this migration.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping the column discards every stored CanUserAddAccount value. Running Up again
            // afterwards brings the column back with false in each row, not the values it held
            // before.
            migrationBuilder.DropColumn(
                name: "CanUserAddAccount",
                table: "AccountsTrees");
        }
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
            // ProductVersion records which EF Core release the model was described with.
            // MaxIdentifierLength 128 is SQL Server's limit on names of tables, columns, keys and
            // indexes, so EF Core shortens any longer derived name to fit. IdentityColumn is the
            // strategy for numeric keys filled by the database. Every key in this model is a Guid,
            // which that strategy does not apply to.
            modelBuilder
                .HasAnnotation("ProductVersion", "2.2.6-servicing-10079")
                .HasAnnotation("Relational:MaxIdentifierLength", 128)
                .HasAnnotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn);
#pragma warning disable 612, 618
            // An Account row belongs to one AccountsTree node through AccountsTreeId. The
            // relationship itself is declared further down, in the second block of Entity calls.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.AccountingComponent.BonodAccount.Account", b =>
                {
                    // ValueGeneratedOnAdd on a Guid key means EF Core supplies a new Id when the
                    // entity is added, as long as the Id still holds the empty Guid. The database
                    // does not generate it.
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd();
                    // AccountsTreeId is a Guid and not a Guid?, so the column is NOT NULL and
                    // every account must sit under a tree node.
                    b.Property<Guid>("AccountsTreeId");
                    b.Property<bool>("IsActive");
                    b.Property<string>("Name")
                        .IsRequired()
                        .HasMaxLength(1000);
                    // IsRequired makes Name and Number NOT NULL, with lengths of 1000 and 255
                    // characters. There is no unique index on Number, so the database lets two
                    // accounts carry the same number.
                    b.Property<string>("Number")
                        .IsRequired()
                        .HasMaxLength(255);
                    // The column type Date keeps only the calendar day. Any time of day on the
                    // DateTime is dropped on save and reads back as midnight.
                    b.Property<DateTime>("RegisterDate")
                        .HasColumnType("Date");
                    // A byte maps to tinyint, so any value stored in Type must lie between 0 and
                    // 255.
                    b.Property<byte>("Type");
                    b.HasKey("Id");
                    // An index on the foreign key column. It lets the database find the accounts
                    // of one tree node without scanning the table, and it supports the
                    // relationship declared below.
                    b.HasIndex("AccountsTreeId");
                    b.ToTable("Accounts");
                });
            // Each row belongs to one Account through AccountId and carries money amounts, a date,
            // an optional note and operation fields.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.AccountingComponent.BonodAccount.AccountDetail", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd();
                    b.Property<Guid>("AccountId");
                    // decimal(18, 3) allows 15 digits before the point and 3 after. A value of
                    // 1234.5678 is saved as 1234.568, and anything of 10^15 or more does not fit
                    // in the column. Creditor and Debtor below use the same type.
                    b.Property<decimal>("Balance")
                        .HasColumnType("decimal(18, 3)");
                    b.Property<decimal>("Creditor")
                        .HasColumnType("decimal(18, 3)");
                    // No column type is given here, so this DateTime maps to SQL Server's
                    // datetime2 and, unlike the Date-typed columns, keeps the time of day.
                    b.Property<DateTime>("Date");
                    b.Property<decimal>("Debtor")
                        .HasColumnType("decimal(18, 3)");
                    // Without IsRequired, Note is nullable. HasMaxLength(500) makes it
                    // nvarchar(500), so longer text is rejected by the database.
                    b.Property<string>("Note")
                        .HasMaxLength(500);
                    // int? makes OperationNumber a nullable column. OperationType, a plain int, is
                    // NOT NULL.
                    b.Property<int?>("OperationNumber");
                    b.Property<int>("OperationType");
                    b.HasKey("Id");
                    b.HasIndex("AccountId");
                    b.ToTable("AccountDetails");
                });
            // Tree nodes for accounts. ParentId is a nullable Guid that points at another row of
            // this same table; a node whose ParentId is null has no parent. Level and Nature are
            // plain ints, and the database keeps no range on them.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.AccountingComponent.BonodAccount.AccountsTree", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd();
                    // CanDelete and CanUserAddAccount are bool properties. bool cannot hold null,
                    // so both map to NOT NULL bit columns.
                    b.Property<bool>("CanDelete");
                    // This entry is what makes the target model show the column Up adds. Its NOT
                    // NULL bool matches the column created there with default false.
                    b.Property<bool>("CanUserAddAccount");
                    b.Property<int>("Level");
                    b.Property<string>("Name")
                        .IsRequired()
                        .HasMaxLength(1000);
                    b.Property<int>("Nature");
                    b.Property<string>("Number")
                        .IsRequired()
                        .HasMaxLength(255);
                    // The nullable Guid makes the parent link optional. The self-referencing
                    // relationship is declared in the second block, at AccountsTree.
                    b.Property<Guid?>("ParentId");
                    b.HasKey("Id");
                    b.HasIndex("ParentId");
                    b.ToTable("AccountsTrees");
                });
            // Bank has no required name: Name is a nullable nvarchar(100), since IsRequired is not
            // called.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.Bank", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd();
                    b.Property<bool>("IsDeleted");
                    b.Property<string>("Name")
                        .HasMaxLength(100);
                    b.HasKey("Id");
                    b.ToTable("Banks");
                });
            // Code is an optional nvarchar(255), and Name is required with up to 1000 characters.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.Currency", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd();
                    b.Property<string>("Code")
                        .HasMaxLength(255);
                    // Only three decimal places are kept, so an exchange rate of 3.14159 is saved
                    // as 3.142.
                    b.Property<decimal>("ExchangeRate")
                        .HasColumnType("decimal(18, 3)");
                    b.Property<bool>("IsEditable");
                    b.Property<string>("Name")
                        .IsRequired()
                        .HasMaxLength(1000);
                    b.HasKey("Id");
                    b.ToTable("Currencies");
                });
            // Joins an Account and a SalesInvoice with a decimal(18, 3) Value and an IsPaid flag.
            // Each of the two foreign keys gets its own index.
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
            // The Customer row is tied one-to-one to an Account through AccountId, as declared in
            // the relationships below.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.Customers.Customer", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd();
                    b.Property<Guid>("AccountId");
                    // AllowedValue holds up to 15 whole digits and 3 decimals.
                    // MaximumPaymentPeriod is a plain int, and the database imposes no range on
                    // it.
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
                    // Date column: StartDate keeps only the day, not the time.
                    b.Property<DateTime>("StartDate")
                        .HasColumnType("Date");
                    b.Property<byte>("Type");
                    b.HasKey("Id");
                    // The unique index lets each AccountId appear in at most one Customer row. If
                    // customer A holds account X, inserting customer B with account X fails with a
                    // unique-index violation.
                    b.HasIndex("AccountId")
                        .IsUnique();
                    b.ToTable("Customers");
                });
            // Each Expense is tied one-to-one to an Account, and Classification is a tinyint
            // between 0 and 255.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.Expenses.Expense", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd();
                    b.Property<Guid>("AccountId");
                    b.Property<byte>("Classification");
                    b.Property<bool>("IsDeleted");
                    b.HasKey("Id");
                    // The unique index lets one account back at most one Expense row.
                    b.HasIndex("AccountId")
                        .IsUnique();
                    b.ToTable("Expenses");
                });
            // Group Name is NOT NULL, up to 1000 characters.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.Group", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd();
                    b.Property<string>("Name")
                        .IsRequired()
                        .HasMaxLength(1000);
                    b.HasKey("Id");
                    b.ToTable("Groups");
                });
            // A join between Group and Permission that has its own Guid key instead of a composite
            // key.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.GroupPermission", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd();
                    b.Property<Guid>("GroupId");
                    b.Property<Guid>("PermissionId");
                    // The key is Id alone, and the two indexes below are not unique. So the same
                    // GroupId and PermissionId pair can be stored more than once.
                    b.HasKey("Id");
                    b.HasIndex("GroupId");
                    b.HasIndex("PermissionId");
                    b.ToTable("GroupPermissions");
                });
            // Inventory rows carry a name, an area, a rent value, a start date and a PlaseId
            // string.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.Inventory", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd();
                    // A C# float maps to SQL real, a single-precision type that holds about seven
                    // significant digits.
                    b.Property<float>("Area");
                    b.Property<bool>("IsDeleted");
                    b.Property<string>("Name")
                        .HasMaxLength(1000);
                    // With no HasMaxLength, PlaseId becomes a nullable nvarchar(max). SQL Server
                    // does not allow a column of that type as an index key.
                    b.Property<string>("PlaseId");
                    b.Property<decimal>("RentValue")
                        .HasColumnType("decimal(18, 3)");
                    b.Property<DateTime>("StartDate")
                        .HasColumnType("Date");
                    b.HasKey("Id");
                    b.ToTable("Inventories");
                });
            // Each row ties together one Inventory, one Item and one PurchaseInvoicedetail, with
            // an available quantity, purchase price, purchase expenses, expiry date and a byte
            // State.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.InventoryDetails.InventoryDetail", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd();
                    // AvailableQuantity is a plain int. The database does not stop it from going
                    // negative.
                    b.Property<int>("AvailableQuantity");
                    b.Property<Guid>("InventoryId");
                    b.Property<DateTime>("ItemExpiryDate")
                        .HasColumnType("Date");
                    b.Property<Guid>("ItemId");
                    b.Property<decimal>("PurchaseExpenses")
                        .HasColumnType("decimal(18, 3)");
                    // Stores the key of the purchase invoice line this row refers to. The Restrict
                    // rule further down keeps that line from being deleted while this row exists.
                    b.Property<Guid>("PurchaseInvoicedetailId");
                    b.Property<decimal>("PurchasePrice")
                        .HasColumnType("decimal(18, 3)");
                    b.Property<byte>("State");
                    b.HasKey("Id");
                    b.HasIndex("InventoryId");
                    b.HasIndex("ItemId");
                    b.HasIndex("PurchaseInvoicedetailId");
                    b.ToTable("InventoryDetails");
                });
            // Each row references two Inventory rows, one through FromInventoryId and one through
            // ToInventoryId, and the User who made the movement. Date keeps only the day.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.InventoryMovements.InventoryMovement", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd();
                    b.Property<DateTime>("Date")
                        .HasColumnType("Date");
                    // FromInventoryId and ToInventoryId are both NOT NULL Guids, so every movement
                    // names both inventories. Nothing here stops the two from being the same
                    // inventory.
                    b.Property<Guid>("FromInventoryId");
                    b.Property<string>("Note")
                        .HasMaxLength(1000);
                    b.Property<Guid>("ToInventoryId");
                    b.Property<Guid>("UserId");
                    b.HasKey("Id");
                    b.HasIndex("FromInventoryId");
                    b.HasIndex("ToInventoryId");
                    b.HasIndex("UserId");
                    b.ToTable("InventoryMovemens");
                });
            // Categories form a tree in one table through the nullable ParentId.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.ItemComponent.Category", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd();
                    b.Property<string>("Name")
                        .HasMaxLength(100);
                    b.Property<Guid?>("ParentId");
                    b.HasKey("Id");
                    b.HasIndex("ParentId");
                    b.ToTable("Categories");
                });
            // Items carry names, box counts, a weight and alarm thresholds, all stored as plain
            // columns.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.ItemComponent.Item", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd();
                    b.Property<int>("BoxesBalaita");
                    b.Property<int>("Boxescontainer20");
                    b.Property<int>("Boxescontainer40");
                    // CategoryId is a NOT NULL Guid, so every item must belong to a category.
                    b.Property<Guid>("CategoryId");
                    b.Property<string>("Country")
                        .HasMaxLength(1000);
                    b.Property<string>("Imagepath")
                        .HasMaxLength(1000);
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
                    // Weightbox maps to SQL real, so it holds about seven significant digits.
                    b.Property<float>("Weightbox");
                    b.HasKey("Id");
                    b.HasIndex("CategoryId");
                    b.ToTable("Items");
                });
            // Pairs an Item with a MeasureUnit and gives that pairing its own price and barcode.
            // Sales, purchase and movement lines refer to this row rather than to Item directly.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.ItemComponent.ItemMeasureUnit", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd();
                    // 4000 is the largest fixed nvarchar length SQL Server allows. Above it the
                    // column would have to be nvarchar(max).
                    b.Property<string>("Barcode")
                        .HasMaxLength(4000);
                    b.Property<Guid>("ItemId");
                    b.Property<Guid>("MeasureUnitId");
                    b.Property<decimal>("Price")
                        .HasColumnType("decimal(18, 3)");
                    b.Property<int>("Quantity")
                        .HasMaxLength(1000);
                    b.HasKey("Id");
                    b.HasIndex("ItemId");
                    b.HasIndex("MeasureUnitId");
                    b.ToTable("ItemMeasureUnits");
                });
            // A movement is recorded against an ItemMeasureUnit, so its Quantity counts units of
            // that specific unit.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.ItemComponent.ItemMovements.ItemMovement", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd();
                    b.Property<DateTime>("Date")
                        .HasColumnType("Date");
                    // Indexed foreign key to ItemMeasureUnits.
                    b.Property<Guid>("ItemMeasureUnitId");
                    b.Property<string>("Note")
                        .HasMaxLength(1000);
                    b.Property<int>("Quantity");
                    b.HasKey("Id");
                    b.HasIndex("ItemMeasureUnitId");
                    b.ToTable("ItemMovements");
                });
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.ItemComponent.MeasureUnit", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd();
                    b.Property<string>("Name")
                        .HasMaxLength(255);
                    b.HasKey("Id");
                    b.ToTable("MeasureUnits");
                });
            // Each Marketer extends one Customer and points at two Place rows: one as its
            // marketing area and one as its street.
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
                    // The unique index on CustomerId allows at most one Marketer per customer.
                    b.HasIndex("CustomerId")
                        .IsUnique();
                    b.HasIndex("MarketingAreaId");
                    b.HasIndex("StreetId");
                    b.ToTable("Marketers");
                });
            // Each Market extends one Customer and points at a street Place. The unique CustomerId
            // index allows at most one market per customer.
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
            // Each PaymentMethod links an Account to a Bank and carries a bank account number and
            // an int PaymentType.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.PaymentMethod", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd();
                    b.Property<Guid>("AccountId");
                    // BankAccountNumber is required, so inserting a payment method without one
                    // fails at the database.
                    b.Property<string>("BankAccountNumber")
                        .IsRequired()
                        .HasMaxLength(1000);
                    b.Property<Guid>("BankId");
                    b.Property<bool>("IsDeleted");
                    b.Property<int>("PaymentType");
                    b.HasKey("Id");
                    b.HasIndex("AccountId");
                    b.HasIndex("BankId");
                    b.ToTable("PaymentMethods");
                });
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.Permission", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd();
                    b.Property<string>("Name")
                        .HasMaxLength(255);
                    b.HasKey("Id");
                    b.ToTable("Permissions");
                });
            // Places form a tree in one table through the nullable ParentId. Marketers, markets
            // and suppliers reference these rows as areas or streets.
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
                    b.ToTable("Places");
                });
            // Each row assigns a decimal(18, 3) Value from one Expense to one PurchaseInvoice.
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
            // The header of a purchase invoice: dates, currency and exchange rate, totals, and
            // references to an Inventory, two Accounts and a User.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.PurchaseInvoices.PurchaseInvoice", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd();
                    // Classification, Status and Type are plain ints, and the database does not
                    // limit them to any set of values.
                    b.Property<int>("Classification");
                    b.Property<Guid>("CurrencyId");
                    b.Property<DateTime>("Date")
                        .HasColumnType("Date");
                    b.Property<decimal>("ExchangeRate")
                        .HasColumnType("decimal(18, 3)");
                    b.Property<DateTime>("ExpectedArravalDate")
                        .HasColumnType("Date");
                    b.Property<DateTime>("ExpectedExitDate")
                        .HasColumnType("Date");
                    b.Property<string>("ImagePath")
                        .HasMaxLength(1000);
                    b.Property<Guid>("InventoryId");
                    // Month is a byte, so it maps to tinyint (0 to 255). Year is an int, and
                    // neither is checked against the invoice's Date.
                    b.Property<byte>("Month");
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
                    b.Property<decimal>("TotelReduction")
                        .HasColumnType("decimal(18, 3)");
                    b.Property<int>("Type");
                    b.Property<Guid>("UserId");
                    b.Property<int>("Year");
                    b.HasKey("Id");
                    b.HasIndex("CurrencyId");
                    b.HasIndex("InventoryId");
                    b.HasIndex("PaymentAccountId");
                    b.HasIndex("TargetAccountId");
                    b.HasIndex("UserId");
                    b.ToTable("PurchaseInvoices");
                });
            // One line of a purchase invoice: an ItemMeasureUnit with a quantity, prices,
            // reductions, expenses and an expiry date.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.PurchaseInvoices.PurchaseInvoicedetail", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd();
                    b.Property<DateTime>("ExpiryDate")
                        .HasColumnType("Date");
                    b.Property<Guid>("ItemMeasureUnitId");
                    // All money fields here use decimal(18, 3), so each is rounded to three
                    // decimal places when saved.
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
            // One line of a RecoveredPurchase, with an ItemMeasureUnit, a quantity and a
            // decimal(18, 3) price.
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
            // The header that groups RecoveredPurchaseDetail rows and refers back to a
            // PurchaseInvoice and a User.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.RecoveredPurchases.RecoveredPurchase", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd();
                    // Date has no column type here, so it is datetime2 and keeps the time. The
                    // sales-side RecoveredSale Date below keeps only the day.
                    b.Property<DateTime>("Date");
                    b.Property<int>("Number");
                    b.Property<Guid>("PurchaseInvoiceId");
                    b.Property<decimal>("Totel")
                        .HasColumnType("decimal(18, 3)");
                    b.Property<Guid>("UserId");
                    b.HasKey("Id");
                    b.HasIndex("PurchaseInvoiceId");
                    b.HasIndex("UserId");
                    b.ToTable("RecoveredPurchases");
                });
            // The header of a recovered sale, referring to a SalesInvoice and a User.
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
                    b.HasIndex("SalesInvoiceId");
                    b.HasIndex("UserId");
                    b.ToTable("RecoveredSales");
                });
            // One line of a RecoveredSale, with an ItemMeasureUnit, a quantity, a unit price and a
            // total price.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.RecoveredSales.RecoveredSaleDetail", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd();
                    b.Property<Guid>("ItemMeasureUnitId");
                    // Price and TotalPrice get no HasColumnType. They map to the provider default
                    // for decimal, which on SQL Server is decimal(18, 2), two decimal places
                    // instead of three.
                    b.Property<decimal>("Price");
                    b.Property<int>("Quantity");
                    b.Property<Guid>("RecoveredSaleId");
                    b.Property<decimal>("TotalPrice");
                    b.HasKey("Id");
                    b.HasIndex("ItemMeasureUnitId");
                    b.HasIndex("RecoveredSaleId");
                    b.ToTable("RecoveredSaleDetails");
                });
            // Each row links a SalesInvoiceDetail to an InventoryDetail it draws from, with
            // Quantity, RecoveredQuantity and an OrderNumber. One sales line can therefore spread
            // over several inventory rows.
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
            // The header of a sales invoice, with totals, an optional marketer account, payment
            // and target accounts, and a User.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.SalesInvoices.SalesInvoice", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd();
                    b.Property<DateTime>("Date");
                    // Guid? makes MarketerAccountId nullable, so an invoice can be saved without a
                    // marketer account. PaymentAccountId and TargetAccountId are required.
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
                    b.HasIndex("PaymentAccountId");
                    b.HasIndex("TargetAccountId");
                    b.HasIndex("UserId");
                    b.ToTable("SalesInvoices");
                });
            // One line of a sales invoice. Price, quantity and reductions sit beside NetValue and
            // TotalPrice, and the database does not check that these columns agree.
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
            // A Supplier is tied one-to-one to an Account and refers to a street Place through
            // StreetId.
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
                    // OwnarName is the only required text column here. Email and EnglishName are
                    // optional nvarchar(1000), and Note is an optional nvarchar(4000).
                    b.Property<string>("OwnarName")
                        .IsRequired()
                        .HasMaxLength(1000);
                    b.Property<DateTime>("StartDate")
                        .HasColumnType("Date");
                    b.Property<Guid>("StreetId");
                    b.HasKey("Id");
                    b.HasIndex("AccountId")
                        .IsUnique();
                    b.HasIndex("StreetId");
                    b.ToTable("Suppliers");
                });
            // Each Treasury is tied one-to-one to an Account, and the unique index on AccountId
            // lets an account back at most one treasury.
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
            // Each User must belong to one Group, because GroupId is a NOT NULL Guid.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.User", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd();
                    b.Property<Guid>("GroupId");
                    b.Property<bool>("IsDelete");
                    b.Property<string>("Name")
                        .IsRequired()
                        .HasMaxLength(100);
                    b.Property<string>("Password")
                        .IsRequired()
                        .HasMaxLength(10);
                    b.HasKey("Id");
                    b.HasIndex("GroupId");
                    b.ToTable("Users");
                });
            // A Voucher moves a Value between a payment account and a target account. It can
            // optionally name a Bank and a check number.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.Vouchers.Voucher", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd();
                    // Guid? makes BankId nullable, so a voucher can be saved without a bank.
                    b.Property<Guid?>("BankId");
                    b.Property<string>("CheckNumber")
                        .HasMaxLength(50);
                    b.Property<DateTime>("Date");
                    b.Property<decimal>("Discount")
                        .HasColumnType("decimal(18, 3)");
                    b.Property<string>("ImagePath")
                        .HasMaxLength(255);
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
                    b.HasIndex("PaymentAccountId");
                    b.HasIndex("TargetAccountId");
                    b.HasIndex("UserId");
                    b.ToTable("Vouchers");
                });
            // From here on, each Entity call adds relationships to an entity declared above.
            // OnDelete sets what the database does to these rows when the referenced row is
            // deleted. Cascade deletes them along with it. Restrict makes the delete fail while
            // they still exist.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.AccountingComponent.BonodAccount.Account", b =>
                {
                    // Deleting a tree node deletes its Accounts. The cascade then carries on to
                    // everything that cascades from Account, such as AccountDetails, Customer,
                    // Expense and PaymentMethods. Any Restrict reference to one of those accounts
                    // makes the whole delete fail.
                    b.HasOne("IxdaLor.ERP.Core.Domains.AccountingComponent.BonodAccount.AccountsTree", "AccountsTree")
                        .WithMany("Accounts")
                        .HasForeignKey("AccountsTreeId")
                        .OnDelete(DeleteBehavior.Cascade);
                });
            // Deleting an Account deletes all of its AccountDetails rows.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.AccountingComponent.BonodAccount.AccountDetail", b =>
                {
                    b.HasOne("IxdaLor.ERP.Core.Domains.AccountingComponent.BonodAccount.Account", "Account")
                        .WithMany("AccountDetails")
                        .HasForeignKey("AccountId")
                        .OnDelete(DeleteBehavior.Cascade);
                });
            // With no OnDelete on an optional relationship, EF Core uses ClientSetNull. The
            // database takes no action, so deleting a node that still has children fails unless EF
            // Core has those children loaded and sets their ParentId to null first.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.AccountingComponent.BonodAccount.AccountsTree", b =>
                {
                    b.HasOne("IxdaLor.ERP.Core.Domains.AccountingComponent.BonodAccount.AccountsTree", "Parent")
                        .WithMany("Childerens")
                        .HasForeignKey("ParentId");
                });
            // Deleting an account that still has commissions is refused. Deleting a SalesInvoice
            // removes its commissions along with it.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.CustomerCommissions.CustomerCommission", b =>
                {
                    b.HasOne("IxdaLor.ERP.Core.Domains.AccountingComponent.BonodAccount.Account", "Account")
                        .WithMany("CustomerCommissions")
                        .HasForeignKey("AccountId")
                        .OnDelete(DeleteBehavior.Restrict);
                    b.HasOne("IxdaLor.ERP.Core.Domains.SalesInvoices.SalesInvoice", "SalesInvoice")
                        .WithMany("CustomerCommissions")
                        .HasForeignKey("SalesInvoiceId")
                        .OnDelete(DeleteBehavior.Cascade);
                });
            // A one-to-one link. Naming the Customer type in HasForeignKey marks Customer as the
            // side that holds the key. Deleting the Account deletes its Customer, and through the
            // rules below, that customer's Marketer and Market too.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.Customers.Customer", b =>
                {
                    b.HasOne("IxdaLor.ERP.Core.Domains.AccountingComponent.BonodAccount.Account", "Account")
                        .WithOne("Customer")
                        .HasForeignKey("IxdaLor.ERP.Core.Domains.Customers.Customer", "AccountId")
                        .OnDelete(DeleteBehavior.Cascade);
                });
            // One-to-one with cascade, as for Customer. An Expense that is referenced by a
            // PurchaseExpense cannot be deleted, because that reference is Restrict. So deleting
            // its Account fails in that case.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.Expenses.Expense", b =>
                {
                    b.HasOne("IxdaLor.ERP.Core.Domains.AccountingComponent.BonodAccount.Account", "Account")
                        .WithOne("Expenses")
                        .HasForeignKey("IxdaLor.ERP.Core.Domains.Expenses.Expense", "AccountId")
                        .OnDelete(DeleteBehavior.Cascade);
                });
            // Deleting either a Group or a Permission removes the join rows that reference it. The
            // other side is left untouched.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.GroupPermission", b =>
                {
                    b.HasOne("IxdaLor.ERP.Core.Domains.Group", "Group")
                        .WithMany("Permissions")
                        .HasForeignKey("GroupId")
                        .OnDelete(DeleteBehavior.Cascade);
                    b.HasOne("IxdaLor.ERP.Core.Domains.Permission", "Permission")
                        .WithMany("Permissions")
                        .HasForeignKey("PermissionId")
                        .OnDelete(DeleteBehavior.Cascade);
                });
            // An InventoryDetail goes away with its Inventory or its Item.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.InventoryDetails.InventoryDetail", b =>
                {
                    b.HasOne("IxdaLor.ERP.Core.Domains.Inventory", "Inventory")
                        .WithMany("InventoryDetails")
                        .HasForeignKey("InventoryId")
                        .OnDelete(DeleteBehavior.Cascade);
                    b.HasOne("IxdaLor.ERP.Core.Domains.ItemComponent.Item", "Item")
                        .WithMany("InventoryDetails")
                        .HasForeignKey("ItemId")
                        .OnDelete(DeleteBehavior.Cascade);
                    // Restrict on the purchase line means deleting a PurchaseInvoice fails while
                    // any of its lines still have InventoryDetail rows. That holds even though the
                    // invoice would otherwise cascade to its lines.
                    b.HasOne("IxdaLor.ERP.Core.Domains.PurchaseInvoices.PurchaseInvoicedetail", "PurchaseInvoicedetail")
                        .WithMany("InventoryDetails")
                        .HasForeignKey("PurchaseInvoicedetailId")
                        .OnDelete(DeleteBehavior.Restrict);
                });
            // Both keys point at Inventories, which gives two paths from that table.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.InventoryMovements.InventoryMovement", b =>
                {
                    // SQL Server refuses a foreign key that would create a second cascade path
                    // from the same table. With Cascade on both inventory keys, it would reject
                    // the table. Restrict on both means an inventory cannot be deleted while
                    // movements reference it.
                    b.HasOne("IxdaLor.ERP.Core.Domains.Inventory", "FromInventory")
                        .WithMany("FromInventoryMovements")
                        .HasForeignKey("FromInventoryId")
                        .OnDelete(DeleteBehavior.Restrict);
                    b.HasOne("IxdaLor.ERP.Core.Domains.Inventory", "ToInventory")
                        .WithMany("ToInventoryMovements")
                        .HasForeignKey("ToInventoryId")
                        .OnDelete(DeleteBehavior.Restrict);
                    // Deleting a User deletes that user's inventory movements.
                    b.HasOne("IxdaLor.ERP.Core.Domains.User", "User")
                        .WithMany("InventoryMovements")
                        .HasForeignKey("UserId")
                        .OnDelete(DeleteBehavior.Cascade);
                });
            // An optional self-reference with the ClientSetNull default. Child categories are not
            // deleted with their parent, so a delete fails while children remain unless EF Core
            // clears their ParentId.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.ItemComponent.Category", b =>
                {
                    b.HasOne("IxdaLor.ERP.Core.Domains.ItemComponent.Category", "Parent")
                        .WithMany("categories")
                        .HasForeignKey("ParentId");
                });
            // Deleting a category deletes its Items, and then those items' ItemMeasureUnits and
            // InventoryDetails by the rules below.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.ItemComponent.Item", b =>
                {
                    b.HasOne("IxdaLor.ERP.Core.Domains.ItemComponent.Category", "Category")
                        .WithMany("Items")
                        .HasForeignKey("CategoryId")
                        .OnDelete(DeleteBehavior.Cascade);
                });
            // An ItemMeasureUnit is deleted when either its Item or its MeasureUnit is deleted.
            // Purchase, sale, recovery and movement lines that reference it then cascade in turn.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.ItemComponent.ItemMeasureUnit", b =>
                {
                    b.HasOne("IxdaLor.ERP.Core.Domains.ItemComponent.Item", "Item")
                        .WithMany("ItemMeasureUnits")
                        .HasForeignKey("ItemId")
                        .OnDelete(DeleteBehavior.Cascade);
                    b.HasOne("IxdaLor.ERP.Core.Domains.ItemComponent.MeasureUnit", "MeasureUnit")
                        .WithMany("ItemMeasureUnits")
                        .HasForeignKey("MeasureUnitId")
                        .OnDelete(DeleteBehavior.Cascade);
                });
            // Deleting an ItemMeasureUnit deletes its movements.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.ItemComponent.ItemMovements.ItemMovement", b =>
                {
                    b.HasOne("IxdaLor.ERP.Core.Domains.ItemComponent.ItemMeasureUnit", "ItemMeasureUnit")
                        .WithMany("ItemMovements")
                        .HasForeignKey("ItemMeasureUnitId")
                        .OnDelete(DeleteBehavior.Cascade);
                });
            // The marketer goes away with its Customer.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.Marketers.Marketer", b =>
                {
                    b.HasOne("IxdaLor.ERP.Core.Domains.Customers.Customer", "Customer")
                        .WithOne("Marketer")
                        .HasForeignKey("IxdaLor.ERP.Core.Domains.Marketers.Marketer", "CustomerId")
                        .OnDelete(DeleteBehavior.Cascade);
                    // Two keys reference Places, and only Street cascades. Restrict on
                    // MarketingArea keeps a second cascade path from Places out of this table, so
                    // a place used as a marketing area cannot be deleted while marketers use it.
                    b.HasOne("IxdaLor.ERP.Core.Domains.Places.Place", "MarketingArea")
                        .WithMany("MarketingAreas")
                        .HasForeignKey("MarketingAreaId")
                        .OnDelete(DeleteBehavior.Restrict);
                    b.HasOne("IxdaLor.ERP.Core.Domains.Places.Place", "Street")
                        .WithMany("MarketerStreets")
                        .HasForeignKey("StreetId")
                        .OnDelete(DeleteBehavior.Cascade);
                });
            // A Market is deleted with its Customer or with its street Place.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.Markets.Market", b =>
                {
                    b.HasOne("IxdaLor.ERP.Core.Domains.Customers.Customer", "Customer")
                        .WithOne("Market")
                        .HasForeignKey("IxdaLor.ERP.Core.Domains.Markets.Market", "CustomerId")
                        .OnDelete(DeleteBehavior.Cascade);
                    b.HasOne("IxdaLor.ERP.Core.Domains.Places.Place", "Street")
                        .WithMany("MarketStreets")
                        .HasForeignKey("StreetId")
                        .OnDelete(DeleteBehavior.Cascade);
                });
            // A PaymentMethod is deleted with its Account or with its Bank.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.PaymentMethod", b =>
                {
                    b.HasOne("IxdaLor.ERP.Core.Domains.AccountingComponent.BonodAccount.Account", "Account")
                        .WithMany("PaymentMethods")
                        .HasForeignKey("AccountId")
                        .OnDelete(DeleteBehavior.Cascade);
                    b.HasOne("IxdaLor.ERP.Core.Domains.Bank", "Bank")
                        .WithMany("PaymentMethods")
                        .HasForeignKey("BankId")
                        .OnDelete(DeleteBehavior.Cascade);
                });
            // An optional self-reference: deleting a place with child places follows the
            // ClientSetNull default, not Cascade.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.Places.Place", b =>
                {
                    b.HasOne("IxdaLor.ERP.Core.Domains.Places.Place", "Parent")
                        .WithMany("Childrens")
                        .HasForeignKey("ParentId");
                });
            // Deleting a purchase invoice removes its expense rows. An Expense still used by one
            // of them cannot be deleted.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.PurchaseExpenses.PurchaseExpense", b =>
                {
                    b.HasOne("IxdaLor.ERP.Core.Domains.Expenses.Expense", "Expense")
                        .WithMany("PurchaseExpenses")
                        .HasForeignKey("ExpenseId")
                        .OnDelete(DeleteBehavior.Restrict);
                    b.HasOne("IxdaLor.ERP.Core.Domains.PurchaseInvoices.PurchaseInvoice", "PurchaseInvoice")
                        .WithMany("PurchaseExpenses")
                        .HasForeignKey("PurchaseInvoiceId")
                        .OnDelete(DeleteBehavior.Cascade);
                });
            // Deleting a Currency, an Inventory or a User deletes their purchase invoices, and
            // those invoices' lines, expenses and recovered purchases, unless a Restrict reference
            // further down blocks it.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.PurchaseInvoices.PurchaseInvoice", b =>
                {
                    // A Currency delete is not stopped by the invoices that use it. It removes
                    // them.
                    b.HasOne("IxdaLor.ERP.Core.Domains.Currency", "Currency")
                        .WithMany("PurchaseInvoice")
                        .HasForeignKey("CurrencyId")
                        .OnDelete(DeleteBehavior.Cascade);
                    b.HasOne("IxdaLor.ERP.Core.Domains.Inventory", "Inventory")
                        .WithMany("PurchaseInvoice")
                        .HasForeignKey("InventoryId")
                        .OnDelete(DeleteBehavior.Cascade);
                    // Three keys point at Accounts. Only TargetAccount cascades, so an account
                    // used as a payment account cannot be deleted while such invoices exist.
                    b.HasOne("IxdaLor.ERP.Core.Domains.AccountingComponent.BonodAccount.Account", "PaymentAccount")
                        .WithMany("PaymentAccountPurchases")
                        .HasForeignKey("PaymentAccountId")
                        .OnDelete(DeleteBehavior.Restrict);
                    b.HasOne("IxdaLor.ERP.Core.Domains.AccountingComponent.BonodAccount.Account", "TargetAccount")
                        .WithMany("TargetAccountPurchases")
                        .HasForeignKey("TargetAccountId")
                        .OnDelete(DeleteBehavior.Cascade);
                    b.HasOne("IxdaLor.ERP.Core.Domains.User", "User")
                        .WithMany("PurchaseInvoice")
                        .HasForeignKey("UserId")
                        .OnDelete(DeleteBehavior.Cascade);
                });
            // Lines go away with their invoice or their ItemMeasureUnit.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.PurchaseInvoices.PurchaseInvoicedetail", b =>
                {
                    b.HasOne("IxdaLor.ERP.Core.Domains.ItemComponent.ItemMeasureUnit", "ItemMeasureUnit")
                        .WithMany("PurchaseInvoicedetail")
                        .HasForeignKey("ItemMeasureUnitId")
                        .OnDelete(DeleteBehavior.Cascade);
                    b.HasOne("IxdaLor.ERP.Core.Domains.PurchaseInvoices.PurchaseInvoice", "PurchaseInvoice")
                        .WithMany("PurchaseInvoicedetails")
                        .HasForeignKey("PurchaseInvoiceId")
                        .OnDelete(DeleteBehavior.Cascade);
                });
            // RecoveredPurchaseDetail rows are deleted with their ItemMeasureUnit or their
            // RecoveredPurchase.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.RecoveredPurchaseDetails.RecoveredPurchaseDetail", b =>
                {
                    b.HasOne("IxdaLor.ERP.Core.Domains.ItemComponent.ItemMeasureUnit", "ItemMeasureUnit")
                        .WithMany("RecoveredPurchaseDetalis")
                        .HasForeignKey("ItemMeasureUnitId")
                        .OnDelete(DeleteBehavior.Cascade);
                    b.HasOne("IxdaLor.ERP.Core.Domains.RecoveredPurchases.RecoveredPurchase", "RecoveredPurchase")
                        .WithMany("RecoveredPurchaseDetails")
                        .HasForeignKey("RecoveredPurchaseId")
                        .OnDelete(DeleteBehavior.Cascade);
                });
            // Deleting a PurchaseInvoice deletes its RecoveredPurchases and, in turn, their detail
            // lines.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.RecoveredPurchases.RecoveredPurchase", b =>
                {
                    b.HasOne("IxdaLor.ERP.Core.Domains.PurchaseInvoices.PurchaseInvoice", "PurchaseInvoice")
                        .WithMany("RecoveredPurchases")
                        .HasForeignKey("PurchaseInvoiceId")
                        .OnDelete(DeleteBehavior.Cascade);
                    // Restrict on User: a user with recovered purchases cannot be deleted. That in
                    // turn stops a Group delete from cascading to that user.
                    b.HasOne("IxdaLor.ERP.Core.Domains.User", "User")
                        .WithMany("RecoveredPurchases")
                        .HasForeignKey("UserId")
                        .OnDelete(DeleteBehavior.Restrict);
                });
            // Works like RecoveredPurchase: the sale side cascades, and a user with recovered
            // sales blocks a delete of that user.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.RecoveredSales.RecoveredSale", b =>
                {
                    b.HasOne("IxdaLor.ERP.Core.Domains.SalesInvoices.SalesInvoice", "SalesInvoice")
                        .WithMany("RecoveredSales")
                        .HasForeignKey("SalesInvoiceId")
                        .OnDelete(DeleteBehavior.Cascade);
                    b.HasOne("IxdaLor.ERP.Core.Domains.User", "User")
                        .WithMany("RecoveredSales")
                        .HasForeignKey("UserId")
                        .OnDelete(DeleteBehavior.Restrict);
                });
            // Detail rows go away with their RecoveredSale or their ItemMeasureUnit.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.RecoveredSales.RecoveredSaleDetail", b =>
                {
                    b.HasOne("IxdaLor.ERP.Core.Domains.ItemComponent.ItemMeasureUnit", "ItemMeasureUnit")
                        .WithMany("RecoveredSaleDetails")
                        .HasForeignKey("ItemMeasureUnitId")
                        .OnDelete(DeleteBehavior.Cascade);
                    b.HasOne("IxdaLor.ERP.Core.Domains.RecoveredSales.RecoveredSale", "RecoveredSale")
                        .WithMany("RecoveredSaleDetails")
                        .HasForeignKey("RecoveredSaleId")
                        .OnDelete(DeleteBehavior.Cascade);
                });
            // A SalesDetailLocation row is deleted with its InventoryDetail.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.SalesInvoices.SalesDetailLocation", b =>
                {
                    b.HasOne("IxdaLor.ERP.Core.Domains.InventoryDetails.InventoryDetail", "InventoryDetail")
                        .WithMany("SalesDetailLocations")
                        .HasForeignKey("InventoryDetailId")
                        .OnDelete(DeleteBehavior.Cascade);
                    // Restrict on the sales line: deleting a SalesInvoice cascades to its
                    // SalesInvoiceDetails, but fails if any of those lines still have location
                    // rows. The location rows must be removed first.
                    b.HasOne("IxdaLor.ERP.Core.Domains.SalesInvoices.SalesInvoiceDetail", "SalesDetail")
                        .WithMany("SalesDetailLocations")
                        .HasForeignKey("SalesDetailId")
                        .OnDelete(DeleteBehavior.Restrict);
                });
            // Three keys point at Accounts, and only TargetAccount cascades.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.SalesInvoices.SalesInvoice", b =>
                {
                    // MarketerAccount is optional and Restrict. An account named as marketer on
                    // any invoice cannot be deleted, and neither can one used as a payment account
                    // by the rule that follows.
                    b.HasOne("IxdaLor.ERP.Core.Domains.AccountingComponent.BonodAccount.Account", "MarketerAccount")
                        .WithMany("MarketerAccountSales")
                        .HasForeignKey("MarketerAccountId")
                        .OnDelete(DeleteBehavior.Restrict);
                    b.HasOne("IxdaLor.ERP.Core.Domains.AccountingComponent.BonodAccount.Account", "PaymentAccount")
                        .WithMany("PaymentAccountSales")
                        .HasForeignKey("PaymentAccountId")
                        .OnDelete(DeleteBehavior.Restrict);
                    // Deleting the target Account removes its sales invoices, and through them
                    // their lines, commissions and recovered sales, unless a Restrict reference
                    // further down blocks it.
                    b.HasOne("IxdaLor.ERP.Core.Domains.AccountingComponent.BonodAccount.Account", "TargetAccount")
                        .WithMany("TargetAccountSales")
                        .HasForeignKey("TargetAccountId")
                        .OnDelete(DeleteBehavior.Cascade);
                    b.HasOne("IxdaLor.ERP.Core.Domains.User", "User")
                        .WithMany("SalesInvoices")
                        .HasForeignKey("UserId")
                        .OnDelete(DeleteBehavior.Cascade);
                });
            // A sales line is deleted with its invoice or with its ItemMeasureUnit.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.SalesInvoices.SalesInvoiceDetail", b =>
                {
                    b.HasOne("IxdaLor.ERP.Core.Domains.ItemComponent.ItemMeasureUnit", "ItemMeasureUnit")
                        .WithMany("SalesInvoiceDetails")
                        .HasForeignKey("ItemMeasureUnitId")
                        .OnDelete(DeleteBehavior.Cascade);
                    b.HasOne("IxdaLor.ERP.Core.Domains.SalesInvoices.SalesInvoice", "SalesInvoice")
                        .WithMany("SalesInvoiceDetails")
                        .HasForeignKey("SalesInvoiceId")
                        .OnDelete(DeleteBehavior.Cascade);
                });
            // A Supplier is tied one-to-one to its Account, and the Supplier side holds the key.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.Supplier", b =>
                {
                    b.HasOne("IxdaLor.ERP.Core.Domains.AccountingComponent.BonodAccount.Account", "Account")
                        .WithOne("Supplier")
                        .HasForeignKey("IxdaLor.ERP.Core.Domains.Supplier", "AccountId")
                        .OnDelete(DeleteBehavior.Cascade);
                    // The navigation is called Place, but the foreign key is StreetId. Deleting
                    // that Place deletes the supplier.
                    b.HasOne("IxdaLor.ERP.Core.Domains.Places.Place", "Place")
                        .WithMany("Suppliers")
                        .HasForeignKey("StreetId")
                        .OnDelete(DeleteBehavior.Cascade);
                });
            // Deleting an Account deletes its Treasury row.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.Treasuries.Treasury", b =>
                {
                    b.HasOne("IxdaLor.ERP.Core.Domains.AccountingComponent.BonodAccount.Account", "Account")
                        .WithOne("Treasury")
                        .HasForeignKey("IxdaLor.ERP.Core.Domains.Treasuries.Treasury", "AccountId")
                        .OnDelete(DeleteBehavior.Cascade);
                });
            // Deleting a Group deletes its Users, and through them their purchase and sales
            // invoices, vouchers and inventory movements. A user with recovered purchases or
            // recovered sales makes the whole delete fail.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.User", b =>
                {
                    b.HasOne("IxdaLor.ERP.Core.Domains.Group", "Group")
                        .WithMany("Users")
                        .HasForeignKey("GroupId")
                        .OnDelete(DeleteBehavior.Cascade);
                });
            // A Voucher links to an optional Bank, to a payment and a target Account, and to a
            // User.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.Vouchers.Voucher", b =>
                {
                    // No OnDelete here: the optional Bank link uses the ClientSetNull default.
                    // Deleting a bank still named by vouchers fails in the database unless EF Core
                    // has those vouchers loaded and clears their BankId.
                    b.HasOne("IxdaLor.ERP.Core.Domains.Bank", "Bank")
                        .WithMany("Vouchers")
                        .HasForeignKey("BankId");
                    // A payment account still used by vouchers cannot be deleted. Deleting the
                    // target Account or the User deletes their vouchers.
                    b.HasOne("IxdaLor.ERP.Core.Domains.AccountingComponent.BonodAccount.Account", "PaymentAccount")
                        .WithMany("PaymentAccountVouchers")
                        .HasForeignKey("PaymentAccountId")
                        .OnDelete(DeleteBehavior.Restrict);
                    b.HasOne("IxdaLor.ERP.Core.Domains.AccountingComponent.BonodAccount.Account", "TargetAccount")
                        .WithMany("TargetAccountVouchers")
                        .HasForeignKey("TargetAccountId")
                        .OnDelete(DeleteBehavior.Cascade);
                    b.HasOne("IxdaLor.ERP.Core.Domains.User", "User")
                        .WithMany("Vouchers")
                        .HasForeignKey("UserId")
                        .OnDelete(DeleteBehavior.Cascade);
                });
#pragma warning restore 612, 618
        }
    }
}
