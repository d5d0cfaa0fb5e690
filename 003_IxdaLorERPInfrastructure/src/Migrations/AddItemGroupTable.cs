/*
 * Adds an ItemGroups table to the ERP database and records the full entity model of ERPDbContext
 * as it stands after that step. Up creates the table with a Guid primary key and an optional Name
 * of up to 255 characters. Down drops the table again, and any rows stored in it go with it.
 * BuildTargetModel rebuilds the whole model from string entity names: every table, column type,
 * key, index and foreign key. It first declares each entity's columns and then wires the
 * relationships between them. EF Core runs Up when migrating forward past this migration, runs
 * Down when rolling back before it, and keeps the BuildTargetModel result as this migration's
 * target model.
 */
using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;
using IxdaLor.ERP.Infrastructure;

namespace IxdaLor.ERP.Infrastructure.Migrations
{
    /// <summary>
    /// Binds the migration to ERPDbContext, so migrations for that context are the only ones that
    /// pick it up. The id in the next attribute orders it among that context's migrations and is
    /// the value stored in the migrations history table once it is applied. Changing the id makes
    /// an already-updated database report the migration as pending again.
    /// </summary>
    [DbContext(typeof(ERPDbContext))]
    [Migration("20201026213023_AddItemGroupTable")]
    public class AddItemGroupTable : Migration
    {
        /// <summary>
        /// Nothing else in the schema refers to ItemGroups, so the table needs no foreign keys and
        /// does not depend on any existing table being present.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Id is a non-null uniqueidentifier with no database default, so each row's value must
            // come from the application on insert. Name becomes a nullable nvarchar(255): a row
            // with no name is accepted, and SQL Server rejects a longer string rather than storing
            // it.
            migrationBuilder.CreateTable(
                name: "ItemGroups",
                columns: table => new
                {
                    Id = table.Column<Guid>(nullable: false),
                    Name = table.Column<string>(maxLength: 255, nullable: true),
                },
                constraints: table =>
                {
                    // Down does not drop this key separately, because dropping the table removes
                    // its constraints along with it.
                    table.PrimaryKey("PK_ItemGroups", x => x.Id);
                });
        }

