/*
 * Adds a required Balance column to the Accounts table and removes it again on rollback, as an
 * Entity Framework Core migration tied to ERPDbContext. Up and Down mirror each other. Up creates
 * the decimal(18, 3) column with a zero default so existing rows get a value, and Down drops the
 * column together with everything stored in it. BuildTargetModel runs no SQL. It rebuilds, by
 * string names only, the whole entity model as it stands once Up has run: first the columns, keys
 * and indexes of every entity, then the foreign keys and the delete rule on each.
 */
using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Infrastructure;
using IxdaLor.ERP.Infrastructure;

namespace IxdaLor.ERP.Infrastructure.Migrations
{
    /// <summary>
    /// The DbContext attribute binds this migration to ERPDbContext, so the migrations tooling
    /// applies it only when that context is targeted. The Migration attribute's ID is the key EF
    /// writes into its migrations history table after Up succeeds and checks on later runs.
    /// Migrations are applied in the order of their IDs, so editing this string makes EF treat the
    /// migration as not yet applied.
    /// </summary>
    [DbContext(typeof(ERPDbContext))]
    [Migration("20191201150920_AddBalanceToAccountTable")]
    public class AddBalanceToAccountTable : Migration
    {
        /// <summary>
        /// Runs when the database is brought forward past this migration. It holds a single schema
        /// operation.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The column is NOT NULL, and SQL Server refuses to add a NOT NULL column to a table
            // that already has rows unless a default is given. The 0m default fills every existing
            // row, so three existing accounts each end up with Balance 0.000. decimal(18, 3) keeps
            // 18 digits in all, 3 of them after the point, so the largest value is
            // 999999999999999.999. SQL Server rounds extra decimals on conversion, so 10.1235 is
            // stored as 10.124. The default also covers later inserts that omit the column.
            migrationBuilder.AddColumn<decimal>(
                name: "Balance",
                table: "Accounts",
                type: "decimal(18, 3)",
                nullable: false,
                defaultValue: 0m);
        }

