/*
 * Adds the Infos table to the SQL Server database of ERPDbContext and records the whole entity
 * model as it stands once that table exists. Up creates Infos, a table of nullable text values
 * keyed by a string. Down drops it, so reverting undoes only what Up did and leaves every other
 * table as it was. BuildTargetModel issues no SQL. It describes each entity by name: first its
 * columns, key, indexes and table, then, in a second pass, its foreign keys and delete rules. That
 * second pass decides which rows a delete removes and which deletes SQL Server refuses.
 */
using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;
using IxdaLor.ERP.Infrastructure;

namespace IxdaLor.ERP.Core.Migrations
{
    /// <summary>
    /// Ties the migration to ERPDbContext, so the EF tools and Database.Migrate pick it up only for
    /// that context. The Migration attribute supplies the id written to __EFMigrationsHistory once
    /// Up succeeds. Migrations run in ascending id order, and an id already in that table is not
    /// run again.
    /// </summary>
    [DbContext(typeof(ERPDbContext))]
    [Migration("20201224213745_CompanyInfo")]
    public class CompanyInfo : Migration
    {
        /// <summary>
        /// Runs when the database is moved to this migration or past it. It creates Infos and
        /// nothing else, which is why Down can undo it with a single drop.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Id has no type given, so the SQL generator takes its type from the target model
            // below, where a string key maps to nvarchar(450) on SQL Server, inside the 900-byte
            // index key limit. Value is explicitly nvarchar(max) and nullable, so it may hold text
            // of any length or NULL.
            migrationBuilder.CreateTable(
                name: "Infos",
                columns: table => new
                {
                    Id = table.Column<string>(nullable: false),
                    Value = table.Column<string>(type: "nvarchar(max)", nullable: true)
                },
                constraints: table =>
                {
                    // The primary key makes Id unique and, by SQL Server's default, the clustered
                    // index. Saving a second row with an Id already present fails with a key
                    // violation, so each Id maps to at most one Value.
                    table.PrimaryKey("PK_Infos", x => x.Id);
                });
        }