        /// <summary>
        /// Reverses Up when the database is rolled back to the previous migration. Every ItemGroups
        /// row is deleted, and nothing is copied elsewhere first.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropTable(
                name: "ItemGroups");
        }

        /// <summary>
        /// Entity types are named here by string rather than by CLR type, so the model does not
        /// depend on the domain classes keeping their current shape. Every entity has a Guid Id key
        /// marked ValueGeneratedOnAdd and no database default. EF Core therefore creates a new Guid
        /// on the client when an entity with an empty key is added.
        /// </summary>
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
            // Sets three model-wide annotations: the EF Core version that recorded the model, and
            // a 128-character limit that EF Core applies when it builds names for keys, indexes
            // and constraints, shortening longer ones. The third makes identity columns the SQL
            // Server value generation strategy, which only applies to integer keys, so the Guid
            // keys below are not affected by it.
            modelBuilder
                .HasAnnotation("ProductVersion", "2.2.6-servicing-10079")
                .HasAnnotation("Relational:MaxIdentifierLength", 128)
                .HasAnnotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn);

            // Each Accounts row belongs to one AccountsTree node through the required
            // AccountsTreeId. That column is indexed and wired as a cascading foreign key in the
            // relationship section further down.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.AccountingComponent.BonodAccount.Account", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<Guid>("AccountsTreeId");

                    // A decimal(18, 3) column allows at most 15 digits before the point and 3
                    // after it. For example, 123456789012345.678 fits, while a 16-digit whole part
                    // overflows. Every amount below uses the same column type unless a comment
                    // says otherwise.
                    b.Property<decimal>("Balance")
                        .HasColumnType("decimal(18, 3)");

                    b.Property<bool>("IsActive");

                    // Name and Number are required, so both become NOT NULL nvarchar columns: Name
                    // allows 1000 characters and Number 255. Neither has a unique index, so the
                    // database accepts duplicate account numbers.
                    b.Property<string>("Name")
                        .IsRequired()
                        .HasMaxLength(1000);

                    b.Property<string>("Number")
                        .IsRequired()
                        .HasMaxLength(255);

                    // A Date column keeps only the calendar day, so a DateTime written here comes
                    // back with its time set to midnight.
                    b.Property<DateTime>("RegisterDate")
                        .HasColumnType("Date");

                    // A byte maps to a tinyint column, which holds values from 0 to 255.
                    b.Property<byte>("Type");

                    b.HasKey("Id");

                    b.HasIndex("AccountsTreeId");

                    b.ToTable("Accounts");
                });

            // Each AccountDetails row hangs off one Account through the required AccountId. The
            // row is deleted together with that account by the cascade configured below.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.AccountingComponent.BonodAccount.AccountDetail", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<Guid>("AccountId");

                    b.Property<decimal>("Balance")
                        .HasColumnType("decimal(18, 3)");

                    b.Property<decimal>("Creditor")
                        .HasColumnType("decimal(18, 3)");

                    // No column type is given for this Date, so the SQL Server provider maps it to
                    // datetime2 and keeps the time of day, unlike the date-only columns elsewhere
                    // in this model.
                    b.Property<DateTime>("Date");

                    b.Property<decimal>("Debtor")
                        .HasColumnType("decimal(18, 3)");

                    // Note has no IsRequired, so it is nullable, and it is limited to 500
                    // characters.
                    b.Property<string>("Note")
                        .HasMaxLength(500);

                    // OperationNumber is a nullable int, so a detail row may have no operation
                    // number at all. OperationType is a non-null int.
                    b.Property<int?>("OperationNumber");

                    b.Property<int>("OperationType");

                    b.HasKey("Id");

                    b.HasIndex("AccountId");

                    b.ToTable("AccountDetails");
                });

            // AccountsTree is a self-referencing hierarchy: each node may point to a parent node
            // through ParentId. Level, Nature and Number are stored as plain values, and no
            // constraint ties them to the parent's values.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.AccountingComponent.BonodAccount.AccountsTree", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd();

                    // CanDelete and CanUserAddAccount are plain bit columns. The schema itself
                    // does not block deletes or inserts based on their values.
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

                    // ParentId is nullable, so a node whose ParentId is null is a root. The parent
                    // relationship itself is configured in the relationship section.
                    b.Property<Guid?>("ParentId");

                    b.HasKey("Id");

                    b.HasIndex("ParentId");

                    b.ToTable("AccountsTrees");
                });

            // Besides Name, banks carry an IsDeleted bit. A row with that flag set is still a real
            // row, and PaymentMethods and Vouchers can keep pointing at it through their foreign
            // keys.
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

            // ExchangeRate keeps three decimal places like the other amounts, so a rate such as
            // 4.8765 cannot be stored with its fourth decimal.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.Currency", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd();

                    // Code is optional while Name is required. Neither has a unique index, so the
                    // database does not block duplicate codes or names.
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

            // Stores a commission Value against an Account and a SalesInvoice. Both keys are
            // required and indexed, and their delete rules differ, as the relationship section
            // sets out.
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

            // Each Customer row owns exactly one Account. The unique index on AccountId makes the
            // relationship one-to-one, so inserting a second customer for the same account fails.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.Customers.Customer", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<Guid>("AccountId");

                    // AllowedValue is a decimal(18, 3) amount. MaximumPaymentPeriod is a plain
                    // int, and the schema records no unit for it.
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

                    // Number is a plain int with no unique index, so the database accepts two
                    // customers with the same number.
                    b.Property<int>("Number");

                    b.Property<string>("PhoneNumber")
                        .HasMaxLength(50);

                    b.Property<DateTime>("StartDate")
                        .HasColumnType("Date");

                    b.Property<byte>("Type");

                    b.HasKey("Id");

                    // IsUnique makes this index enforce one customer per account. SQL Server
                    // raises a duplicate-key error on a second row with the same AccountId.
                    b.HasIndex("AccountId")
                        .IsUnique();

                    b.ToTable("Customers");
                });

            // Expense is also one-to-one with Account through a unique AccountId index. Its
            // Classification is stored as tinyint.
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

            // Groups carry only a required Name of up to 1000 characters. Users and group
            // permissions point at them from their own tables.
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

            // GroupPermissions is a join table between Group and Permission with its own Guid key.
            // There is no unique index on the GroupId and PermissionId pair, so the same
            // permission can be linked to one group more than once.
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

            // Area is a C# float, stored as SQL Server real, so it keeps about seven significant
            // digits. RentValue uses decimal(18, 3), and StartDate keeps only the day.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.Inventory", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<float>("Area");

                    b.Property<bool>("IsDeleted");

                    b.Property<string>("Name")
                        .HasMaxLength(1000);

                    // PlaseId is a string with no length limit and no IsRequired, so it becomes a
                    // nullable nvarchar(max). It is not declared as a foreign key, so no stored
                    // value is checked against the Places table.
                    b.Property<string>("PlaseId");

                    b.Property<decimal>("RentValue")
                        .HasColumnType("decimal(18, 3)");

                    b.Property<DateTime>("StartDate")
                        .HasColumnType("Date");

                    b.HasKey("Id");

                    b.ToTable("Inventories");
                });

            // Ties one Item to one Inventory and to the PurchaseInvoicedetail row it refers to.
            // Each row also stores AvailableQuantity, a purchase price, purchase expenses and a
            // date-only expiry. All three keys are required and indexed.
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

                    // State is a byte and is stored as tinyint.
                    b.Property<byte>("State");

                    b.HasKey("Id");

                    b.HasIndex("InventoryId");

                    b.HasIndex("ItemId");

                    b.HasIndex("PurchaseInvoicedetailId");

                    b.ToTable("InventoryDetails");
                });

            // Each row belongs to one InventoryMovement and names one Item. Box and piece
            // quantities are kept in two separate int columns.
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

            // A movement has two required keys into Inventories, FromInventoryId and
            // ToInventoryId. Nothing in the schema stops both keys from naming the same inventory.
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

                    // The table name is exactly InventoryMovemens. Raw SQL and later migrations
                    // must use that spelling to reach it.
                    b.ToTable("InventoryMovemens");
                });

            // Categories form a tree through the optional ParentId, following the same pattern as
            // AccountsTree and Places.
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

            // Each Item belongs to one required Category. BoxesBalaita, Boxescontainer20 and
            // Boxescontainer40 are plain ints and Weightbox is a real. ItemNumber has no unique
            // index.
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

            // ItemMeasureUnit pairs an Item with a MeasureUnit and carries its own Price, Quantity
            // and Barcode. Purchase, sale and return lines all point at this pairing rather than
            // at the Item directly.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.ItemComponent.ItemMeasureUnit", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd();

                    // 4000 is the largest nvarchar size SQL Server accepts below nvarchar(max).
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

            // Records a Quantity and a date-only Date against one ItemMeasureUnit, with an
            // optional Note of up to 1000 characters.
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

            // A measure unit stores only a nullable Name of up to 255 characters.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.ItemComponent.MeasureUnit", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<string>("Name")
                        .HasMaxLength(255);

                    b.HasKey("Id");

                    b.ToTable("MeasureUnits");
                });

            // Each damage line points at its ItemDamage header, the affected Item and the
            // Inventory, with box and piece quantities. All three keys cascade on delete, as
            // configured below.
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

            // The damage header stores a DamageState int, a running Number, a TotalPrice and the
            // required UserId of the user who recorded it.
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

                    b.HasIndex("UserId");

                    b.ToTable("ItemDamages");
                });

            // Matches the table that Up creates: a Guid key, an optional Name of up to 255
            // characters, and no relationships to other entities.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.ItemGroups.ItemGroup", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<string>("Name")
                        .HasMaxLength(255);

                    b.HasKey("Id");

                    b.ToTable("ItemGroups");
                });

            // Marketer is one-to-one with Customer through the unique CustomerId index. It has two
            // separate required keys into Places, MarketingAreaId and StreetId, whose delete rules
            // differ.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.Marketers.Marketer", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd();

                    // CardNumber and PassportNumber are optional strings of up to 100 characters,
                    // and neither has a unique index.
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

            // Market is also one-to-one with Customer through a unique CustomerId index, and it
            // refers to one street row in Places.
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

            // A PaymentMethod ties an Account to a Bank. BankAccountNumber is required, and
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

            // A permission holds only a nullable Name. Groups reach their permissions through the
            // GroupPermissions join table.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.Permission", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<string>("Name")
                        .HasMaxLength(255);

                    b.HasKey("Id");

                    b.ToTable("Permissions");
                });

            // Places nest through the optional ParentId. PlaceType is a plain int, and no
            // constraint links it to the parent's type.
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

            // Pairs an Expense with a PurchaseInvoice and stores a Value for that pair. Both keys
            // are required and indexed.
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

            // A purchase invoice has five required foreign keys: CurrencyId, InventoryId,
            // PaymentAccountId, TargetAccountId and UserId, each with its own index. Every amount
            // column uses decimal(18, 3).
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.PurchaseInvoices.PurchaseInvoice", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<int>("Classification");

                    b.Property<Guid>("CurrencyId");

                    // Unlike most dates here, this Date is a SQL Server datetime. It keeps the
                    // time of day rounded to steps of about 3 milliseconds and only accepts years
                    // from 1753 on. An unset DateTime, which is year 1, is therefore out of range
                    // when saved.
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

                    // Month (a byte) and Year (an int) are stored apart from Date, and the schema
                    // does not require them to match it.
                    b.Property<byte>("Month");

                    // ExchangeRate and NewExchangeRate are both stored, each with three decimal
                    // places.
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

                    // Totel, TotelExpenses, TotelLiby and TotelReduction are separately stored
                    // amounts. The database neither computes them nor checks them against the
                    // invoice's detail lines.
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

            // Purchase invoice lines each refer to one ItemMeasureUnit and one PurchaseInvoice.
            // InventoryDetails rows point back at these lines.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.PurchaseInvoices.PurchaseInvoicedetail", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<DateTime>("ExpiryDate")
                        .HasColumnType("Date");

                    b.Property<Guid>("ItemMeasureUnitId");

                    // Each line keeps LibyPrice and Price side by side, together with its own
                    // Reduction, TotelReduction and TotalExpenses amounts.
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

            // Lines of a RecoveredPurchase, each with an ItemMeasureUnit, a Quantity and a Price.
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

            // The return header is tied to the PurchaseInvoice it refers to and to the User who
            // made it. Its Date has no column type, so it maps to datetime2 and keeps the time.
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

            // The sales return header is tied to a SalesInvoice and a User. Its Date is date-only,
            // unlike the Date on RecoveredPurchase.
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

            // Lines of a RecoveredSale, each with an ItemMeasureUnit, a Quantity, a Price and a
            // TotalPrice.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.RecoveredSales.RecoveredSaleDetail", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<Guid>("ItemMeasureUnitId");

                    // Price and TotalPrice have no column type, so the SQL Server provider falls
                    // back to its default decimal(18, 2). A value such as 10.125 keeps only two
                    // decimals here, while the same amount keeps three in the other tables.
                    b.Property<decimal>("Price");

                    b.Property<int>("Quantity");

                    b.Property<Guid>("RecoveredSaleId");

                    b.Property<decimal>("TotalPrice");

                    b.HasKey("Id");

                    b.HasIndex("ItemMeasureUnitId");

                    b.HasIndex("RecoveredSaleId");

                    b.ToTable("RecoveredSaleDetails");
                });

            // Connects a SalesInvoiceDetail row to an InventoryDetail row, storing Quantity,
            // RecoveredQuantity and an OrderNumber for each connection. The table name is the
            // singular SalesDetailLocation.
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

            // A sales invoice has three keys into Accounts (marketer, payment and target) plus a
            // required UserId. Its Date has no column type, so it is stored as datetime2 with the
            // time kept.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.SalesInvoices.SalesInvoice", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<DateTime>("Date");

                    // MarketerAccountId is nullable, so an invoice can have no marketer account. A
                    // null value references nothing and is not checked.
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

                    // TotalValue, TotalReduction, NetValue and PaidValue are stored independently,
                    // and the database does not derive any one of them from the others.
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

            // Lines of a SalesInvoice, each for one ItemMeasureUnit. Price, Reduction,
            // InvoicePercentageReduction, TotalPrice and NetValue all use decimal(18, 3), and
            // Quantity is an int.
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

            // Supplier is one-to-one with Account through a unique AccountId index, and it refers
            // to a Place through StreetId. OwnarName is required, while Email, EnglishName and
            // Note are optional.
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

            // Treasury is one-to-one with Account through a unique AccountId index. IsAvailable
            // and IsDelete are plain bit columns.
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

            // Each User belongs to one required Group. Name is required and limited to 100
            // characters, and Password is required and limited to 10.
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

            // Log rows belong to one User. Each has a tinyint ProcessType, a datetime2 Date that
            // keeps the time, and a Description in nvarchar(max), which has no length limit.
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

                    b.ToTable("UserLogs");
                });

            // A voucher has an optional BankId and required PaymentAccountId, TargetAccountId and
            // UserId. Balance, Discount, Paid and Value are stored separately, each as decimal(18,
            // 3).
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.Vouchers.Voucher", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<decimal>("Balance")
                        .HasColumnType("decimal(18, 3)");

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

            // From here on, each Entity call adds relationships to a type whose columns were
            // declared above. Each relationship names its principal by string, gives the
            // navigation on both sides, and reuses a foreign key column declared earlier. Cascade
            // deletes dependents in the database, while Restrict makes the principal's delete fail
            // as long as any dependent remains.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.AccountingComponent.BonodAccount.Account", b =>
                {
                    // Deleting an AccountsTree node cascades to its Accounts and from there down
                    // every cascading chain below: for example to AccountDetails, to the account's
                    // Customer, and to that customer's Marketer or Market. If any of those
                    // accounts is still referenced through a Restrict key, such as an invoice's
                    // PaymentAccountId, the whole delete fails instead.
                    b.HasOne("IxdaLor.ERP.Core.Domains.AccountingComponent.BonodAccount.AccountsTree", "AccountsTree")
                        .WithMany("Accounts")
                        .HasForeignKey("AccountsTreeId")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            // Deleting an account removes all of its AccountDetails rows as part of the same
            // delete.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.AccountingComponent.BonodAccount.AccountDetail", b =>
                {
                    b.HasOne("IxdaLor.ERP.Core.Domains.AccountingComponent.BonodAccount.Account", "Account")
                        .WithMany("AccountDetails")
                        .HasForeignKey("AccountId")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            // No delete rule is recorded for this optional self-reference, so the default for
            // optional relationships applies and the database does not cascade. EF Core sets
            // ParentId to null only on child nodes it is tracking. Deleting a parent that still
            // has untracked children fails on the foreign key.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.AccountingComponent.BonodAccount.AccountsTree", b =>
                {
                    b.HasOne("IxdaLor.ERP.Core.Domains.AccountingComponent.BonodAccount.AccountsTree", "Parent")
                        .WithMany("Childerens")
                        .HasForeignKey("ParentId");
                });

            // Accounts reach commissions two ways: directly through AccountId, and through
            // SalesInvoice, whose TargetAccountId cascades from Accounts. A second cascading path
            // would make SQL Server reject the key, so AccountId is Restrict. As a result, an
            // account with commissions cannot be deleted while they exist, whereas deleting a
            // sales invoice removes its commissions.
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

            // WithOne combined with the unique index makes this one-to-one, and naming Customer in
            // HasForeignKey puts the key on the customer side. Deleting the account deletes its
            // customer, which in turn deletes that customer's Marketer and Market rows.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.Customers.Customer", b =>
                {
                    b.HasOne("IxdaLor.ERP.Core.Domains.AccountingComponent.BonodAccount.Account", "Account")
                        .WithOne("Customer")
                        .HasForeignKey("IxdaLor.ERP.Core.Domains.Customers.Customer", "AccountId")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            // One-to-one with Account in the same way as Customer. Deleting the account deletes
            // the expense, but that delete is blocked while a PurchaseExpenses row still
            // references the expense through its Restrict key.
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

            // Inventory and Item cascade to their InventoryDetails, but the key to
            // PurchaseInvoicedetail is Restrict. Inventories already cascade to these rows, and
            // also through PurchaseInvoice and PurchaseInvoicedetail, so a third cascading key
            // would give SQL Server two paths. A purchase line therefore cannot be deleted while
            // stock rows still refer to it.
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

            // Deleting a movement removes its detail lines, and deleting an Item removes every
            // movement line that names it.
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

            // Both keys into Inventories are Restrict, because two cascading keys from one table
            // would give SQL Server multiple cascade paths, which it refuses. An inventory used as
            // the source or destination of any movement cannot be deleted until those movements
            // are gone. The User key cascades, so deleting a user deletes that user's movements.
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

            // An optional self-reference with the default delete rule, as in AccountsTree:
            // deleting a category never deletes its child categories, and the delete fails while
            // untracked children still point to it.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.ItemComponent.Category", b =>
                {
                    b.HasOne("IxdaLor.ERP.Core.Domains.ItemComponent.Category", "Parent")
                        .WithMany("categories")
                        .HasForeignKey("ParentId");
                });

            // Deleting a Category deletes its Items. Through the cascades below, it also deletes
            // their ItemMeasureUnits, InventoryDetails, movement lines and damage lines.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.ItemComponent.Item", b =>
                {
                    b.HasOne("IxdaLor.ERP.Core.Domains.ItemComponent.Category", "Category")
                        .WithMany("Items")
                        .HasForeignKey("CategoryId")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            // Deleting either the Item or the MeasureUnit deletes the pairing. The delete then
            // continues into every purchase, sale and return line and item movement that uses it,
            // since those keys also cascade. It fails if a Restrict key, such as InventoryDetails
            // pointing at one of those purchase lines, still holds.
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

            // Item movements are deleted along with their ItemMeasureUnit.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.ItemComponent.ItemMovements.ItemMovement", b =>
                {
                    b.HasOne("IxdaLor.ERP.Core.Domains.ItemComponent.ItemMeasureUnit", "ItemMeasureUnit")
                        .WithMany("ItemMovements")
                        .HasForeignKey("ItemMeasureUnitId")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            // All three keys cascade, so a damage line disappears when its Inventory, its
            // ItemDamage header or its Item is deleted.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.ItemDamageDetails.ItemDamageDetail", b =>
                {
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

            // Deleting a user deletes that user's ItemDamage headers and, through the cascade
            // above, the detail lines under those headers.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.ItemDamages.ItemDamage", b =>
                {
                    b.HasOne("IxdaLor.ERP.Core.Domains.User", "User")
                        .WithMany("ItemDamages")
                        .HasForeignKey("UserId")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            // The customer link is one-to-one and cascades. The two keys into Places cannot both
            // cascade without giving SQL Server two paths from Places, so MarketingArea is
            // Restrict and Street cascades. Deleting a street place removes its marketers, while a
            // place used as a marketing area cannot be deleted while marketers point to it.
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

            // Market has only one key into Places, so its Street link can cascade alongside the
            // Customer link.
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

            // Deleting either the Account or the Bank removes every payment method that uses it.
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

            // Optional self-reference with the default delete rule, as for categories and account
            // trees. Deleting a parent place never removes its children, and the delete fails
            // while untracked children still point to it.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.Places.Place", b =>
                {
                    b.HasOne("IxdaLor.ERP.Core.Domains.Places.Place", "Parent")
                        .WithMany("Childrens")
                        .HasForeignKey("ParentId");
                });

            // Expense is Restrict because Accounts would otherwise reach these rows twice: once
            // through Expense and once through the purchase invoice's TargetAccountId. Deleting a
            // purchase invoice removes its expense rows, while deleting an expense fails as long
            // as any of them remain.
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

            // Currency, Inventory, target account and user all cascade, so deleting any of them
            // deletes its purchase invoices along with their lines, expenses and returns. That
            // delete fails while InventoryDetails still refer to one of those lines.
            // PaymentAccountId is Restrict because TargetAccountId already cascades from the same
            // Accounts table.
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

            // Lines are deleted together with their invoice or their ItemMeasureUnit. Either
            // delete is blocked while InventoryDetails still reference the line, because of the
            // Restrict rule set on that side.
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

            // Both keys cascade, so return lines go with either their header or their
            // ItemMeasureUnit.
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

            // Users already cascade to purchase invoices, and purchase invoices cascade to these
            // returns, so the direct User key is Restrict. A user who made a purchase return
            // cannot be deleted while the return exists. Deleting the invoice removes its returns.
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

            // Same shape as RecoveredPurchase: the sales invoice link cascades, and the User link
            // is Restrict because users already cascade to sales invoices, which cascade here.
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

            // Sales return lines cascade from both their RecoveredSale and their ItemMeasureUnit.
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

            // Items reach these rows through InventoryDetails and also through ItemMeasureUnit and
            // SalesInvoiceDetails, so only one of the two keys can cascade. SalesDetail is the
            // Restrict one: a sales line, and hence its whole invoice, cannot be deleted while
            // location rows still refer to it.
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

            // Of the three keys into Accounts, only TargetAccount cascades. MarketerAccount and
            // PaymentAccount are Restrict, so an account used as the marketer or payment account
            // on any sales invoice cannot be deleted. Deleting a user deletes that user's sales
            // invoices.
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

                    b.HasOne("IxdaLor.ERP.Core.Domains.User", "User")
                        .WithMany("SalesInvoices")
                        .HasForeignKey("UserId")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            // Lines cascade from their invoice and from their ItemMeasureUnit, subject to the
            // Restrict key from SalesDetailLocation.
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

            // One-to-one with Account. The navigation to Place is named Place but uses the
            // StreetId column as its key, and deleting that place deletes the supplier.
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

            // One-to-one with Account, so deleting the account also deletes its treasury row.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.Treasuries.Treasury", b =>
                {
                    b.HasOne("IxdaLor.ERP.Core.Domains.AccountingComponent.BonodAccount.Account", "Account")
                        .WithOne("Treasury")
                        .HasForeignKey("IxdaLor.ERP.Core.Domains.Treasuries.Treasury", "AccountId")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            // Deleting a Group deletes its users. The cascades from User then reach their
            // movements, damages, invoices, logs and vouchers. The Restrict keys from
            // RecoveredPurchases and RecoveredSales make the delete fail while such returns still
            // reference one of those users.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.User", b =>
                {
                    b.HasOne("IxdaLor.ERP.Core.Domains.Group", "Group")
                        .WithMany("Users")
                        .HasForeignKey("GroupId")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            // A user's log rows are deleted together with the user.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.UserLogs.UserLog", b =>
                {
                    b.HasOne("IxdaLor.ERP.Core.Domains.User", "User")
                        .WithMany("UserLogs")
                        .HasForeignKey("UserId")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            // BankId is optional and has no recorded delete rule. Deleting a bank never cascades
            // to its vouchers, and it fails while any untracked voucher still names the bank. EF
            // Core sets BankId to null only on vouchers it is tracking.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.Vouchers.Voucher", b =>
                {
                    b.HasOne("IxdaLor.ERP.Core.Domains.Bank", "Bank")
                        .WithMany("Vouchers")
                        .HasForeignKey("BankId");

                    // As with sales invoices, only the TargetAccount key cascades from Accounts.
                    // PaymentAccount is Restrict so that Accounts have a single cascade path to
                    // vouchers.
                    b.HasOne("IxdaLor.ERP.Core.Domains.AccountingComponent.BonodAccount.Account", "PaymentAccount")
                        .WithMany("PaymentAccountVouchers")
                        .HasForeignKey("PaymentAccountId")
                        .OnDelete(DeleteBehavior.Restrict);

                    b.HasOne("IxdaLor.ERP.Core.Domains.AccountingComponent.BonodAccount.Account", "TargetAccount")
                        .WithMany("TargetAccountVouchers")
                        .HasForeignKey("TargetAccountId")
                        .OnDelete(DeleteBehavior.Cascade);

                    // Vouchers are deleted along with the user who holds them.
                    b.HasOne("IxdaLor.ERP.Core.Domains.User", "User")
                        .WithMany("Vouchers")
                        .HasForeignKey("UserId")
                        .OnDelete(DeleteBehavior.Cascade);
                });
        }
    }
}
