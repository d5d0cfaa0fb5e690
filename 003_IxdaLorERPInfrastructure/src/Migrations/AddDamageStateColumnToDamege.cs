/*
 * Adds a required integer DamageState column to the ItemDamages table, removes it again when the
 * migration is reverted, and describes the full entity model as it stands once that column exists.
 * EF Core finds the class through its two attributes. It runs Up when the database moves forward
 * past this migration's ID and Down when it moves back before it. BuildTargetModel first declares
 * every entity with its columns, key, indexes and table. A second pass then wires the foreign keys
 * and their delete rules. The ItemDamage entry there already lists DamageState, matching what Up
 * creates.
 */
using System;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Migrations;
using IxdaLor.ERP.Infrastructure;

namespace IxdaLor.ERP.Infrastructure.Migrations
{
    /// <summary>
    /// Binds the migration to ERPDbContext, so EF Core only lists and applies it for that context
    /// and its database; another context in the same assembly does not pick it up.
    /// </summary>
    [DbContext(typeof(ERPDbContext))]
    [Migration("20200314213959_AddDamageStateColumnToDamege")]
    public class AddDamageStateColumnToDamege : Migration
    {
        /// <summary>
        /// Called when the database moves forward past this migration. Any code that reads or
        /// writes ItemDamage.DamageState needs this to have run first, since the column does not
        /// exist before it.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Setting nullable false together with defaultValue 0 lets the column be added to a
            // table that already holds rows, and each existing row gets 0. Without the default,
            // SQL Server rejects adding a NOT NULL column to a non-empty table. Example: three
            // damage records present before the update all read DamageState 0 afterwards.
            migrationBuilder.AddColumn<int>(
                name: "DamageState",
                table: "ItemDamages",
                nullable: false,
                defaultValue: 0);
        }