        /// <summary>
        /// Runs when the database is rolled back below this migration. It must undo exactly what Up
        /// added, so renaming the column or table in one method means renaming it in the other as
        /// well.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping the column discards every stored balance, and running Up again later
            // restores only zeros, not the earlier values.
            migrationBuilder.DropColumn(
                name: "Balance",
                table: "Accounts");
        }

        /// <summary>
        /// Describes the full model as it is after Up, and EF exposes it as this migration's target
        /// model. Every entity type, navigation and inverse collection is named by a string, so
        /// this method keeps compiling even if the domain classes are later renamed or moved. The
        /// Entity blocks come in two passes: the first declares properties, keys, indexes and
        /// tables, and the second, starting with the Account relationship block, adds the
        /// relationships. This order lets any HasOne refer to a type already declared above.
        /// </summary>
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
#pragma warning disable 612, 618
            modelBuilder
                .HasAnnotation("ProductVersion", "2.2.6-servicing-10079")
                .HasAnnotation("Relational:MaxIdentifierLength", 128)
                .HasAnnotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn);

            // The Balance property declared here has the same type and column type as the column
            // Up adds. The two must agree, or the next model comparison reports a difference in
            // this column.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.AccountingComponent.BonodAccount.Account", b =>
                {
                    // ValueGeneratedOnAdd on a Guid key means EF supplies the key when the row is
                    // added, rather than a database identity column. The same pattern recurs as
                    // the primary key of every entity in this model.
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd();

                    // AccountsTreeId is a non-nullable Guid, so every account must hang under a
                    // tree node. Its relationship and delete rule are set in the second pass.
                    b.Property<Guid>("AccountsTreeId");

                    b.Property<decimal>("Balance")
                        .HasColumnType("decimal(18, 3)");

                    b.Property<bool>("IsActive");

                    // IsRequired plus HasMaxLength(1000) maps to a NOT NULL nvarchar(1000) column
                    // on SQL Server. Properties that have a max length but no IsRequired accept
                    // NULL.
                    b.Property<string>("Name")
                        .IsRequired()
                        .HasMaxLength(1000);

                    // Number is text of at most 255 characters, not an integer, so it sorts as
                    // text: "10" comes before "9". Customers, suppliers and invoices below use int
                    // Number columns instead.
                    b.Property<string>("Number")
                        .IsRequired()
                        .HasMaxLength(255);

                    // The SQL Date column type stores only the calendar day, so a value with a
                    // time of day loses that part when saved and reads back at midnight.
                    b.Property<DateTime>("RegisterDate")
                        .HasColumnType("Date");

                    // A byte property maps to tinyint on SQL Server, which holds only 0 through
                    // 255. Any value the domain stores in Type has to fit that range.
                    b.Property<byte>("Type");

                    b.HasKey("Id");

                    // Each foreign key column in this model gets its own index like this one,
                    // which speeds up joins and the lookups that cascading and restricting deletes
                    // perform on the dependent table.
                    b.HasIndex("AccountsTreeId");

                    b.ToTable("Accounts");
                });

            // Each AccountDetail row holds Debtor, Creditor and Balance amounts for one Account,
            // all with three decimals. Nothing in this schema derives one of them from the others.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.AccountingComponent.BonodAccount.AccountDetail", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<Guid>("AccountId");

                    b.Property<decimal>("Balance")
                        .HasColumnType("decimal(18, 3)");

                    b.Property<decimal>("Creditor")
                        .HasColumnType("decimal(18, 3)");

                    // With no column type given, this DateTime maps to datetime2 and keeps the
                    // time of day, unlike the Date-typed columns elsewhere.
                    b.Property<DateTime>("Date");

                    b.Property<decimal>("Debtor")
                        .HasColumnType("decimal(18, 3)");

                    b.Property<string>("Note")
                        .HasMaxLength(500);

                    // OperationNumber is an int? and therefore nullable, while OperationType next
                    // to it is a required int. A detail row can carry a type without a number.
                    b.Property<int?>("OperationNumber");

                    b.Property<int>("OperationType");

                    b.HasKey("Id");

                    b.HasIndex("AccountId");

                    b.ToTable("AccountDetails");
                });

            // AccountsTree rows form a hierarchy through the nullable ParentId. A root node has
            // NULL there, and its children point at its Id.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.AccountingComponent.BonodAccount.AccountsTree", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd();

                    // CanDelete and CanUserAddAccount are plain bit columns. No constraint in this
                    // model stops a delete or an insert based on them.
                    b.Property<bool>("CanDelete");

                    b.Property<bool>("CanUserAddAccount");

                    // Level is stored as its own int rather than derived from ParentId, so it has
                    // to be kept consistent with the parent chain wherever nodes are written.
                    b.Property<int>("Level");

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasMaxLength(1000);

                    b.Property<int>("Nature");

                    b.Property<string>("Number")
                        .IsRequired()
                        .HasMaxLength(255);

                    b.Property<Guid?>("ParentId");

                    b.HasKey("Id");

                    b.HasIndex("ParentId");

                    b.ToTable("AccountsTrees");
                });

            // Banks are marked deleted through the IsDeleted flag rather than removed.
            // PaymentMethods still reference the row by BankId, and Vouchers can as well.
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

            // ExchangeRate keeps three decimals, so a rate of 4.8125 is stored as 4.813.
            // PurchaseInvoices store their own ExchangeRate column, so a rate saved on an invoice
            // stays as it was when the currency's rate changes.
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

            // A CustomerCommission ties a Value to one Account and one SalesInvoice. IsPaid is a
            // plain flag, and any one invoice can have several commission rows.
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

            // Customer has a non-nullable AccountId, so every customer row needs an existing
            // Account. Its delete rule is in the second pass.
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

                    // MaximumPaymentPeriod and AllowedValue are plain numeric columns with no
                    // check constraint, so zero or negative values are accepted by the database.
                    b.Property<int>("MaximumPaymentPeriod");

                    b.Property<string>("Note")
                        .HasMaxLength(500);

                    b.Property<int>("Number");

                    b.Property<string>("PhoneNumber")
                        .HasMaxLength(50);

                    b.Property<DateTime>("StartDate")
                        .HasColumnType("Date");

                    b.Property<byte>("Type");

                    b.HasKey("Id");

                    // The unique index on AccountId backs the one-to-one link to Account declared
                    // later. A second Customer row with the same AccountId fails on insert. The
                    // same pattern is used for Expense, Supplier and Treasury.
                    b.HasIndex("AccountId")
                        .IsUnique();

                    b.ToTable("Customers");
                });

            // Expense is one-to-one with Account through the unique AccountId index.
            // Classification is a tinyint, so it holds 0 to 255.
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

            // Groups own Users and GroupPermission link rows. Name is required and limited to 1000
            // characters.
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

            // GroupPermission is a link row between Group and Permission with its own Guid key. No
            // index makes the (GroupId, PermissionId) pair unique, so the same pair can be stored
            // twice.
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

            // Area is a float property, which maps to SQL Server real, a single-precision type.
            // PlaseId is a string with no max length, so it maps to nvarchar(max), and no
            // relationship below links it to another table.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.Inventory", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<float>("Area");

                    b.Property<bool>("IsDeleted");

                    b.Property<string>("Name")
                        .HasMaxLength(1000);

                    b.Property<string>("PlaseId");

                    b.Property<decimal>("RentValue")
                        .HasColumnType("decimal(18, 3)");

                    b.Property<DateTime>("StartDate")
                        .HasColumnType("Date");

                    b.HasKey("Id");

                    b.ToTable("Inventories");
                });

            // An InventoryDetail records how much of an item sits in one inventory, tied to the
            // purchase invoice line it came from. AvailableQuantity is a plain int that the
            // database does not keep from going below zero.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.InventoryDetails.InventoryDetail", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<int>("AvailableQuantity");

                    b.Property<Guid>("InventoryId");

                    // ItemExpiryDate uses the Date type, so only the day is kept. It is
                    // non-nullable, so every stock row must carry an expiry day.
                    b.Property<DateTime>("ItemExpiryDate")
                        .HasColumnType("Date");

                    b.Property<Guid>("ItemId");

                    b.Property<decimal>("PurchaseExpenses")
                        .HasColumnType("decimal(18, 3)");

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

            // A movement detail records box and piece quantities for one item within one
            // InventoryMovement. Both quantities are separate int columns, and the database does
            // not combine or check them.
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

            // An InventoryMovement has two separate foreign keys into Inventories, one for the
            // source and one for the destination. Nothing here prevents both from naming the same
            // inventory.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.InventoryMovements.InventoryMovement", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<DateTime>("Date")
                        .HasColumnType("Date");

                    b.Property<Guid>("FromInventoryId");

                    b.Property<string>("Note")
                        .HasMaxLength(1000);

                    b.Property<int>("Number");

                    b.Property<Guid>("ToInventoryId");

                    b.Property<Guid>("UserId");

                    b.HasKey("Id");

                    b.HasIndex("FromInventoryId");

                    b.HasIndex("ToInventoryId");

                    b.HasIndex("UserId");

                    // ToTable gives the physical table name. It must match the name the table has
                    // in the database exactly, since EF compares this text, not the class name.
                    b.ToTable("InventoryMovemens");
                });

            // Categories nest through an optional ParentId, just like AccountsTree and Place. A
            // top-level category has NULL there.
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

            // Item holds several int columns and a float Weightbox, which maps to real. CategoryId
            // is required, so every item must belong to a category.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.ItemComponent.Item", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<int>("BoxesBalaita");

                    b.Property<int>("Boxescontainer20");

                    b.Property<int>("Boxescontainer40");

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

                    b.Property<float>("Weightbox");

                    b.HasKey("Id");

                    b.HasIndex("CategoryId");

                    b.ToTable("Items");
                });

            // ItemMeasureUnit pairs an Item with a MeasureUnit and carries its own Price and
            // Barcode. Sales, purchase and return lines point at this row rather than at Item
            // directly. Barcode allows up to 4000 characters and may be NULL.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.ItemComponent.ItemMeasureUnit", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd();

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

            // An ItemMovement logs a Quantity against one ItemMeasureUnit on a given day, with an
            // optional note of up to 1000 characters.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.ItemComponent.ItemMovements.ItemMovement", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<DateTime>("Date")
                        .HasColumnType("Date");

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

            // A Marketer extends exactly one Customer through the unique CustomerId index. It
            // points at Places twice, once through MarketingAreaId and once through StreetId.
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

                    b.HasIndex("CustomerId")
                        .IsUnique();

                    b.HasIndex("MarketingAreaId");

                    b.HasIndex("StreetId");

                    b.ToTable("Marketers");
                });

            // A Market also extends exactly one Customer through a unique CustomerId index, so a
            // single customer can have at most one Market and at most one Marketer.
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

            // A PaymentMethod links an Account to a Bank. BankAccountNumber is required, and
            // PaymentType is a plain int.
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

            // Places form a tree through the optional ParentId, and PlaceType is an int that tells
            // the levels apart. Streets, marketing areas and supplier locations all point at rows
            // in this one table.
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

            // PurchaseExpense assigns a Value from one Expense to one PurchaseInvoice. An invoice
            // can carry many such rows.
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

            // PurchaseInvoice has five indexed foreign keys: Currency, Inventory, the payment
            // Account, the target Account and User. Month is a tinyint and Year an int, both
            // stored apart from Date.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.PurchaseInvoices.PurchaseInvoice", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd();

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

            // A purchase invoice line keeps its own Price, LibyPrice, Reduction, TotelReduction
            // and TotalExpenses amounts. InventoryDetails later point back at the line through
            // PurchaseInvoicedetailId.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.PurchaseInvoices.PurchaseInvoicedetail", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<DateTime>("ExpiryDate")
                        .HasColumnType("Date");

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

            // A returned-purchase line records the Quantity and Price of one ItemMeasureUnit, and
            // each line belongs to one RecoveredPurchase.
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

            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.RecoveredPurchases.RecoveredPurchase", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd();

                    // This Date has no column type, so it maps to datetime2 and keeps the time of
                    // day, unlike the Date column on RecoveredSale.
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

            // A RecoveredSale belongs to one SalesInvoice and one User, and its Date column keeps
            // only the day.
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

            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.RecoveredSales.RecoveredSaleDetail", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<Guid>("ItemMeasureUnitId");

                    // Price and TotalPrice here have no explicit column type. The SQL Server
                    // default for decimal, decimal(18, 2), applies, so 12.345 is stored as 12.35,
                    // where the other money columns would keep 12.345.
                    b.Property<decimal>("Price");

                    b.Property<int>("Quantity");

                    b.Property<Guid>("RecoveredSaleId");

                    b.Property<decimal>("TotalPrice");

                    b.HasKey("Id");

                    b.HasIndex("ItemMeasureUnitId");

                    b.HasIndex("RecoveredSaleId");

                    b.ToTable("RecoveredSaleDetails");
                });

            // SalesDetailLocation splits a sales line across the stock rows it was taken from.
            // Each row holds Quantity, RecoveredQuantity and OrderNumber for one InventoryDetail.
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

            // SalesInvoice references Account three times. MarketerAccountId is nullable, so an
            // invoice without a marketer stores NULL there, while the payment and target accounts
            // are required.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.SalesInvoices.SalesInvoice", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<DateTime>("Date");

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

            // A sales line keeps Price, Quantity, Reduction, InvoicePercentageReduction,
            // TotalPrice and NetValue as separate columns. The database does not compute one from
            // the others.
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

            // Supplier is one-to-one with Account through the unique AccountId index. StreetId
            // points at Places. OwnarName is the only required text column.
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

            // Treasury is one-to-one with Account through the unique AccountId index and carries
            // two bit flags.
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

            // Each User belongs to exactly one Group through the required GroupId.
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

            // A Voucher moves Value between a payment account and a target account. BankId is
            // nullable, so a voucher with no bank stores NULL, as can CheckNumber.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.Vouchers.Voucher", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd();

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

            // The second pass starts here. Deleting an AccountsTree node deletes its Accounts, and
            // through the cascades below their details, customers, expenses, suppliers and
            // treasuries go too. A Restrict key pointing at any of those accounts, such as a
            // voucher's payment account, makes the whole delete fail.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.AccountingComponent.BonodAccount.Account", b =>
                {
                    b.HasOne("IxdaLor.ERP.Core.Domains.AccountingComponent.BonodAccount.AccountsTree", "AccountsTree")
                        .WithMany("Accounts")
                        .HasForeignKey("AccountsTreeId")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            // Account details live and die with their account, so removing an Account removes its
            // whole ledger of AccountDetail rows.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.AccountingComponent.BonodAccount.AccountDetail", b =>
                {
                    b.HasOne("IxdaLor.ERP.Core.Domains.AccountingComponent.BonodAccount.Account", "Account")
                        .WithMany("AccountDetails")
                        .HasForeignKey("AccountId")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            // This optional self-reference has no OnDelete, so the default for optional
            // relationships applies. The database does not cascade, and EF sets ParentId to NULL
            // only on children it is tracking. Deleting a node whose children are not loaded fails
            // on the constraint.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.AccountingComponent.BonodAccount.AccountsTree", b =>
                {
                    b.HasOne("IxdaLor.ERP.Core.Domains.AccountingComponent.BonodAccount.AccountsTree", "Parent")
                        .WithMany("Childerens")
                        .HasForeignKey("ParentId");
                });

            // Accounts already cascade to SalesInvoices through TargetAccountId, and SalesInvoices
            // cascade to CustomerCommissions. A second cascade path straight from Accounts would
            // be rejected by SQL Server when the key is created, so this key is Restrict. An
            // Account with commissions cannot be deleted until those rows are gone.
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

            // In a one-to-one link EF cannot tell which side holds the key, so HasForeignKey names
            // the dependent type. Customer holds AccountId, and deleting the Account deletes the
            // Customer.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.Customers.Customer", b =>
                {
                    b.HasOne("IxdaLor.ERP.Core.Domains.AccountingComponent.BonodAccount.Account", "Account")
                        .WithOne("Customer")
                        .HasForeignKey("IxdaLor.ERP.Core.Domains.Customers.Customer", "AccountId")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            // Same one-to-one shape as Customer: Expense holds AccountId, and the Account's delete
            // removes it.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.Expenses.Expense", b =>
                {
                    b.HasOne("IxdaLor.ERP.Core.Domains.AccountingComponent.BonodAccount.Account", "Account")
                        .WithOne("Expenses")
                        .HasForeignKey("IxdaLor.ERP.Core.Domains.Expenses.Expense", "AccountId")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            // Both sides cascade, so deleting either a Group or a Permission removes the link rows
            // that mention it.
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

            // InventoryDetails are already reached by cascades from Inventories, and from Items by
            // way of ItemMeasureUnits. The same tables cascade on down to purchase invoice lines,
            // so cascading from PurchaseInvoicedetail as well would give SQL Server multiple
            // paths. That key is Restrict, so a purchase line with stock rows cannot be deleted.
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

                    b.HasOne("IxdaLor.ERP.Core.Domains.PurchaseInvoices.PurchaseInvoicedetail", "PurchaseInvoicedetail")
                        .WithMany("InventoryDetails")
                        .HasForeignKey("PurchaseInvoicedetailId")
                        .OnDelete(DeleteBehavior.Restrict);
                });

            // Movement details go with their InventoryMovement or their Item when either is
            // deleted.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.InventoryMovementDetails.InventoryMovementDetail", b =>
                {
                    b.HasOne("IxdaLor.ERP.Core.Domains.InventoryMovements.InventoryMovement", "InventoryMovement")
                        .WithMany("InventoryMovementDetails")
                        .HasForeignKey("InventoryMovementId")
                        .OnDelete(DeleteBehavior.Cascade);

                    b.HasOne("IxdaLor.ERP.Core.Domains.ItemComponent.Item", "Item")
                        .WithMany("InventoryMovementDetails")
                        .HasForeignKey("ItemId")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            // Both inventory keys point at the same table, and SQL Server allows only one cascade
            // path into it, so both are Restrict. An Inventory used as the source or destination
            // of any movement cannot be deleted until those movements are removed. The User key
            // cascades.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.InventoryMovements.InventoryMovement", b =>
                {
                    b.HasOne("IxdaLor.ERP.Core.Domains.Inventory", "FromInventory")
                        .WithMany("FromInventoryMovements")
                        .HasForeignKey("FromInventoryId")
                        .OnDelete(DeleteBehavior.Restrict);

                    b.HasOne("IxdaLor.ERP.Core.Domains.Inventory", "ToInventory")
                        .WithMany("ToInventoryMovements")
                        .HasForeignKey("ToInventoryId")
                        .OnDelete(DeleteBehavior.Restrict);

                    b.HasOne("IxdaLor.ERP.Core.Domains.User", "User")
                        .WithMany("InventoryMovements")
                        .HasForeignKey("UserId")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            // Same optional self-reference as AccountsTree: child categories are not deleted with
            // their parent, and the database rejects deleting a parent that still has children.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.ItemComponent.Category", b =>
                {
                    b.HasOne("IxdaLor.ERP.Core.Domains.ItemComponent.Category", "Parent")
                        .WithMany("categories")
                        .HasForeignKey("ParentId");
                });

            // Deleting a Category deletes its Items and everything that cascades from them, such
            // as measure units and stock rows. It stops at child categories, which block the
            // delete.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.ItemComponent.Item", b =>
                {
                    b.HasOne("IxdaLor.ERP.Core.Domains.ItemComponent.Category", "Category")
                        .WithMany("Items")
                        .HasForeignKey("CategoryId")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            // An ItemMeasureUnit is removed when either its Item or its MeasureUnit is deleted.
            // Sales, purchase and return lines then cascade from it.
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

            // Movements cascade from their ItemMeasureUnit.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.ItemComponent.ItemMovements.ItemMovement", b =>
                {
                    b.HasOne("IxdaLor.ERP.Core.Domains.ItemComponent.ItemMeasureUnit", "ItemMeasureUnit")
                        .WithMany("ItemMovements")
                        .HasForeignKey("ItemMeasureUnitId")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            // MarketingArea and Street both point at Places. Only the Street key cascades, because
            // two cascade paths from Places into Marketers would be rejected. A Place used as a
            // marketing area blocks its own deletion.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.Marketers.Marketer", b =>
                {
                    b.HasOne("IxdaLor.ERP.Core.Domains.Customers.Customer", "Customer")
                        .WithOne("Marketer")
                        .HasForeignKey("IxdaLor.ERP.Core.Domains.Marketers.Marketer", "CustomerId")
                        .OnDelete(DeleteBehavior.Cascade);

                    b.HasOne("IxdaLor.ERP.Core.Domains.Places.Place", "MarketingArea")
                        .WithMany("MarketingAreas")
                        .HasForeignKey("MarketingAreaId")
                        .OnDelete(DeleteBehavior.Restrict);

                    b.HasOne("IxdaLor.ERP.Core.Domains.Places.Place", "Street")
                        .WithMany("MarketerStreets")
                        .HasForeignKey("StreetId")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            // Deleting a Customer or its Street Place deletes the Market.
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

            // Payment methods are removed with either their Account or their Bank.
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

            // Places use the same optional parent rule as the other trees: no cascade, and
            // deleting a parent that still has children fails.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.Places.Place", b =>
                {
                    b.HasOne("IxdaLor.ERP.Core.Domains.Places.Place", "Parent")
                        .WithMany("Childrens")
                        .HasForeignKey("ParentId");
                });

            // Accounts reach PurchaseExpenses through Expenses and again through PurchaseInvoices
            // by TargetAccountId, both cascading. This key is Restrict so there is one path, and
            // an Expense used on any invoice cannot be deleted.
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

            // Only TargetAccount cascades from Accounts. PaymentAccount is Restrict, because two
            // cascading keys from the same table into PurchaseInvoices are rejected. An account
            // used to pay any purchase invoice therefore cannot be deleted.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.PurchaseInvoices.PurchaseInvoice", b =>
                {
                    b.HasOne("IxdaLor.ERP.Core.Domains.Currency", "Currency")
                        .WithMany("PurchaseInvoice")
                        .HasForeignKey("CurrencyId")
                        .OnDelete(DeleteBehavior.Cascade);

                    b.HasOne("IxdaLor.ERP.Core.Domains.Inventory", "Inventory")
                        .WithMany("PurchaseInvoice")
                        .HasForeignKey("InventoryId")
                        .OnDelete(DeleteBehavior.Cascade);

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

            // A purchase line goes with its invoice or its ItemMeasureUnit. The Restrict rule on
            // InventoryDetails still blocks deleting a line that stock rows point at.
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

            // Return lines cascade from both their ItemMeasureUnit and their RecoveredPurchase.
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

            // Users already cascade to PurchaseInvoices, which cascade to RecoveredPurchases. The
            // direct User key is Restrict so there is only one path, and a user who recorded a
            // return cannot be deleted directly.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.RecoveredPurchases.RecoveredPurchase", b =>
                {
                    b.HasOne("IxdaLor.ERP.Core.Domains.PurchaseInvoices.PurchaseInvoice", "PurchaseInvoice")
                        .WithMany("RecoveredPurchases")
                        .HasForeignKey("PurchaseInvoiceId")
                        .OnDelete(DeleteBehavior.Cascade);

                    b.HasOne("IxdaLor.ERP.Core.Domains.User", "User")
                        .WithMany("RecoveredPurchases")
                        .HasForeignKey("UserId")
                        .OnDelete(DeleteBehavior.Restrict);
                });

            // Same arrangement for sales: the SalesInvoice key cascades and the User key is
            // Restrict, because Users already reach RecoveredSales through SalesInvoices.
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

            // Returned-sale lines go with their RecoveredSale or their ItemMeasureUnit.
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

            // InventoryDetail cascades here, and the sales line key is Restrict. Deleting a
            // SalesInvoiceDetail that still has location rows fails until those rows are removed.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.SalesInvoices.SalesDetailLocation", b =>
                {
                    b.HasOne("IxdaLor.ERP.Core.Domains.InventoryDetails.InventoryDetail", "InventoryDetail")
                        .WithMany("SalesDetailLocations")
                        .HasForeignKey("InventoryDetailId")
                        .OnDelete(DeleteBehavior.Cascade);

                    b.HasOne("IxdaLor.ERP.Core.Domains.SalesInvoices.SalesInvoiceDetail", "SalesDetail")
                        .WithMany("SalesDetailLocations")
                        .HasForeignKey("SalesDetailId")
                        .OnDelete(DeleteBehavior.Restrict);
                });

            // Of the three Account keys, only TargetAccount cascades. Restrict on
            // MarketerAccountId matters only when it is set, since a NULL value references no
            // account.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.SalesInvoices.SalesInvoice", b =>
                {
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

                    // Deleting a User cascades to their sales invoices and on to lines,
                    // commissions and returned sales.
                    b.HasOne("IxdaLor.ERP.Core.Domains.User", "User")
                        .WithMany("SalesInvoices")
                        .HasForeignKey("UserId")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            // Sales lines cascade from both their invoice and their ItemMeasureUnit.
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

            // The navigation is named Place while its key is StreetId. Deleting that Place deletes
            // the Supplier, and deleting the Account does too.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.Supplier", b =>
                {
                    b.HasOne("IxdaLor.ERP.Core.Domains.AccountingComponent.BonodAccount.Account", "Account")
                        .WithOne("Supplier")
                        .HasForeignKey("IxdaLor.ERP.Core.Domains.Supplier", "AccountId")
                        .OnDelete(DeleteBehavior.Cascade);

                    b.HasOne("IxdaLor.ERP.Core.Domains.Places.Place", "Place")
                        .WithMany("Suppliers")
                        .HasForeignKey("StreetId")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            // Treasury is the dependent side of a one-to-one with Account and is deleted with it.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.Treasuries.Treasury", b =>
                {
                    b.HasOne("IxdaLor.ERP.Core.Domains.AccountingComponent.BonodAccount.Account", "Account")
                        .WithOne("Treasury")
                        .HasForeignKey("IxdaLor.ERP.Core.Domains.Treasuries.Treasury", "AccountId")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            // Deleting a Group deletes its Users and what cascades from them. The delete can still
            // be blocked by rows that reference those users through a Restrict key, such as
            // returned sales or purchases.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.User", b =>
                {
                    b.HasOne("IxdaLor.ERP.Core.Domains.Group", "Group")
                        .WithMany("Users")
                        .HasForeignKey("GroupId")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            // BankId is optional and has no OnDelete, so the database does not cascade. A Bank
            // still named on vouchers cannot be deleted unless EF is tracking them and sets BankId
            // to NULL.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.Vouchers.Voucher", b =>
                {
                    b.HasOne("IxdaLor.ERP.Core.Domains.Bank", "Bank")
                        .WithMany("Vouchers")
                        .HasForeignKey("BankId");

                    // PaymentAccount is Restrict and TargetAccount cascades, the same split used
                    // on both invoice types. This avoids two cascade paths from Accounts into
                    // Vouchers.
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