        /// <summary>
        /// Runs when the database is moved back below this migration. Dropping Infos deletes every
        /// stored row with it; applying Up again recreates an empty table, not the old values.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropTable(
                name: "Infos");
        }

        /// <summary>
        /// Describes the model as it stands once this migration is applied. Nothing here runs SQL
        /// or changes a table; only Up and Down do. Entities, properties and navigations are named
        /// by strings rather than CLR types, so this method compiles without referencing the domain
        /// classes.
        /// </summary>
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
#pragma warning disable 612, 618
            modelBuilder
                .HasAnnotation("ProductVersion", "2.2.6-servicing-10079")
                .HasAnnotation("Relational:MaxIdentifierLength", 128)
                .HasAnnotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn);

            // Accounts table. Id, like every Guid key below, is ValueGeneratedOnAdd: when an
            // entity is added with Id still Guid.Empty, EF assigns a new Guid on the client before
            // the insert, so callers need not set it.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.AccountingComponent.BonodAccount.Account", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd();

                    // AccountsTreeId is a plain Guid, so the column is NOT NULL and every Account
                    // must belong to a tree node; the link itself is declared in the relationship
                    // pass.
                    b.Property<Guid>("AccountsTreeId");

                    // decimal(18, 3) allows 18 digits with 3 after the point, so Balance goes up
                    // to 999999999999999.999. Each decimal given this type below has the same
                    // range.
                    b.Property<decimal>("Balance")
                        .HasColumnType("decimal(18, 3)");

                    b.Property<bool>("IsActive");

                    // IsRequired makes the column NOT NULL and HasMaxLength(1000) makes it
                    // nvarchar(1000). EF does not check the length before saving, so a longer Name
                    // reaches SQL Server and the insert or update fails there instead of being cut
                    // short.
                    b.Property<string>("Name")
                        .IsRequired()
                        .HasMaxLength(1000);

                    // Number is also required and capped at 255 characters. No unique index covers
                    // it, so two Accounts may carry the same Number.
                    b.Property<string>("Number")
                        .IsRequired()
                        .HasMaxLength(255);

                    // The SQL date type keeps no time of day: a RegisterDate of 14:30 on some day
                    // reads back as 00:00 of that day.
                    b.Property<DateTime>("RegisterDate")
                        .HasColumnType("Date");

                    // byte maps to tinyint, so Type takes values 0 to 255 only.
                    b.Property<byte>("Type");

                    b.HasKey("Id");

                    // EF indexes each foreign key column. This index is not unique, since many
                    // Accounts share one AccountsTree.
                    b.HasIndex("AccountsTreeId");

                    b.ToTable("Accounts");
                });

            // AccountDetails table: rows against one Account carrying Debtor, Creditor and Balance
            // amounts, each decimal(18, 3), plus an optional Note.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.AccountingComponent.BonodAccount.AccountDetail", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<Guid>("AccountId");

                    b.Property<decimal>("Balance")
                        .HasColumnType("decimal(18, 3)");

                    b.Property<decimal>("Creditor")
                        .HasColumnType("decimal(18, 3)");

                    // No column type is given, so Date takes the provider's DateTime default,
                    // datetime2, and keeps the time of day, unlike the fields mapped to Date.
                    b.Property<DateTime>("Date");

                    b.Property<decimal>("Debtor")
                        .HasColumnType("decimal(18, 3)");

                    b.Property<string>("Note")
                        .HasMaxLength(500);

                    // int? gives a nullable column, so a row may have no OperationNumber.
                    // OperationType is a plain int and always has a value.
                    b.Property<int?>("OperationNumber");

                    b.Property<int>("OperationType");

                    b.HasKey("Id");

                    b.HasIndex("AccountId");

                    b.ToTable("AccountDetails");
                });

            // AccountsTrees table: nodes of a tree, each with a Level, an int Nature, a required
            // Name and Number, and two flags, CanDelete and CanUserAddAccount.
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

                    // ParentId is Guid?, so a root node has NULL here. The self-reference to
                    // AccountsTree is declared in the relationship pass.
                    b.Property<Guid?>("ParentId");

                    b.HasKey("Id");

                    b.HasIndex("ParentId");

                    b.ToTable("AccountsTrees");
                });

            // Banks table. Apart from Id, no column is required: Name is a nullable nvarchar(100)
            // and IsDeleted is a bit flag.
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

            // Currencies table, holding a required Name, an optional Code and an ExchangeRate.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.Currency", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<string>("Code")
                        .HasMaxLength(255);

                    // With scale 3, a rate keeps three decimal places, so 4.5 is stored as 4.500.
                    // A rate that needs a fourth decimal place cannot be held exactly.
                    b.Property<decimal>("ExchangeRate")
                        .HasColumnType("decimal(18, 3)");

                    b.Property<bool>("IsEditable");

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasMaxLength(1000);

                    b.HasKey("Id");

                    b.ToTable("Currencies");
                });

            // CustomerCommissions table: a Value tied to an Account and a SalesInvoice, with an
            // IsPaid flag. Both keys get their own non-unique index.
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

            // Customers table. AccountId, Number and StartDate are NOT NULL; Email, Note and
            // PhoneNumber are nullable strings with their own length caps.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.Customers.Customer", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<Guid>("AccountId");

                    // AllowedValue has the same decimal(18, 3) range. MaximumPaymentPeriod below
                    // is a plain int whose unit the model does not state.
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

                    // Unique index on AccountId: at most one Customer may point at a given
                    // Account, which lets the relationship pass map Account to Customer
                    // one-to-one. Inserting a second Customer for the same Account fails with a
                    // duplicate key error.
                    b.HasIndex("AccountId")
                        .IsUnique();

                    b.ToTable("Customers");
                });

            // Expenses table: each row holds an Account link, a tinyint Classification and an
            // IsDeleted flag.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.Expenses.Expense", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<Guid>("AccountId");

                    b.Property<byte>("Classification");

                    b.Property<bool>("IsDeleted");

                    b.HasKey("Id");

                    // Unique, as for Customers: one Expense per Account at most, matching the
                    // one-to-one link below.
                    b.HasIndex("AccountId")
                        .IsUnique();

                    b.ToTable("Expenses");
                });

            // Groups table, with a required Name of up to 1000 characters. Users and
            // GroupPermissions refer to it.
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

            // GroupPermissions table: joins Groups to Permissions through rows that have their own
            // Guid key. The two foreign keys are indexed separately and no unique index spans the
            // pair, so the same Group and Permission can be linked by more than one row.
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

            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.Inventory", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd();

                    // float maps to SQL Server real, a single-precision value of about 7
                    // significant digits, so an Area of 1234.5678 may read back as a nearby value.
                    b.Property<float>("Area");

                    // IsDefault is a bit column with no unique index, so the database puts no
                    // limit on how many Inventories have it set.
                    b.Property<bool>("IsDefault");

                    b.Property<bool>("IsDeleted");

                    b.Property<string>("Name")
                        .HasMaxLength(1000);

                    // PlaseId is a string with no length or required flag, so it becomes a
                    // nullable nvarchar(max).
                    b.Property<string>("PlaseId");

                    b.Property<decimal>("RentValue")
                        .HasColumnType("decimal(18, 3)");

                    b.Property<DateTime>("StartDate")
                        .HasColumnType("Date");

                    b.HasKey("Id");

                    b.ToTable("Inventories");
                });

            // InventoryDetails table. Each row ties an Inventory, an Item and a
            // PurchaseInvoicedetail together with an AvailableQuantity, a purchase price and
            // expenses, an expiry Date and a tinyint State.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.InventoryDetails.InventoryDetail", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<int>("AvailableQuantity");

                    b.Property<Guid>("InventoryId");

                    // ItemExpiryDate is a non-nullable Date, so every row needs an expiry day, and
                    // any time of day is dropped.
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

            // InventoryMovementDetails table: for each movement and Item, two int counts,
            // SizingBoxQuantity and SizingPieceQuantity, both NOT NULL.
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

            // Each movement has a Number, a date-only Date, an optional Note and three required
            // links: a source Inventory, a target Inventory and a User.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.InventoryMovements.InventoryMovement", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<DateTime>("Date")
                        .HasColumnType("Date");

                    // FromInventoryId and ToInventoryId both refer to Inventories, each with its
                    // own index and relationship. Both are NOT NULL, so a movement always names
                    // both.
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

                    // The table is named InventoryMovemens, spelled as here; raw SQL and other
                    // mappings must use that exact name.
                    b.ToTable("InventoryMovemens");
                });

            // Categories table. ParentId is Guid?, so Categories form a tree whose roots have NULL
            // here.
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

            // Items table. CategoryId is NOT NULL, so every Item belongs to a Category. Name is
            // required, while Country, Imagepath and Tariff are optional nvarchar(1000).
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

                    // Weightbox is a float, stored as single-precision real like Area on
                    // Inventories.
                    b.Property<float>("Weightbox");

                    b.HasKey("Id");

                    b.HasIndex("CategoryId");

                    b.ToTable("Items");
                });

            // ItemMeasureUnits table: pairs an Item with a MeasureUnit and holds that pairing's
            // Price, Quantity and Barcode. Invoice lines, recovery lines and ItemMovements point
            // here rather than at Item.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.ItemComponent.ItemMeasureUnit", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd();

                    // 4000 is the largest bounded nvarchar length in SQL Server, so Barcode is
                    // nvarchar(4000); any longer limit would need nvarchar(max).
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

            // ItemMovements table: a Quantity against one ItemMeasureUnit on a date-only Date,
            // with an optional Note.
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

            // MeasureUnits table, with a nullable Name of up to 255 characters.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.ItemComponent.MeasureUnit", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<string>("Name")
                        .HasMaxLength(255);

                    b.HasKey("Id");

                    b.ToTable("MeasureUnits");
                });

            // ItemDamageDetails table: for each damage record, the Inventory and Item affected and
            // two int counts. All three foreign keys are required and indexed.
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

            // ItemDamages table: a numbered record with a DamageState, a date-only Date, a
            // TotalPrice and the User it belongs to.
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

            // ItemGroupItems joins ItemGroups to Items. Like GroupPermissions, it has its own key
            // and no unique index over the pair.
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

            // ItemGroups table, with a Name, a Quantity and a Sizelevel.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.ItemGroups.ItemGroup", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<string>("Name")
                        .HasMaxLength(255);

                    b.Property<int>("Quantity");

                    b.Property<int>("Sizelevel");

                    b.HasKey("Id");

                    b.ToTable("ItemGroups");
                });

            // Marketers table: attaches to one Customer and holds card and passport numbers, a
            // tinyint Classification and two Place links, MarketingAreaId and StreetId.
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

                    // Unique CustomerId: a Customer has at most one Marketer row.
                    b.HasIndex("CustomerId")
                        .IsUnique();

                    b.HasIndex("MarketingAreaId");

                    b.HasIndex("StreetId");

                    b.ToTable("Marketers");
                });

            // Markets table: also attached to one Customer, with an OwnerName and a Street Place.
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

                    // Unique CustomerId again, so a Customer can have one Market. The model does
                    // not prevent the same Customer from having both a Market and a Marketer.
                    b.HasIndex("CustomerId")
                        .IsUnique();

                    b.HasIndex("StreetId");

                    b.ToTable("Markets");
                });

            // PaymentMethods table: a required BankAccountNumber tied to an Account and a Bank,
            // with an int PaymentType and an IsDeleted flag.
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

            // Permissions table, with a nullable Name of up to 255 characters.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.Permission", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<string>("Name")
                        .HasMaxLength(255);

                    b.HasKey("Id");

                    b.ToTable("Permissions");
                });

            // Places table: one self-referencing tree of places, each with a required Name and an
            // int PlaceType. Other tables link to it as a street, a marketing area or a place.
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

            // PurchaseExpenses table: a Value linking an Expense to a PurchaseInvoice.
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

            // PurchaseInvoicedetails table: one line of a PurchaseInvoice for an ItemMeasureUnit,
            // with Quantity, Price, LibyPrice, reductions, expenses and a date-only ExpiryDate.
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

            // PurchaseInvoices table. It has five required foreign keys, Currency, Inventory,
            // PaymentAccount, TargetAccount and User, each indexed below.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.PurchaseInvoices.PurchaseInvoice", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<int>("Classification");

                    b.Property<Guid>("CurrencyId");

                    // Date uses SQL datetime, not the datetime2 default. Its range starts far
                    // later than .NET's DateTime.MinValue, so that value cannot be saved, and
                    // times round to steps of about 3 milliseconds.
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

                    // Month is a tinyint and Year below is a plain int; both are NOT NULL.
                    b.Property<byte>("Month");

                    b.Property<decimal>("NewExchangeRate")
                        .HasColumnType("decimal(18, 3)");

                    b.Property<string>("Note")
                        .HasMaxLength(4000);

                    b.Property<int>("Number");

                    b.Property<decimal>("PaidValue")
                        .HasColumnType("decimal(18, 3)");

                    // PaymentAccountId and TargetAccountId both refer to Accounts. The
                    // relationship pass gives them different delete rules.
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

            // RecoveredPurchaseDetails table: the Quantity and Price of an ItemMeasureUnit within
            // a RecoveredPurchase.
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

            // RecoveredPurchases table, tied to a PurchaseInvoice and a User. Date has no column
            // type, so it is datetime2 and keeps the time.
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

            // RecoveredSales table, tied to a SalesInvoice and a User, with a date-only Date and a
            // decimal(18, 3) Total.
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

                    // Price and TotalPrice have no column type, so the SQL Server provider uses
                    // its decimal default, decimal(18, 2). That gives two decimal places, not
                    // three as elsewhere, so 1.125 cannot be kept exactly here.
                    b.Property<decimal>("Price");

                    b.Property<int>("Quantity");

                    b.Property<Guid>("RecoveredSaleId");

                    b.Property<decimal>("TotalPrice");

                    b.HasKey("Id");

                    b.HasIndex("ItemMeasureUnitId");

                    b.HasIndex("RecoveredSaleId");

                    b.ToTable("RecoveredSaleDetails");
                });

            // SalesDetailLocation table, named in the singular. Each row links a
            // SalesInvoiceDetail to one InventoryDetail with a Quantity, an OrderNumber and a
            // RecoveredQuantity.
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

            // SalesInvoices table. Three foreign keys point at Accounts: MarketerAccountId, which
            // is Guid? and so optional, and the required PaymentAccountId and TargetAccountId.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.SalesInvoices.SalesInvoice", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd();

                    // Date has no column type, so it is datetime2 with the time of day, unlike the
                    // date-only Date of RecoveredSales.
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

            // SalesInvoiceDetails table: a line of a SalesInvoice for an ItemMeasureUnit, with
            // Quantity, Price, reductions, TotalPrice and NetValue; all money fields are
            // decimal(18, 3).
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

            // Sessions table: a User's session with a required StartDate. EndDate is DateTime?, so
            // it can be NULL.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.Sessions.Session", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<DateTime?>("EndDate");

                    b.Property<DateTime>("StartDate");

                    b.Property<Guid>("UserId");

                    b.HasKey("Id");

                    b.HasIndex("UserId");

                    b.ToTable("Sessions");
                });

            // SessionDetails table: a Value with an int OperationType within a Session, against a
            // PaymentAccount.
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

            // Suppliers table. OwnarName, spelled as here, is the only required string; AccountId
            // and StreetId are required keys.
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

                    // Unique AccountId: an Account backs at most one Supplier, as it does for
                    // Customer, Expense and Treasury.
                    b.HasIndex("AccountId")
                        .IsUnique();

                    b.HasIndex("StreetId");

                    b.ToTable("Suppliers");
                });

            // Treasuries table: one row per Account, with IsAvailable and IsDelete flags.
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

            // Users table. Each User needs a Group. The flag here is named IsDelete, not IsDeleted
            // as on other tables.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.User", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<Guid>("GroupId");

                    b.Property<bool>("IsDelete");

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasMaxLength(100);

                    // Password is NOT NULL nvarchar(10), so a value of 11 or more characters fails
                    // on save, like any over-length string here.
                    b.Property<string>("Password")
                        .IsRequired()
                        .HasMaxLength(10);

                    b.HasKey("Id");

                    b.HasIndex("GroupId");

                    b.ToTable("Users");
                });

            // UserLogs table: a datetime2 Date, a tinyint ProcessType and the User it belongs to.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.UserLogs.UserLog", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<DateTime>("Date");

                    // Description is explicitly nvarchar(max) and nullable, so log text has no
                    // length limit.
                    b.Property<string>("Description")
                        .HasColumnType("nvarchar(max)");

                    b.Property<byte>("ProcessType");

                    b.Property<Guid>("UserId");

                    b.HasKey("Id");

                    b.HasIndex("UserId");

                    b.ToTable("UserLogs");
                });

            // Vouchers table: a numbered voucher with Value, Paid, Discount and Balance amounts,
            // two required Account links, a required User and an optional Bank.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.Vouchers.Voucher", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<decimal>("Balance")
                        .HasColumnType("decimal(18, 3)");

                    // BankId is Guid?, so a voucher may have no Bank. The two account keys below
                    // are required.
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

            // The Infos entity that Up creates, in the Entities namespace rather than Domains. Its
            // shape here, a string key and a nullable nvarchar(max) Value, matches the table that
            // Up builds.
            modelBuilder.Entity("IxdaLor.ERP.Core.Entities.Info", b =>
                {
                    b.Property<string>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<string>("Value")
                        .HasColumnType("nvarchar(max)");

                    b.HasKey("Id");

                    b.ToTable("Infos");
                });

            // Relationship pass. Cascade deletes dependent rows along with their principal.
            // Restrict maps to NO ACTION in SQL Server: a delete is refused if, when the statement
            // ends, rows still name the deleted principal. An optional key with no delete rule
            // takes EF's ClientSetNull, which acts like Restrict in the database; EF sets the key
            // to NULL only on dependents it is tracking. Here, deleting an AccountsTree node
            // deletes its Accounts.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.AccountingComponent.BonodAccount.Account", b =>
                {
                    b.HasOne("IxdaLor.ERP.Core.Domains.AccountingComponent.BonodAccount.AccountsTree", "AccountsTree")
                        .WithMany("Accounts")
                        .HasForeignKey("AccountsTreeId")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.AccountingComponent.BonodAccount.AccountDetail", b =>
                {
                    // Deleting an Account deletes its AccountDetails, so deleting a tree node
                    // reaches through its Accounts to their details.
                    b.HasOne("IxdaLor.ERP.Core.Domains.AccountingComponent.BonodAccount.Account", "Account")
                        .WithMany("AccountDetails")
                        .HasForeignKey("AccountId")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.AccountingComponent.BonodAccount.AccountsTree", b =>
                {
                    // Optional self-reference with no delete rule, so ClientSetNull applies.
                    // Deleting a node that still has children in the database fails unless EF has
                    // those children loaded and sets their ParentId to NULL first. SQL Server also
                    // refuses a cascade on a self-referencing key.
                    b.HasOne("IxdaLor.ERP.Core.Domains.AccountingComponent.BonodAccount.AccountsTree", "Parent")
                        .WithMany("Childerens")
                        .HasForeignKey("ParentId");
                });

            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.CustomerCommissions.CustomerCommission", b =>
                {
                    // Restrict is needed here. Account already cascades to SalesInvoices through
                    // TargetAccount, and those cascade to CustomerCommissions. A Cascade here
                    // would give SQL Server two cascade paths from Accounts to this table, which
                    // it refuses.
                    b.HasOne("IxdaLor.ERP.Core.Domains.AccountingComponent.BonodAccount.Account", "Account")
                        .WithMany("CustomerCommissions")
                        .HasForeignKey("AccountId")
                        .OnDelete(DeleteBehavior.Restrict);

                    // Deleting a SalesInvoice deletes its commissions.
                    b.HasOne("IxdaLor.ERP.Core.Domains.SalesInvoices.SalesInvoice", "SalesInvoice")
                        .WithMany("CustomerCommissions")
                        .HasForeignKey("SalesInvoiceId")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.Customers.Customer", b =>
                {
                    // WithOne with HasForeignKey naming Customer puts the key on Customer, backed
                    // by the unique index. Deleting the Account deletes its Customer, and, through
                    // the links further down, that Customer's Marketer and Market too.
                    b.HasOne("IxdaLor.ERP.Core.Domains.AccountingComponent.BonodAccount.Account", "Account")
                        .WithOne("Customer")
                        .HasForeignKey("IxdaLor.ERP.Core.Domains.Customers.Customer", "AccountId")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.Expenses.Expense", b =>
                {
                    // Same one-to-one pattern for Expense. The navigation on Account is named
                    // Expenses, though it holds one Expense.
                    b.HasOne("IxdaLor.ERP.Core.Domains.AccountingComponent.BonodAccount.Account", "Account")
                        .WithOne("Expenses")
                        .HasForeignKey("IxdaLor.ERP.Core.Domains.Expenses.Expense", "AccountId")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.GroupPermission", b =>
                {
                    // On both Group and Permission, the collection of join rows is named
                    // Permissions. Deleting either side deletes the join rows that name it.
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
                    // Deleting an Inventory or an Item deletes the InventoryDetails that point at
                    // it.
                    b.HasOne("IxdaLor.ERP.Core.Domains.Inventory", "Inventory")
                        .WithMany("InventoryDetails")
                        .HasForeignKey("InventoryId")
                        .OnDelete(DeleteBehavior.Cascade);

                    b.HasOne("IxdaLor.ERP.Core.Domains.ItemComponent.Item", "Item")
                        .WithMany("InventoryDetails")
                        .HasForeignKey("ItemId")
                        .OnDelete(DeleteBehavior.Cascade);

                    // Restrict is needed here. Items already reach this table by cascade both
                    // directly and through ItemMeasureUnits and PurchaseInvoicedetails, so a
                    // Cascade here would give SQL Server a second path, which it refuses. A
                    // PurchaseInvoicedetail therefore cannot be deleted while InventoryDetails
                    // still name it.
                    b.HasOne("IxdaLor.ERP.Core.Domains.PurchaseInvoices.PurchaseInvoicedetail", "PurchaseInvoicedetail")
                        .WithMany("InventoryDetails")
                        .HasForeignKey("PurchaseInvoicedetailId")
                        .OnDelete(DeleteBehavior.Restrict);
                });

            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.InventoryMovementDetails.InventoryMovementDetail", b =>
                {
                    // Deleting an InventoryMovement or an Item deletes the movement detail rows
                    // that name it.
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
                    // Both Inventory links are Restrict, since SQL Server refuses two cascading
                    // keys from one table into another. An Inventory named as the source or target
                    // of a movement cannot be deleted while that movement remains.
                    b.HasOne("IxdaLor.ERP.Core.Domains.Inventory", "FromInventory")
                        .WithMany("FromInventoryMovements")
                        .HasForeignKey("FromInventoryId")
                        .OnDelete(DeleteBehavior.Restrict);

                    b.HasOne("IxdaLor.ERP.Core.Domains.Inventory", "ToInventory")
                        .WithMany("ToInventoryMovements")
                        .HasForeignKey("ToInventoryId")
                        .OnDelete(DeleteBehavior.Restrict);

                    // Deleting a User deletes the movements that name it and, through the link
                    // above, their detail rows.
                    b.HasOne("IxdaLor.ERP.Core.Domains.User", "User")
                        .WithMany("InventoryMovements")
                        .HasForeignKey("UserId")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.ItemComponent.Category", b =>
                {
                    // Categories use the same optional self-reference as AccountsTree, with the
                    // child collection named categories in lower case.
                    b.HasOne("IxdaLor.ERP.Core.Domains.ItemComponent.Category", "Parent")
                        .WithMany("categories")
                        .HasForeignKey("ParentId");
                });

            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.ItemComponent.Item", b =>
                {
                    // Deleting a Category deletes its Items and every row that cascades from Item:
                    // ItemMeasureUnits, InventoryDetails, movement, damage and group detail rows,
                    // and the lines on those ItemMeasureUnits. A Restrict link still refuses the
                    // delete if rows would be left naming a deleted row.
                    b.HasOne("IxdaLor.ERP.Core.Domains.ItemComponent.Category", "Category")
                        .WithMany("Items")
                        .HasForeignKey("CategoryId")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.ItemComponent.ItemMeasureUnit", b =>
                {
                    // An ItemMeasureUnit is deleted with either its Item or its MeasureUnit.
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
                    // ItemMovements are deleted with their ItemMeasureUnit.
                    b.HasOne("IxdaLor.ERP.Core.Domains.ItemComponent.ItemMeasureUnit", "ItemMeasureUnit")
                        .WithMany("ItemMovements")
                        .HasForeignKey("ItemMeasureUnitId")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.ItemDamageDetails.ItemDamageDetail", b =>
                {
                    // Each ItemDamageDetail is deleted with its Inventory, its ItemDamage or its
                    // Item. These three links start from different tables, so SQL Server sees no
                    // duplicate path.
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
                    // Deleting a User deletes its ItemDamages and, through them, their detail
                    // rows.
                    b.HasOne("IxdaLor.ERP.Core.Domains.User", "User")
                        .WithMany("ItemDamages")
                        .HasForeignKey("UserId")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.ItemGroupItems.ItemGroupItem", b =>
                {
                    // Join rows are deleted with either their ItemGroup or their Item.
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
                    // One-to-one with Customer, with the key on Marketer. MarketingArea is
                    // Restrict while Street cascades: both point at Places, and SQL Server refuses
                    // two cascading keys between the same pair of tables.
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

            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.Markets.Market", b =>
                {
                    // Market links follow the Marketer pattern: a Market is deleted with its
                    // Customer or its Street Place.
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
                    // PaymentMethods are deleted with their Account or their Bank.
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
                    // Places use the same optional self-reference, with children named Childrens;
                    // a Place with child rows cannot be deleted by the database alone.
                    b.HasOne("IxdaLor.ERP.Core.Domains.Places.Place", "Parent")
                        .WithMany("Childrens")
                        .HasForeignKey("ParentId");
                });

            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.PurchaseExpenses.PurchaseExpense", b =>
                {
                    // Restrict is needed here. Accounts cascade to Expenses and, through
                    // TargetAccount, to PurchaseInvoices, so a cascade here too would open two
                    // paths from Accounts to this table. An Expense cannot be deleted while
                    // PurchaseExpenses name it, but deleting a PurchaseInvoice does remove them.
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
                    // Deleting a Currency or an Inventory deletes every PurchaseInvoice that uses
                    // it, along with its lines, expenses and RecoveredPurchases.
                    b.HasOne("IxdaLor.ERP.Core.Domains.Currency", "Currency")
                        .WithMany("PurchaseInvoice")
                        .HasForeignKey("CurrencyId")
                        .OnDelete(DeleteBehavior.Cascade);

                    b.HasOne("IxdaLor.ERP.Core.Domains.Inventory", "Inventory")
                        .WithMany("PurchaseInvoice")
                        .HasForeignKey("InventoryId")
                        .OnDelete(DeleteBehavior.Cascade);

                    // Of the two Account links, only TargetAccount cascades. PaymentAccount is
                    // Restrict, since SQL Server refuses two cascading keys between the same
                    // tables. An Account used as a PaymentAccount cannot be deleted while such
                    // invoices remain.
                    b.HasOne("IxdaLor.ERP.Core.Domains.AccountingComponent.BonodAccount.Account", "PaymentAccount")
                        .WithMany("PaymentAccountPurchases")
                        .HasForeignKey("PaymentAccountId")
                        .OnDelete(DeleteBehavior.Restrict);

                    b.HasOne("IxdaLor.ERP.Core.Domains.AccountingComponent.BonodAccount.Account", "TargetAccount")
                        .WithMany("TargetAccountPurchases")
                        .HasForeignKey("TargetAccountId")
                        .OnDelete(DeleteBehavior.Cascade);

                    // Deleting a User deletes the PurchaseInvoices that name it.
                    b.HasOne("IxdaLor.ERP.Core.Domains.User", "User")
                        .WithMany("PurchaseInvoice")
                        .HasForeignKey("UserId")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.PurchaseInvoices.PurchaseInvoicedetail", b =>
                {
                    // Invoice lines are deleted with their ItemMeasureUnit or their
                    // PurchaseInvoice. The navigation on ItemMeasureUnit is named
                    // PurchaseInvoicedetail, in the singular.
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
                    // Detail rows are deleted with their ItemMeasureUnit or their
                    // RecoveredPurchase. The collection on ItemMeasureUnit is named
                    // RecoveredPurchaseDetalis, spelled as here.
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
                    // Restrict on User: Users already cascade to PurchaseInvoices, and these
                    // cascade to RecoveredPurchases, so a direct cascade would be a second path.
                    // Deleting a PurchaseInvoice still removes its RecoveredPurchases.
                    b.HasOne("IxdaLor.ERP.Core.Domains.PurchaseInvoices.PurchaseInvoice", "PurchaseInvoice")
                        .WithMany("RecoveredPurchases")
                        .HasForeignKey("PurchaseInvoiceId")
                        .OnDelete(DeleteBehavior.Cascade);

                    b.HasOne("IxdaLor.ERP.Core.Domains.User", "User")
                        .WithMany("RecoveredPurchases")
                        .HasForeignKey("UserId")
                        .OnDelete(DeleteBehavior.Restrict);
                });

            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.RecoveredSales.RecoveredSale", b =>
                {
                    // Same pattern as RecoveredPurchase: cascade from the SalesInvoice and
                    // Restrict from the User, since Users already reach this table through
                    // SalesInvoices.
                    b.HasOne("IxdaLor.ERP.Core.Domains.SalesInvoices.SalesInvoice", "SalesInvoice")
                        .WithMany("RecoveredSales")
                        .HasForeignKey("SalesInvoiceId")
                        .OnDelete(DeleteBehavior.Cascade);

                    b.HasOne("IxdaLor.ERP.Core.Domains.User", "User")
                        .WithMany("RecoveredSales")
                        .HasForeignKey("UserId")
                        .OnDelete(DeleteBehavior.Restrict);
                });

            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.RecoveredSales.RecoveredSaleDetail", b =>
                {
                    // Detail rows are deleted with their ItemMeasureUnit or their RecoveredSale.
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
                    // Rows are deleted with their InventoryDetail. The SalesDetail link is
                    // Restrict because Items already reach this table through InventoryDetails,
                    // and a cascade here would add a path through ItemMeasureUnits and
                    // SalesInvoiceDetails. A SalesInvoiceDetail cannot be deleted while locations
                    // still name it.
                    b.HasOne("IxdaLor.ERP.Core.Domains.InventoryDetails.InventoryDetail", "InventoryDetail")
                        .WithMany("SalesDetailLocations")
                        .HasForeignKey("InventoryDetailId")
                        .OnDelete(DeleteBehavior.Cascade);

                    b.HasOne("IxdaLor.ERP.Core.Domains.SalesInvoices.SalesInvoiceDetail", "SalesDetail")
                        .WithMany("SalesDetailLocations")
                        .HasForeignKey("SalesDetailId")
                        .OnDelete(DeleteBehavior.Restrict);
                });

            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.SalesInvoices.SalesInvoice", b =>
                {
                    // Three keys point into Accounts, and only TargetAccount cascades, since SQL
                    // Server refuses more than one cascade path from one table into another.
                    // Deleting a target Account removes its SalesInvoices and whatever cascades
                    // from them. An Account used as a marketer or payment account cannot be
                    // deleted while invoices name it.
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

            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.SalesInvoices.SalesInvoiceDetail", b =>
                {
                    // Invoice lines are deleted with their ItemMeasureUnit or their SalesInvoice.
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
                    // Sessions are deleted with their User.
                    b.HasOne("IxdaLor.ERP.Core.Domains.User", "User")
                        .WithMany("Sessions")
                        .HasForeignKey("UserId")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.Sessions.SessionDetail", b =>
                {
                    // SessionDetails are deleted with their PaymentAccount or their Session; these
                    // start from different tables, Accounts and, through Sessions, Users.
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
                    // One-to-one with Account, with the key on Supplier. The Place navigation is
                    // bound to the StreetId column, and deleting that Place deletes the Supplier.
                    b.HasOne("IxdaLor.ERP.Core.Domains.AccountingComponent.BonodAccount.Account", "Account")
                        .WithOne("Supplier")
                        .HasForeignKey("IxdaLor.ERP.Core.Domains.Supplier", "AccountId")
                        .OnDelete(DeleteBehavior.Cascade);

                    b.HasOne("IxdaLor.ERP.Core.Domains.Places.Place", "Place")
                        .WithMany("Suppliers")
                        .HasForeignKey("StreetId")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.Treasuries.Treasury", b =>
                {
                    // Treasury is one-to-one with Account on the same pattern and is deleted with
                    // it.
                    b.HasOne("IxdaLor.ERP.Core.Domains.AccountingComponent.BonodAccount.Account", "Account")
                        .WithOne("Treasury")
                        .HasForeignKey("IxdaLor.ERP.Core.Domains.Treasuries.Treasury", "AccountId")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.User", b =>
                {
                    // Deleting a Group deletes its Users, and so everything that cascades from
                    // User: Sessions, UserLogs, ItemDamages, InventoryMovements, PurchaseInvoices,
                    // SalesInvoices and Vouchers, plus their own cascades. The Restrict links on
                    // RecoveredPurchases and RecoveredSales are still checked when that delete
                    // ends.
                    b.HasOne("IxdaLor.ERP.Core.Domains.Group", "Group")
                        .WithMany("Users")
                        .HasForeignKey("GroupId")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.UserLogs.UserLog", b =>
                {
                    // UserLogs are deleted with their User.
                    b.HasOne("IxdaLor.ERP.Core.Domains.User", "User")
                        .WithMany("UserLogs")
                        .HasForeignKey("UserId")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.Vouchers.Voucher", b =>
                {
                    // Optional Bank with no delete rule, so ClientSetNull applies. The database
                    // does not clear BankId, so deleting a Bank still named by vouchers fails
                    // unless EF has them loaded and sets BankId to NULL first.
                    b.HasOne("IxdaLor.ERP.Core.Domains.Bank", "Bank")
                        .WithMany("Vouchers")
                        .HasForeignKey("BankId");

                    // PaymentAccount is Restrict and TargetAccount cascades, the same split as on
                    // the invoice tables, since both keys point into Accounts.
                    b.HasOne("IxdaLor.ERP.Core.Domains.AccountingComponent.BonodAccount.Account", "PaymentAccount")
                        .WithMany("PaymentAccountVouchers")
                        .HasForeignKey("PaymentAccountId")
                        .OnDelete(DeleteBehavior.Restrict);

                    b.HasOne("IxdaLor.ERP.Core.Domains.AccountingComponent.BonodAccount.Account", "TargetAccount")
                        .WithMany("TargetAccountVouchers")
                        .HasForeignKey("TargetAccountId")
                        .OnDelete(DeleteBehavior.Cascade);

                    // Vouchers are deleted with the User they name.
                    b.HasOne("IxdaLor.ERP.Core.Domains.User", "User")
                        .WithMany("Vouchers")
                        .HasForeignKey("UserId")
                        .OnDelete(DeleteBehavior.Cascade);
                });
#pragma warning restore 612, 618
        }
    }
}