        /// <summary>
        /// Called when the database is moved back to a migration older than this one. It undoes Up
        /// and nothing else.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping the column discards every stored DamageState value. Running Up again
            // afterwards does not bring them back, and each row starts over at 0. On SQL Server,
            // EF Core first drops the default constraint that Up created, then removes the column.
            migrationBuilder.DropColumn(
                name: "DamageState",
                table: "ItemDamages");
        }

        /// <summary>
        /// Describes the whole model as it stands once Up has run, and EF Core exposes it as this
        /// migration's target model. Types are named by string rather than by CLR type, so this
        /// model still loads after the entity classes change. Every entity, property, key, index
        /// and relationship below must describe the schema after this step, not as the classes look
        /// today.
        /// </summary>
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
#pragma warning disable 612, 618
            // Model-wide settings. Names longer than 128 characters, such as long index or key
            // names, are shortened to fit the identifier limit. Numeric keys generated by the
            // database would use IDENTITY columns. Every key below is a Guid, so the IDENTITY
            // setting shapes no column here.
            modelBuilder
                .HasAnnotation("ProductVersion", "2.2.6-servicing-10079")
                .HasAnnotation("Relational:MaxIdentifierLength", 128)
                .HasAnnotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn);

            // Each Entity call names its type by the full string, and b configures it. Properties
            // become columns, HasKey sets the primary key, HasIndex adds a non-unique index unless
            // IsUnique follows, and ToTable sets the table name. Relationships for the same types
            // come later, in the second group of Entity calls.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.AccountingComponent.BonodAccount.Account", b =>
                {
                    // Every entity in this model has a Guid Id as its primary key with
                    // ValueGeneratedOnAdd. EF Core therefore supplies a new Guid when an entity is
                    // added with an empty Id, so callers need not assign one.
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<Guid>("AccountsTreeId");

                    // decimal(18, 3) keeps 18 digits in total, 3 of them after the point, leaving
                    // 15 before it. The largest value is 999999999999999.999, and a value such as
                    // 12.3456 is stored as 12.346. Most money and rate columns in this model use
                    // the same type.
                    b.Property<decimal>("Balance")
                        .HasColumnType("decimal(18, 3)");

                    b.Property<bool>("IsActive");

                    // IsRequired makes the column NOT NULL, and HasMaxLength(1000) makes it
                    // nvarchar(1000). A string property with neither becomes a nullable
                    // nvarchar(max) column. An empty string still satisfies the NOT NULL rule.
                    b.Property<string>("Name")
                        .IsRequired()
                        .HasMaxLength(1000);

                    b.Property<string>("Number")
                        .IsRequired()
                        .HasMaxLength(255);

                    // The Date column type stores only the calendar day, so any time of day on
                    // RegisterDate is dropped when saved and comes back as midnight.
                    b.Property<DateTime>("RegisterDate")
                        .HasColumnType("Date");

                    // A byte maps to tinyint, so Type only holds 0 to 255. A bool such as IsActive
                    // maps to bit.
                    b.Property<byte>("Type");

                    b.HasKey("Id");

                    // Indexes like this one sit on foreign-key columns. It is non-unique, so many
                    // accounts may share one AccountsTreeId.
                    b.HasIndex("AccountsTreeId");

                    // ToTable fixes the table name, and the migration operations use these names,
                    // as Up does with ItemDamages.
                    b.ToTable("Accounts");
                });

            // Each AccountDetail row belongs to one Account through AccountId. Debtor, Creditor
            // and Balance share the three-place decimal type.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.AccountingComponent.BonodAccount.AccountDetail", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<Guid>("AccountId");

                    b.Property<decimal>("Balance")
                        .HasColumnType("decimal(18, 3)");

                    b.Property<decimal>("Creditor")
                        .HasColumnType("decimal(18, 3)");

                    // No column type is given, so Date maps to datetime2 and keeps the time of
                    // day, unlike the Date-typed columns elsewhere.
                    b.Property<DateTime>("Date");

                    b.Property<decimal>("Debtor")
                        .HasColumnType("decimal(18, 3)");

                    b.Property<string>("Note")
                        .HasMaxLength(500);

                    // int? makes OperationNumber a nullable int column, so a detail row can exist
                    // with no operation number. OperationType is a required int that reads 0 when
                    // never set.
                    b.Property<int?>("OperationNumber");

                    b.Property<int>("OperationType");

                    b.HasKey("Id");

                    b.HasIndex("AccountId");

                    b.ToTable("AccountDetails");
                });

            // AccountsTree nodes form a hierarchy through the nullable ParentId below. Level,
            // Nature and the two bool flags are plain columns, and the database places no rule on
            // them beyond NOT NULL.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.AccountingComponent.BonodAccount.AccountsTree", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<bool>("CanDelete");

                    b.Property<bool>("CanUserAddAccount");

                    b.Property<int>("Level");

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasMaxLength(1000);

                    b.Property<int>("Nature");

                    b.Property<string>("Number")
                        .IsRequired()
                        .HasMaxLength(255);

                    // Guid? makes ParentId nullable, which is what lets root nodes exist. A top
                    // node has ParentId null, and every other node points at another row of the
                    // same table. Category and Place use the same shape.
                    b.Property<Guid?>("ParentId");

                    b.HasKey("Id");

                    b.HasIndex("ParentId");

                    b.ToTable("AccountsTrees");
                });

            // Bank is referenced by PaymentMethod, which cascades from it, and by Voucher through
            // an optional key. IsDeleted is a plain bit column.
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

            // ExchangeRate uses the same three-place decimal as the rates on PurchaseInvoice. Name
            // is required, while Code may be null.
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

            // A commission row points at an Account and at a SalesInvoice, each through a
            // non-unique index. One invoice can therefore carry several commissions, and one
            // account can receive many.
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

            // Customer is tied to an Account row through AccountId. StartDate is day-only and Type
            // is a tinyint.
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

                    b.Property<DateTime>("StartDate")
                        .HasColumnType("Date");

                    b.Property<byte>("Type");

                    b.HasKey("Id");

                    // IsUnique turns the index into a constraint: two customers cannot share one
                    // AccountId, and inserting a second customer with the same AccountId fails
                    // with a duplicate-key error. Together with WithOne in the relationship
                    // section, this makes Account to Customer one-to-one.
                    b.HasIndex("AccountId")
                        .IsUnique();

                    b.ToTable("Customers");
                });

            // Expense has the same one-to-one tie to Account as Customer, enforced by the unique
            // index on AccountId. Classification is a tinyint.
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

            // A group holds users directly and permissions through GroupPermission.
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

            // GroupPermission is a join table with its own Guid key rather than a composite key on
            // GroupId and PermissionId. The two indexes are non-unique, so the database itself
            // allows the same group and permission to be paired more than once.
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

            // Inventory rows are referenced by InventoryDetail, ItemDamageDetail, PurchaseInvoice
            // and, twice, by InventoryMovement, as the relationship section shows.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.Inventory", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd();

                    // A C# float maps to a SQL Server real, a single-precision value, so Area
                    // keeps about seven significant digits. Item.Weightbox uses the same type.
                    b.Property<float>("Area");

                    b.Property<bool>("IsDeleted");

                    b.Property<string>("Name")
                        .HasMaxLength(1000);

                    // PlaseId has no length limit and no relationship anywhere in this model. It
                    // is therefore a free nvarchar(max) string, not a foreign key.
                    b.Property<string>("PlaseId");

                    b.Property<decimal>("RentValue")
                        .HasColumnType("decimal(18, 3)");

                    b.Property<DateTime>("StartDate")
                        .HasColumnType("Date");

                    b.HasKey("Id");

                    b.ToTable("Inventories");
                });

            // InventoryDetail joins an Inventory, an Item and a PurchaseInvoicedetail, each with
            // its own non-unique index. SalesDetailLocation rows in turn point at it.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.InventoryDetails.InventoryDetail", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<int>("AvailableQuantity");

                    b.Property<Guid>("InventoryId");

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

            // Each InventoryMovementDetail belongs to one InventoryMovement and names an Item,
            // with a box count and a piece count, both plain ints.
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

            // InventoryMovement references Inventory twice, through FromInventoryId and
            // ToInventoryId, and is recorded against a User. The relationship section gives both
            // inventory keys Restrict.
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

                    // The table is named InventoryMovemens in the database, and any raw SQL or
                    // later migration must use that name as it stands.
                    b.ToTable("InventoryMovemens");
                });

            // Category references itself through the nullable ParentId, so categories form a tree
            // whose roots have no parent. Items hang off a Category.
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

            // Item requires a Name and a CategoryId. It owns ItemMeasureUnits, and inventory,
            // movement and damage detail rows refer to it directly.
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

            // ItemMeasureUnit pairs an Item with a MeasureUnit and carries a Price and a Quantity.
            // Purchase, sales and Recovered detail rows all refer to it rather than to Item.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.ItemComponent.ItemMeasureUnit", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd();

                    // 4000 is the largest fixed length nvarchar accepts; anything longer would
                    // need nvarchar(max).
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

            // ItemMovement hangs off an ItemMeasureUnit rather than an Item, with a day-only Date
            // and an int Quantity.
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

            // Each ItemDamageDetail belongs to one ItemDamage and names the Inventory and the Item
            // involved, with box and piece counts as ints.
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

            // ItemDamage is the table Up alters, and this block describes it after the change.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.ItemDamages.ItemDamage", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd();

                    // Matches the column Up adds. An int property with no column type maps to a
                    // NOT NULL int, and rows present before Up read 0.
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

                    b.HasIndex("UserId");

                    b.ToTable("ItemDamages");
                });

            // Marketer hangs off a Customer one-to-one through the unique CustomerId, and
            // references Place twice, as MarketingArea and as Street.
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

                    // The index is unique, so each Customer has at most one Marketer row. Market
                    // below follows the same rule, and nothing here stops one Customer from having
                    // both a Marketer and a Market.
                    b.HasIndex("CustomerId")
                        .IsUnique();

                    b.HasIndex("MarketingAreaId");

                    b.HasIndex("StreetId");

                    b.ToTable("Marketers");
                });

            // Market has the same one-to-one tie to Customer as Marketer, plus one Place as its
            // street.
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

            // PaymentMethod requires a BankAccountNumber and ties an Account to a Bank.
            // PaymentType is an int.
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

            // Permission holds only a name, and groups reach it through GroupPermission.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.Permission", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<string>("Name")
                        .HasMaxLength(255);

                    b.HasKey("Id");

                    b.ToTable("Permissions");
                });

            // Place references itself like Category does, with a required Name and an int
            // PlaceType. Marketer, Market and Supplier all point at Place rows.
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

            // PurchaseExpense links an Expense to a PurchaseInvoice with a Value, so one invoice
            // can list several expenses.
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

            // PurchaseInvoice has five indexed foreign keys: a Currency, an Inventory, two
            // Accounts (payment and target) and a User. Month, a tinyint, and Year, an int, are
            // stored as separate columns beside the Date.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.PurchaseInvoices.PurchaseInvoice", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<int>("Classification");

                    b.Property<Guid>("CurrencyId");

                    // Unlike the day-only dates of this invoice, Date is set to datetime. It keeps
                    // the time of day, rounded to steps of .000, .003 or .007 seconds.
                    b.Property<DateTime>("Date")
                        .HasColumnType("datetime");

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

                    b.HasIndex("PaymentAccountId");

                    b.HasIndex("TargetAccountId");

                    b.HasIndex("UserId");

                    b.ToTable("PurchaseInvoices");
                });

            // PurchaseInvoicedetail rows belong to one PurchaseInvoice and one ItemMeasureUnit,
            // and InventoryDetail rows point back at them.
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

            // RecoveredPurchaseDetail belongs to a RecoveredPurchase and names an ItemMeasureUnit,
            // a Price and a Quantity.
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

            // RecoveredPurchase points at a PurchaseInvoice and at a User. Its Date has no column
            // type, so it keeps the time as datetime2, unlike RecoveredSale.Date.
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

                    b.HasIndex("PurchaseInvoiceId");

                    b.HasIndex("UserId");

                    b.ToTable("RecoveredPurchases");
                });

            // RecoveredSale has the same shape for a SalesInvoice, but its Date is day-only and
            // its total column is named Total.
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

            // RecoveredSaleDetail links a RecoveredSale and an ItemMeasureUnit with Price,
            // Quantity and TotalPrice.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.RecoveredSales.RecoveredSaleDetail", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<Guid>("ItemMeasureUnitId");

                    // Price and TotalPrice have no column type, so they take the SQL Server
                    // default of decimal(18, 2). With two decimal places, 4.125 is stored as 4.13,
                    // whereas the other money columns keep three places.
                    b.Property<decimal>("Price");

                    b.Property<int>("Quantity");

                    b.Property<Guid>("RecoveredSaleId");

                    b.Property<decimal>("TotalPrice");

                    b.HasKey("Id");

                    b.HasIndex("ItemMeasureUnitId");

                    b.HasIndex("RecoveredSaleId");

                    b.ToTable("RecoveredSaleDetails");
                });

            // SalesDetailLocation ties a SalesInvoiceDetail to an InventoryDetail with an
            // OrderNumber, a Quantity and a RecoveredQuantity. Its table name is singular, unlike
            // the others.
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

            // SalesInvoice points at up to three Accounts and at a User. MarketerAccountId is
            // Guid?, so an invoice may have no marketer account, while PaymentAccountId and
            // TargetAccountId are required.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.SalesInvoices.SalesInvoice", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd();

                    // No column type is given, so the invoice Date maps to datetime2 and keeps its
                    // time of day.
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

            // SalesInvoiceDetail belongs to one SalesInvoice and one ItemMeasureUnit, with price,
            // reduction and value columns at three decimal places.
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

            // Supplier requires OwnarName, is tied one-to-one to an Account through the unique
            // AccountId index, and points at a Place through StreetId.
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

            // Treasury has the same one-to-one tie to Account as Customer. IsAvailable and
            // IsDelete are bit columns.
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

            // User belongs to one Group and requires a Name and a Password, limited to 100 and 10
            // characters. Logs, invoices, vouchers, movements, damages and Recovered rows all
            // point at it.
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

            // UserLog records a User, a datetime2 Date that keeps the time, a tinyint ProcessType
            // and an optional Description of up to 255 characters.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.UserLogs.UserLog", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<DateTime>("Date");

                    b.Property<string>("Description")
                        .HasMaxLength(255);

                    b.Property<byte>("ProcessType");

                    b.Property<Guid>("UserId");

                    b.HasKey("Id");

                    b.HasIndex("UserId");

                    b.ToTable("UserLogs");
                });

            // Voucher references two Accounts, a User and an optional Bank, and carries Value,
            // Paid, Discount and Balance at three decimal places.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.Vouchers.Voucher", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<decimal>("Balance")
                        .HasColumnType("decimal(18, 3)");

                    // Guid? makes BankId optional, so a voucher can exist with no bank.
                    // CheckNumber is likewise nullable.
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

            // From here, each Entity call reopens a type declared above and adds only its
            // relationships. HasOne names the principal type and its navigation, and WithMany or
            // WithOne names the navigation back. HasForeignKey names the column, and OnDelete sets
            // what the database does to dependents when the principal row is deleted.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.AccountingComponent.BonodAccount.Account", b =>
                {
                    // Cascade: deleting an AccountsTree row deletes its Accounts in the database.
                    // Through the next relationship, their AccountDetails go too.
                    b.HasOne("IxdaLor.ERP.Core.Domains.AccountingComponent.BonodAccount.AccountsTree", "AccountsTree")
                        .WithMany("Accounts")
                        .HasForeignKey("AccountsTreeId")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.AccountingComponent.BonodAccount.AccountDetail", b =>
                {
                    // Cascade, so account detail rows are removed with their Account.
                    b.HasOne("IxdaLor.ERP.Core.Domains.AccountingComponent.BonodAccount.Account", "Account")
                        .WithMany("AccountDetails")
                        .HasForeignKey("AccountId")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.AccountingComponent.BonodAccount.AccountsTree", b =>
                {
                    // No OnDelete is given on this optional relationship, so EF Core's default
                    // applies and the database does not cascade. Deleting a node that still has
                    // children is refused until their ParentId is cleared or the children are
                    // removed. For children already loaded in the context, EF Core sets ParentId
                    // to null instead.
                    b.HasOne("IxdaLor.ERP.Core.Domains.AccountingComponent.BonodAccount.AccountsTree", "Parent")
                        .WithMany("Childerens")
                        .HasForeignKey("ParentId");
                });

            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.CustomerCommissions.CustomerCommission", b =>
                {
                    // Restrict: the database rejects deleting an Account that still has commission
                    // rows, rather than removing them.
                    b.HasOne("IxdaLor.ERP.Core.Domains.AccountingComponent.BonodAccount.Account", "Account")
                        .WithMany("CustomerCommissions")
                        .HasForeignKey("AccountId")
                        .OnDelete(DeleteBehavior.Restrict);

                    // Deleting the SalesInvoice, by contrast, removes its commissions.
                    b.HasOne("IxdaLor.ERP.Core.Domains.SalesInvoices.SalesInvoice", "SalesInvoice")
                        .WithMany("CustomerCommissions")
                        .HasForeignKey("SalesInvoiceId")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.Customers.Customer", b =>
                {
                    // WithOne needs the dependent type named in HasForeignKey to know which side
                    // holds the key; here Customer holds AccountId. Deleting the Account deletes
                    // the Customer, and through later relationships its Marketer and Market.
                    b.HasOne("IxdaLor.ERP.Core.Domains.AccountingComponent.BonodAccount.Account", "Account")
                        .WithOne("Customer")
                        .HasForeignKey("IxdaLor.ERP.Core.Domains.Customers.Customer", "AccountId")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.Expenses.Expense", b =>
                {
                    b.HasOne("IxdaLor.ERP.Core.Domains.AccountingComponent.BonodAccount.Account", "Account")
                        .WithOne("Expenses")
                        .HasForeignKey("IxdaLor.ERP.Core.Domains.Expenses.Expense", "AccountId")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.GroupPermission", b =>
                {
                    // Both sides cascade, so deleting either a Group or a Permission removes the
                    // GroupPermission rows that pair them.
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
                    b.HasOne("IxdaLor.ERP.Core.Domains.Inventory", "Inventory")
                        .WithMany("InventoryDetails")
                        .HasForeignKey("InventoryId")
                        .OnDelete(DeleteBehavior.Cascade);

                    // Cascade from Item: deleting an Item removes its InventoryDetails, and
                    // through them their SalesDetailLocations.
                    b.HasOne("IxdaLor.ERP.Core.Domains.ItemComponent.Item", "Item")
                        .WithMany("InventoryDetails")
                        .HasForeignKey("ItemId")
                        .OnDelete(DeleteBehavior.Cascade);

                    // Restrict: a PurchaseInvoicedetail that an InventoryDetail still references
                    // cannot be deleted. This also blocks the cascade from a PurchaseInvoice to
                    // its details, so the database refuses to delete an invoice whose details have
                    // inventory rows.
                    b.HasOne("IxdaLor.ERP.Core.Domains.PurchaseInvoices.PurchaseInvoicedetail", "PurchaseInvoicedetail")
                        .WithMany("InventoryDetails")
                        .HasForeignKey("PurchaseInvoicedetailId")
                        .OnDelete(DeleteBehavior.Restrict);
                });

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

            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.InventoryMovements.InventoryMovement", b =>
                {
                    // Both inventory keys are Restrict, so an Inventory used as the source or
                    // destination of any movement cannot be deleted while that movement exists. If
                    // both keys cascaded, SQL Server would reject them, because it refuses more
                    // than one cascade path from one table to another.
                    b.HasOne("IxdaLor.ERP.Core.Domains.Inventory", "FromInventory")
                        .WithMany("FromInventoryMovements")
                        .HasForeignKey("FromInventoryId")
                        .OnDelete(DeleteBehavior.Restrict);

                    b.HasOne("IxdaLor.ERP.Core.Domains.Inventory", "ToInventory")
                        .WithMany("ToInventoryMovements")
                        .HasForeignKey("ToInventoryId")
                        .OnDelete(DeleteBehavior.Restrict);

                    // Deleting a User removes the movements recorded against them, and through the
                    // cascade above their InventoryMovementDetails.
                    b.HasOne("IxdaLor.ERP.Core.Domains.User", "User")
                        .WithMany("InventoryMovements")
                        .HasForeignKey("UserId")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.ItemComponent.Category", b =>
                {
                    // This is an optional self-reference like AccountsTree's. The database refuses
                    // to delete a Category that still has child categories until those children
                    // are moved or removed.
                    b.HasOne("IxdaLor.ERP.Core.Domains.ItemComponent.Category", "Parent")
                        .WithMany("categories")
                        .HasForeignKey("ParentId");
                });

            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.ItemComponent.Item", b =>
                {
                    // Cascade: deleting a Category deletes its Items, and each Item's own cascades
                    // follow into measure units and into inventory, movement and damage details.
                    b.HasOne("IxdaLor.ERP.Core.Domains.ItemComponent.Category", "Category")
                        .WithMany("Items")
                        .HasForeignKey("CategoryId")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.ItemComponent.ItemMeasureUnit", b =>
                {
                    b.HasOne("IxdaLor.ERP.Core.Domains.ItemComponent.Item", "Item")
                        .WithMany("ItemMeasureUnits")
                        .HasForeignKey("ItemId")
                        .OnDelete(DeleteBehavior.Cascade);

                    // An ItemMeasureUnit is removed when either its Item or its MeasureUnit is
                    // deleted. Its ItemMovements follow through the next relationship.
                    b.HasOne("IxdaLor.ERP.Core.Domains.ItemComponent.MeasureUnit", "MeasureUnit")
                        .WithMany("ItemMeasureUnits")
                        .HasForeignKey("MeasureUnitId")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.ItemComponent.ItemMovements.ItemMovement", b =>
                {
                    b.HasOne("IxdaLor.ERP.Core.Domains.ItemComponent.ItemMeasureUnit", "ItemMeasureUnit")
                        .WithMany("ItemMovements")
                        .HasForeignKey("ItemMeasureUnitId")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.ItemDamageDetails.ItemDamageDetail", b =>
                {
                    // Every key of ItemDamageDetail cascades, so removing the Inventory, the
                    // ItemDamage or the Item deletes the matching detail rows.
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
                    // Deleting a User deletes their ItemDamage rows, and through those the
                    // ItemDamageDetails.
                    b.HasOne("IxdaLor.ERP.Core.Domains.User", "User")
                        .WithMany("ItemDamages")
                        .HasForeignKey("UserId")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.Marketers.Marketer", b =>
                {
                    // One-to-one with Customer, with the key held by Marketer. Deleting the
                    // Customer deletes the Marketer.
                    b.HasOne("IxdaLor.ERP.Core.Domains.Customers.Customer", "Customer")
                        .WithOne("Marketer")
                        .HasForeignKey("IxdaLor.ERP.Core.Domains.Marketers.Marketer", "CustomerId")
                        .OnDelete(DeleteBehavior.Cascade);

                    // Marketer points at Place twice: MarketingArea is Restrict and Street
                    // cascades. A Place still used as a marketing area cannot be deleted, while
                    // deleting a street Place removes the Marketers on it.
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
                    // This is the same optional self-reference as Category's. A Place with
                    // children cannot be deleted until they are moved or removed.
                    b.HasOne("IxdaLor.ERP.Core.Domains.Places.Place", "Parent")
                        .WithMany("Childrens")
                        .HasForeignKey("ParentId");
                });

            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.PurchaseExpenses.PurchaseExpense", b =>
                {
                    // Restrict on the Expense side keeps an Expense from being deleted while any
                    // purchase still lists it. Deleting the PurchaseInvoice removes its
                    // PurchaseExpense rows.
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
                    // Cascade from Currency and from Inventory: deleting either also deletes every
                    // PurchaseInvoice that uses it. That delete is refused if any of those
                    // invoices has rows under a Restrict key.
                    b.HasOne("IxdaLor.ERP.Core.Domains.Currency", "Currency")
                        .WithMany("PurchaseInvoice")
                        .HasForeignKey("CurrencyId")
                        .OnDelete(DeleteBehavior.Cascade);

                    b.HasOne("IxdaLor.ERP.Core.Domains.Inventory", "Inventory")
                        .WithMany("PurchaseInvoice")
                        .HasForeignKey("InventoryId")
                        .OnDelete(DeleteBehavior.Cascade);

                    // The payment account is Restrict and the target account Cascade, which leaves
                    // only one cascade path from Account into PurchaseInvoices. An account still
                    // used as a payment account cannot be deleted.
                    b.HasOne("IxdaLor.ERP.Core.Domains.AccountingComponent.BonodAccount.Account", "PaymentAccount")
                        .WithMany("PaymentAccountPurchases")
                        .HasForeignKey("PaymentAccountId")
                        .OnDelete(DeleteBehavior.Restrict);

                    // Deleting the target Account deletes its PurchaseInvoices, subject to the
                    // Restrict keys below them.
                    b.HasOne("IxdaLor.ERP.Core.Domains.AccountingComponent.BonodAccount.Account", "TargetAccount")
                        .WithMany("TargetAccountPurchases")
                        .HasForeignKey("TargetAccountId")
                        .OnDelete(DeleteBehavior.Cascade);

                    b.HasOne("IxdaLor.ERP.Core.Domains.User", "User")
                        .WithMany("PurchaseInvoice")
                        .HasForeignKey("UserId")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.PurchaseInvoices.PurchaseInvoicedetail", b =>
                {
                    // Detail rows are removed with either their ItemMeasureUnit or their
                    // PurchaseInvoice.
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
                    // Detail rows are removed with either their ItemMeasureUnit or their
                    // RecoveredPurchase.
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
                    // Deleting a PurchaseInvoice deletes its RecoveredPurchases, and through them
                    // their detail rows.
                    b.HasOne("IxdaLor.ERP.Core.Domains.PurchaseInvoices.PurchaseInvoice", "PurchaseInvoice")
                        .WithMany("RecoveredPurchases")
                        .HasForeignKey("PurchaseInvoiceId")
                        .OnDelete(DeleteBehavior.Cascade);

                    // Restrict: a User who has recorded a RecoveredPurchase cannot be deleted,
                    // even though most of their other rows would cascade.
                    b.HasOne("IxdaLor.ERP.Core.Domains.User", "User")
                        .WithMany("RecoveredPurchases")
                        .HasForeignKey("UserId")
                        .OnDelete(DeleteBehavior.Restrict);
                });

            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.RecoveredSales.RecoveredSale", b =>
                {
                    b.HasOne("IxdaLor.ERP.Core.Domains.SalesInvoices.SalesInvoice", "SalesInvoice")
                        .WithMany("RecoveredSales")
                        .HasForeignKey("SalesInvoiceId")
                        .OnDelete(DeleteBehavior.Cascade);

                    // This is the same Restrict as for RecoveredPurchase. Deleting the
                    // SalesInvoice, by contrast, removes its RecoveredSales.
                    b.HasOne("IxdaLor.ERP.Core.Domains.User", "User")
                        .WithMany("RecoveredSales")
                        .HasForeignKey("UserId")
                        .OnDelete(DeleteBehavior.Restrict);
                });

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

            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.SalesInvoices.SalesDetailLocation", b =>
                {
                    // A location row is removed with its InventoryDetail.
                    b.HasOne("IxdaLor.ERP.Core.Domains.InventoryDetails.InventoryDetail", "InventoryDetail")
                        .WithMany("SalesDetailLocations")
                        .HasForeignKey("InventoryDetailId")
                        .OnDelete(DeleteBehavior.Cascade);

                    // Restrict: a SalesInvoiceDetail with location rows cannot be deleted. For the
                    // same reason, neither can a SalesInvoice whose details have such rows, since
                    // the cascade into SalesInvoiceDetails runs into this key.
                    b.HasOne("IxdaLor.ERP.Core.Domains.SalesInvoices.SalesInvoiceDetail", "SalesDetail")
                        .WithMany("SalesDetailLocations")
                        .HasForeignKey("SalesDetailId")
                        .OnDelete(DeleteBehavior.Restrict);
                });

            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.SalesInvoices.SalesInvoice", b =>
                {
                    // Three keys point at Account. Marketer and payment are Restrict and target is
                    // Cascade, so only one cascade path runs from Account into SalesInvoices. An
                    // invoice with a null MarketerAccountId has no link on that side.
                    b.HasOne("IxdaLor.ERP.Core.Domains.AccountingComponent.BonodAccount.Account", "MarketerAccount")
                        .WithMany("MarketerAccountSales")
                        .HasForeignKey("MarketerAccountId")
                        .OnDelete(DeleteBehavior.Restrict);

                    b.HasOne("IxdaLor.ERP.Core.Domains.AccountingComponent.BonodAccount.Account", "PaymentAccount")
                        .WithMany("PaymentAccountSales")
                        .HasForeignKey("PaymentAccountId")
                        .OnDelete(DeleteBehavior.Restrict);

                    // Deleting the target Account deletes its invoices along with their details,
                    // commissions and recovered sales, subject to the Restrict keys below them.
                    b.HasOne("IxdaLor.ERP.Core.Domains.AccountingComponent.BonodAccount.Account", "TargetAccount")
                        .WithMany("TargetAccountSales")
                        .HasForeignKey("TargetAccountId")
                        .OnDelete(DeleteBehavior.Cascade);

                    b.HasOne("IxdaLor.ERP.Core.Domains.User", "User")
                        .WithMany("SalesInvoices")
                        .HasForeignKey("UserId")
                        .OnDelete(DeleteBehavior.Cascade);
                });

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

            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.Supplier", b =>
                {
                    // Supplier holds the one-to-one key to Account, so deleting the Account
                    // deletes the Supplier.
                    b.HasOne("IxdaLor.ERP.Core.Domains.AccountingComponent.BonodAccount.Account", "Account")
                        .WithOne("Supplier")
                        .HasForeignKey("IxdaLor.ERP.Core.Domains.Supplier", "AccountId")
                        .OnDelete(DeleteBehavior.Cascade);

                    // The navigation is named Place, but the key column is StreetId.
                    b.HasOne("IxdaLor.ERP.Core.Domains.Places.Place", "Place")
                        .WithMany("Suppliers")
                        .HasForeignKey("StreetId")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.Treasuries.Treasury", b =>
                {
                    // Treasury holds the one-to-one key to Account, so deleting the Account
                    // deletes the Treasury.
                    b.HasOne("IxdaLor.ERP.Core.Domains.AccountingComponent.BonodAccount.Account", "Account")
                        .WithOne("Treasury")
                        .HasForeignKey("IxdaLor.ERP.Core.Domains.Treasuries.Treasury", "AccountId")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.User", b =>
                {
                    // Cascade: deleting a Group deletes its Users, and through them every row that
                    // cascades from User. A User with RecoveredPurchase or RecoveredSale rows
                    // makes the whole delete fail.
                    b.HasOne("IxdaLor.ERP.Core.Domains.Group", "Group")
                        .WithMany("Users")
                        .HasForeignKey("GroupId")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.UserLogs.UserLog", b =>
                {
                    // A User's logs are removed when the User is deleted.
                    b.HasOne("IxdaLor.ERP.Core.Domains.User", "User")
                        .WithMany("UserLogs")
                        .HasForeignKey("UserId")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.Vouchers.Voucher", b =>
                {
                    // Optional Bank with no OnDelete: the database refuses to delete a Bank still
                    // referenced by a voucher, while for loaded vouchers EF Core sets BankId to
                    // null. PaymentMethods, by contrast, cascade from Bank.
                    b.HasOne("IxdaLor.ERP.Core.Domains.Bank", "Bank")
                        .WithMany("Vouchers")
                        .HasForeignKey("BankId");

                    // Payment account Restrict, target account Cascade: the same split as on both
                    // invoice types.
                    b.HasOne("IxdaLor.ERP.Core.Domains.AccountingComponent.BonodAccount.Account", "PaymentAccount")
                        .WithMany("PaymentAccountVouchers")
                        .HasForeignKey("PaymentAccountId")
                        .OnDelete(DeleteBehavior.Restrict);

                    b.HasOne("IxdaLor.ERP.Core.Domains.AccountingComponent.BonodAccount.Account", "TargetAccount")
                        .WithMany("TargetAccountVouchers")
                        .HasForeignKey("TargetAccountId")
                        .OnDelete(DeleteBehavior.Cascade);

                    // Deleting a User deletes their Vouchers.
                    b.HasOne("IxdaLor.ERP.Core.Domains.User", "User")
                        .WithMany("Vouchers")
                        .HasForeignKey("UserId")
                        .OnDelete(DeleteBehavior.Cascade);
                });
#pragma warning restore 612, 618
        }
    }
}
