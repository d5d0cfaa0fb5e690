/*
 * Adds a required IsTransfer flag to the Sessions table and removes it again on rollback, then
 * describes the whole database model as it stands once that change is in place. Up and Down are
 * the only methods that change the schema; BuildTargetModel only builds metadata that EF Core
 * reads as the migration's target model. The target model first declares every entity's columns,
 * keys and indexes, then makes a second pass over the same entity names to declare relationships
 * and delete behaviours. EF Core merges both passes by entity name, so one entity's columns and
 * its foreign keys can sit far apart.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using System;

namespace IxdaLor.ERP.Infrastructure.Migrations
{
    /// <summary>
    /// The DbContext attribute ties this migration to ERPDbContext, so tooling applies it only for
    /// that context. EF Core orders migrations by the identifier in the Migration attribute. It
    /// writes that identifier into its history table once Up succeeds, so renaming it makes an
    /// already updated database see an unapplied migration.
    /// </summary>
    [DbContext(typeof(ERPDbContext))]
    [Migration("20220416115737_add-IsTransfer-To-Session")]
    public class addIsTransferToSession : Migration
    {
        /// <summary>
        /// Runs when the database moves forward past this migration and makes exactly one schema
        /// change: it adds a single column to an existing table, with no data copy and no index.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Because the column is declared not nullable, SQL Server must give every row already
            // in Sessions a value. The default of false supplies it, so a table with, say, 500
            // sessions gets 500 rows reading false. Without the default, adding a NOT NULL column
            // to a non-empty table would be rejected.
            migrationBuilder.AddColumn<bool>(
                name: "IsTransfer",
                table: "Sessions",
                nullable: false,
                defaultValue: false);
        }

        /// <summary>
        /// Undoes Up by dropping the column. Any true values stored in it are lost. Running Up
        /// again afterwards brings every row back as false, not as it was before the rollback.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropColumn(
                name: "IsTransfer",
                table: "Sessions");
        }
        /// <summary>
        /// Builds the full model after Up has run. Nothing in this method issues SQL. Its entity,
        /// column and relationship names are strings that must match the domain classes and the
        /// ERPDbContext configuration.
        /// </summary>
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
            // MaxIdentifierLength 128 is the limit EF Core keeps generated names such as index and
            // key names within. The IdentityColumn strategy applies only to integer keys generated
            // on add. No key declared in this model is an integer, so it sets no column here.
            modelBuilder
                .HasAnnotation("ProductVersion", "2.2.6-servicing-10079")
                .HasAnnotation("Relational:MaxIdentifierLength", 128)
                .HasAnnotation("SqlServer:ValueGenerationStrategy", Microsoft.EntityFrameworkCore.Metadata.SqlServerValueGenerationStrategy.IdentityColumn);

            // Each Entity call in this first pass lists scalar columns, the primary key, indexes
            // and the table name. Navigation properties and foreign keys for the same entity are
            // added in the second pass further down.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.AccountingComponent.BonodAccount.Account", b =>
            {
                // ValueGeneratedOnAdd on a Guid key means EF Core creates the key value itself
                // when an entity is added without one. The same pattern holds for every Guid Id
                // below.
                b.Property<Guid>("Id")
                    .ValueGeneratedOnAdd();

                b.Property<Guid>("AccountsTreeId");

                // decimal(18, 3) keeps 15 digits before the point and 3 after. A balance of
                // 1234.5678 is stored rounded to 1234.568, and a value with 16 integer digits
                // cannot be stored at all.
                b.Property<decimal>("Balance")
                    .HasColumnType("decimal(18, 3)");

                b.Property<bool>("IsActive");

                b.Property<string>("Name")
                    .IsRequired()
                    .HasMaxLength(1000);

                b.Property<string>("Number")
                    .IsRequired()
                    .HasMaxLength(255);

                // The Date column type drops the time of day. A register time of 14:45 on a given
                // day comes back as midnight of that day.
                b.Property<DateTime>("RegisterDate")
                    .HasColumnType("Date");

                // A byte maps to tinyint, so Type can only hold 0 to 255.
                b.Property<byte>("Type");

                b.HasKey("Id");

                b.HasIndex("AccountsTreeId");

                // Number is unique across every account, regardless of Type or IsActive.
                b.HasIndex("Number")
                    .IsUnique();

                // Uniqueness is on the Name and Type pair, not on Name alone. Two accounts may
                // share a name when their Type bytes differ, for example 1 and 2, but a second
                // account with the same name and the same Type is rejected.
                b.HasIndex("Name", "Type")
                    .IsUnique();

                b.ToTable("Accounts");
            });

            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.AccountingComponent.BonodAccount.AccountDetail", b =>
            {
                b.Property<Guid>("Id")
                    .ValueGeneratedOnAdd();

                // AccountId is the foreign key wired to Account in the relationship section. With
                // cascade delete there, removing an account removes all of its detail rows.
                b.Property<Guid>("AccountId");

                b.Property<decimal>("Balance")
                    .HasColumnType("decimal(18, 3)");

                b.Property<decimal>("Creditor")
                    .HasColumnType("decimal(18, 3)");

                // With no column type given, this DateTime keeps its time of day, unlike the
                // Date-typed columns elsewhere in this model.
                b.Property<DateTime>("Date");

                b.Property<decimal>("Debtor")
                    .HasColumnType("decimal(18, 3)");

                b.Property<string>("Note")
                    .HasMaxLength(500);

                // OperationNumber is nullable, so a detail row may carry an operation type with no
                // number.
                b.Property<int?>("OperationNumber");

                b.Property<int>("OperationType");

                b.HasKey("Id");

                b.HasIndex("AccountId");

                // A composite index serves queries that filter on its leading column first. A
                // lookup by Date, or by Date and OperationNumber, can use it. A filter on
                // OperationType alone cannot seek it.
                b.HasIndex("Date", "OperationNumber", "OperationType");

                b.ToTable("AccountDetails");
            });

            // AccountsTree forms a hierarchy through the nullable ParentId. A node with no parent
            // has ParentId null, and Level is indexed separately from the parent link.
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

                // Nature is a plain int. Nothing in the model limits its range.
                b.Property<int>("Nature");

                b.Property<string>("Number")
                    .IsRequired()
                    .HasMaxLength(255);

                b.Property<Guid?>("ParentId");

                b.HasKey("Id");

                b.HasIndex("Level");

                // Name and Number have separate unique indexes. A new node must differ from every
                // existing node in both, not just in the pair.
                b.HasIndex("Name")
                    .IsUnique();

                b.HasIndex("Number")
                    .IsUnique();

                b.HasIndex("ParentId");

                b.ToTable("AccountsTrees");
            });

            // Bank rows carry an IsDeleted flag instead of being removed. The unique Name index
            // still counts flagged rows, so a bank marked deleted keeps its name from being
            // reused.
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

            // ClaimsMenuDetail links one ClaimsMenu to one account through SupplierAccountId. Both
            // foreign keys are indexed for joins from either side.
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

            // ClaimsMenu has only a primary key and no other index or foreign key of its own; its
            // details point at it.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.ClaimsMenus.ClaimsMenu", b =>
            {
                b.Property<Guid>("Id")
                    .ValueGeneratedOnAdd();

                b.Property<DateTime>("Date");

                // TimeSpan maps to the SQL Server time type, which holds less than one day. A
                // TimeSpan of 24 hours or more does not fit in FromHour or ToHour.
                b.Property<TimeSpan>("FromHour");

                // Number has no unique index here, unlike the invoice and voucher numbers later in
                // this model.
                b.Property<int>("Number");

                b.Property<TimeSpan>("ToHour");

                b.Property<decimal>("Value")
                    .HasColumnType("decimal(18, 3)");

                b.HasKey("Id");

                b.ToTable("ClaimsMenus");
            });

            // Info is the only entity keyed by a string rather than a Guid. Its Value column is
            // nvarchar(max), so it has no length limit.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.CompanyInfos.Info", b =>
            {
                b.Property<string>("Id")
                    .ValueGeneratedOnAdd();

                b.Property<string>("Value")
                    .HasColumnType("nvarchar(max)");

                b.HasKey("Id");

                b.ToTable("Infos");
            });

            // Currency has no unique index on Code or Name, so the database accepts two rows with
            // the same code. Code is also optional, while Name is required.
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

            // CustomerCommission points at one account and one sales invoice. Both keys are
            // indexed, and the two relationships are given different delete behaviours in the
            // second pass.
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

            // Customer is the dependent side of a one-to-one link with Account, enforced by the
            // unique index on AccountId below.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.Customers.Customer", b =>
            {
                b.Property<Guid>("Id")
                    .ValueGeneratedOnAdd();

                b.Property<Guid>("AccountId");

                // AllowedValue shares the decimal(18, 3) range and rounding of the other money
                // columns.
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

                // StartDate is stored as a date only.
                b.Property<DateTime>("StartDate")
                    .HasColumnType("Date");

                b.Property<byte>("Type");

                b.HasKey("Id");

                // The unique AccountId index is what makes Customer one-to-one with Account. A
                // second customer pointing at the same account is rejected by the database.
                b.HasIndex("AccountId")
                    .IsUnique();

                // Customer numbers repeat across Type values but not within one. Number 5 with
                // Type 1 and Number 5 with Type 2 can both exist; a second Number 5 with Type 1
                // cannot.
                b.HasIndex("Number", "Type")
                    .IsUnique();

                // This composite index leads with PhoneNumber, so it helps lookups by phone
                // number. It does not help a search on SecondPhoneNumber or IsCompletedData alone.
                b.HasIndex("PhoneNumber", "SecondPhoneNumber", "IsCompletedData");

                b.ToTable("Customers");
            });

            // Expense is also one-to-one with Account through a unique AccountId index.
            // Classification is a byte, limited to 0 to 255.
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

            // FastMenu's Name is optional, and its unique index is filtered to non-null names.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.FastMenus.FastMenu", b =>
            {
                b.Property<Guid>("Id")
                    .ValueGeneratedOnAdd();

                b.Property<string>("Name")
                    .HasMaxLength(255);

                b.HasKey("Id");

                // The filter means any number of menus may have no name, while two menus with the
                // same non-null name are rejected.
                b.HasIndex("Name")
                    .IsUnique()
                    .HasFilter("[Name] IS NOT NULL");

                b.ToTable("FastMenus");
            });

            // FastMenuItem is a link table with its own Guid key. No unique index covers the
            // FastMenuId and ItemId pair, so the same item can be linked to the same menu twice.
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

            // GroupPermission links groups to permissions the same way. No unique index covers the
            // GroupId and PermissionId pair, so a duplicate grant is not blocked by the database.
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

                // A float maps to SQL Server real, which keeps about seven significant digits, so
                // very precise area values are rounded.
                b.Property<float>("Area");

                b.Property<bool>("IsDefault");

                b.Property<bool>("IsDeleted");

                b.Property<string>("Name")
                    .IsRequired()
                    .HasMaxLength(1000);

                // PlaseId is a string with no maximum length and no index, so it maps to
                // nvarchar(max). It is not declared as a foreign key anywhere in this model.
                b.Property<string>("PlaseId");

                b.Property<decimal>("RentValue")
                    .HasColumnType("decimal(18, 3)");

                b.Property<DateTime>("StartDate")
                    .HasColumnType("Date");

                b.HasKey("Id");

                // Inventory names are unique, and the index also counts rows flagged IsDeleted.
                b.HasIndex("Name")
                    .IsUnique();

                b.ToTable("Inventories");
            });

            // InventoryDetail holds a per-item stock row in one inventory, tied back to the
            // purchase line it came from through PurchaseInvoicedetailId.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.InventoryDetails.InventoryDetail", b =>
            {
                b.Property<Guid>("Id")
                    .ValueGeneratedOnAdd();

                b.Property<int>("AvailableQuantity");

                b.Property<Guid>("InventoryId");

                b.Property<DateTime?>("ItemExpiryDate");

                b.Property<Guid>("ItemId");

                // These purchase cost columns use decimal(18, 9): 9 digits before the point and 9
                // after. 0.123456789 is kept exactly, but 1,000,000,000 or more does not fit, a
                // narrower range than the decimal(18, 3) columns.
                b.Property<decimal>("PurchaseExpenses")
                    .HasColumnType("decimal(18, 9)");

                b.Property<Guid>("PurchaseInvoicedetailId");

                b.Property<decimal>("PurchaseOutReduction")
                    .HasColumnType("decimal(18, 9)");

                b.Property<decimal>("PurchasePrice")
                    .HasColumnType("decimal(18, 9)");

                b.Property<byte>("State");

                b.HasKey("Id");

                b.HasIndex("InventoryId");

                // ItemExpiryDate is nullable and indexed on its own, so rows with no expiry date
                // are included in the index as nulls.
                b.HasIndex("ItemExpiryDate");

                b.HasIndex("ItemId");

                b.HasIndex("PurchaseInvoicedetailId");

                b.ToTable("InventoryDetails");
            });

            // InventoryMovementDetail records box and piece quantities per item within one
            // movement. Both quantities are plain ints with no range limit in the model.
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

            // InventoryMovement moves stock between two inventories. Both sides point at the
            // Inventory entity, through FromInventoryId and ToInventoryId.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.InventoryMovements.InventoryMovement", b =>
            {
                b.Property<Guid>("Id")
                    .ValueGeneratedOnAdd();

                // Date is stored as a date only, and it is indexed on its own below.
                b.Property<DateTime>("Date")
                    .HasColumnType("Date");

                b.Property<Guid>("FromInventoryId");

                b.Property<string>("Note")
                    .HasMaxLength(1000);

                b.Property<int>("Number");

                b.Property<Guid>("ToInventoryId");

                b.Property<Guid>("UserId");

                b.HasKey("Id");

                b.HasIndex("Date");

                b.HasIndex("FromInventoryId");

                // Movement numbers are unique across all movements.
                b.HasIndex("Number")
                    .IsUnique();

                b.HasIndex("ToInventoryId");

                b.HasIndex("UserId");

                // The table name is InventoryMovemens. The model must use the name the table
                // already has, so changing this string alone would make the model and the database
                // disagree.
                b.ToTable("InventoryMovemens");
            });

            // Category nests through the nullable ParentId, like AccountsTree. Category names are
            // unique across the whole tree, not per parent.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.ItemComponent.Category", b =>
            {
                b.Property<Guid>("Id")
                    .ValueGeneratedOnAdd();

                b.Property<string>("Name")
                    .IsRequired()
                    .HasMaxLength(100);

                b.Property<Guid?>("ParentId");

                b.HasKey("Id");

                b.HasIndex("Name")
                    .IsUnique();

                b.HasIndex("ParentId");

                b.ToTable("Categories");
            });

            // Item holds the product master data. Its Image is a byte array mapped to
            // varbinary(max), and Weightbox is a float mapped to real.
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

                b.Property<float>("Weightbox");

                b.HasKey("Id");

                b.HasIndex("CategoryId");

                // ItemNumber and Name are each unique by themselves, and both indexes count rows
                // flagged IsDeleted.
                b.HasIndex("ItemNumber")
                    .IsUnique();

                b.HasIndex("Name")
                    .IsUnique();

                // This index leads with Country, so it helps lookups by Country, or by Country and
                // Tariff, but not by Tariff alone.
                b.HasIndex("Country", "Tariff");

                b.ToTable("Items");
            });

            // ItemMeasureUnit pairs an item with a measure unit and carries that pairing's price
            // and barcode. Sales, purchase, return and movement lines all point at it rather than
            // at Item directly.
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

                // Barcode is indexed but not unique, so two item-unit rows may carry the same
                // barcode.
                b.HasIndex("Barcode");

                b.HasIndex("ItemId");

                b.HasIndex("MeasureUnitId");

                b.ToTable("ItemMeasureUnits");
            });

            // ItemMovement records one movement of an item-unit on a date. The other party is
            // stored as text in TargetAccountName rather than as a foreign key, so renaming an
            // account does not change movement rows already written.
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

                b.Property<string>("TargetAccountName")
                    .HasMaxLength(1000);

                b.HasKey("Id");

                b.HasIndex("ItemMeasureUnitId");

                // The composite index leads with Date, so it serves date-range queries optionally
                // narrowed by ItemMovementType.
                b.HasIndex("Date", "ItemMovementType");

                b.ToTable("ItemMovements");
            });

            // MeasureUnit names are unique.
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

            // ItemDamageDetail ties one damage record to an item and the inventory it was taken
            // from. Each of the three foreign keys is indexed.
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

            // ItemDamage numbers are unique. The record stores the date as a date only, plus the
            // user who entered it and a TotalPrice.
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

            // ItemGroupItem links items to item groups with no unique index on the pair, so the
            // same item can appear twice in one group.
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

            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.ItemGroups.ItemGroup", b =>
            {
                b.Property<Guid>("Id")
                    .ValueGeneratedOnAdd();

                b.Property<string>("Name")
                    .HasMaxLength(255);

                b.Property<int>("Quantity");

                b.Property<int>("Sizelevel");

                b.HasKey("Id");

                // As with FastMenu, ItemGroup names are unique only among non-null names.
                b.HasIndex("Name")
                    .IsUnique()
                    .HasFilter("[Name] IS NOT NULL");

                b.ToTable("ItemGroups");
            });

            // Marketer is one-to-one with Customer through the unique CustomerId index. It also
            // points twice at Place, once as a marketing area and once as a street.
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

            // Market is likewise one-to-one with Customer through a unique CustomerId, with a
            // single street link to Place.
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

            // PaymentMethod ties an account to a bank and a bank account number.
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

                // BankAccountNumber is unique across all payment methods, including rows flagged
                // IsDeleted. A number from a deleted method cannot be entered again.
                b.HasIndex("BankAccountNumber")
                    .IsUnique();

                b.HasIndex("BankId");

                b.ToTable("PaymentMethods");
            });

            // Permission names are optional and carry no unique index.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.Permission", b =>
            {
                b.Property<Guid>("Id")
                    .ValueGeneratedOnAdd();

                b.Property<string>("Name")
                    .HasMaxLength(255);

                b.HasKey("Id");

                b.ToTable("Permissions");
            });

            // Place builds a tree through the nullable ParentId, and PlaceType is a plain int.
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

                // Names must be unique per parent. The same name may appear under two different
                // parents. The index has no filter, and SQL Server treats nulls as equal in a
                // unique index, so two top-level places with the same name and a null ParentId
                // also conflict.
                b.HasIndex("Name", "ParentId")
                    .IsUnique();

                b.ToTable("Places");
            });

            // PurchaseExpense attaches a value drawn from an Expense to a purchase invoice. Its
            // two foreign keys get different delete rules in the second pass.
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

            // PurchaseInvoice is the purchase header. It links to a currency, an inventory, a
            // payment account, a target account and a user, and its lines, expenses and returns
            // point back at it.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.PurchaseInvoices.PurchaseInvoice", b =>
            {
                b.Property<Guid>("Id")
                    .ValueGeneratedOnAdd();

                b.Property<int>("Classification");

                b.Property<Guid>("CurrencyId");

                // Date uses the older datetime type, which keeps the time but rounds it to roughly
                // 3 ms steps. The other dates on this entity are date-only.
                b.Property<DateTime>("Date")
                    .HasColumnType("datetime");

                // Exchange rates are stored with three decimals, so a rate of 3.14159 is kept as
                // 3.142. Totals computed from the stored rate can differ slightly from totals
                // computed from the full rate.
                b.Property<decimal>("ExchangeRate")
                    .HasColumnType("decimal(18, 3)");

                b.Property<DateTime>("ExpectedArravalDate")
                    .HasColumnType("Date");

                b.Property<DateTime>("ExpectedExitDate")
                    .HasColumnType("Date");

                b.Property<string>("ImagePath")
                    .HasMaxLength(1000);

                b.Property<Guid>("InventoryId");

                b.Property<bool>("IsCertified");

                b.Property<bool>("IsDeleted");

                // Month is a byte and Year an int. Nothing in the model ties them to the Date
                // column.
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

                // Purchase invoice numbers are unique across all types and statuses.
                b.HasIndex("Number")
                    .IsUnique();

                b.HasIndex("PaymentAccountId");

                b.HasIndex("TargetAccountId");

                b.HasIndex("UserId");

                // This index leads with SupplierInvoiceNumber, so it serves lookups by the
                // supplier's number, optionally narrowed by Date and then Status.
                b.HasIndex("SupplierInvoiceNumber", "Date", "Status");

                b.ToTable("PurchaseInvoices");
            });

            // PurchaseInvoicedetail is one line of a purchase invoice, priced per item-unit. Each
            // line is linked to the stock rows created from it.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.PurchaseInvoices.PurchaseInvoicedetail", b =>
            {
                b.Property<Guid>("Id")
                    .ValueGeneratedOnAdd();

                // ExpiryDate is nullable and has no column type, so when present it keeps its time
                // of day.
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

            // RecoveredPurchaseDetail holds a returned quantity and price per item-unit within one
            // purchase return.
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

            // RecoveredPurchase is a purchase return header. Its Date has no column type and keeps
            // the time, unlike RecoveredSale's date-only Date.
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

            // RecoveredSale is the sales-return counterpart, with a unique Number and indexes on
            // Date, SalesInvoiceId and UserId.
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

            // RecoveredSaleDetail's Price and TotalPrice have no column type, so they use the
            // provider's default decimal mapping rather than the decimal(18, 3) set on the
            // neighbouring money columns.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.RecoveredSales.RecoveredSaleDetail", b =>
            {
                b.Property<Guid>("Id")
                    .ValueGeneratedOnAdd();

                b.Property<Guid>("ItemMeasureUnitId");

                b.Property<decimal>("Price");

                b.Property<int>("Quantity");

                b.Property<Guid>("RecoveredSaleId");

                b.Property<decimal>("TotalPrice");

                b.HasKey("Id");

                b.HasIndex("ItemMeasureUnitId");

                b.HasIndex("RecoveredSaleId");

                b.ToTable("RecoveredSaleDetails");
            });

            // SalesDetailLocation splits a sales line across stock rows. Each row records how many
            // units came from one InventoryDetail, how many of those were returned, and an
            // OrderNumber.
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

                // The table name is singular, unlike most tables here. The model string must match
                // the existing table.
                b.ToTable("SalesDetailLocation");
            });

            // SalesInvoice is the sales header, with three links to Account: an optional marketer
            // account, a payment account and a target account.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.SalesInvoices.SalesInvoice", b =>
            {
                b.Property<Guid>("Id")
                    .ValueGeneratedOnAdd();

                b.Property<DateTime>("Date");

                // MarketerAccountId is nullable, so a sale need not involve a marketer account.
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

                // Sales invoice numbers are unique regardless of Type.
                b.HasIndex("Number")
                    .IsUnique();

                b.HasIndex("PaymentAccountId");

                b.HasIndex("TargetAccountId");

                b.HasIndex("UserId");

                // This index leads with Date, so it serves date-range queries that can also be
                // filtered or ordered by TotalValue.
                b.HasIndex("Date", "TotalValue");

                b.ToTable("SalesInvoices");
            });

            // SalesInvoiceDetail is one sales line per item-unit. It stores its own price,
            // reduction, total and net value, plus the invoice-level reduction percentage that
            // applied to it.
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

            // Session belongs to one user and has a required StartDate and a nullable EndDate. It
            // is the entity whose table Up changes.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.Sessions.Session", b =>
            {
                b.Property<Guid>("Id")
                    .ValueGeneratedOnAdd();

                b.Property<DateTime?>("EndDate");

                b.Property<decimal>("InitialValue")
                    .HasColumnType("decimal(18, 3)");

                // This entry describes the column that Up adds, as a non-nullable bool. The model
                // and the AddColumn call must agree, or later migrations would see a mismatch
                // between the model and the schema.
                b.Property<bool>("IsTransfer");

                b.Property<DateTime>("StartDate");

                b.Property<Guid>("UserId");

                b.HasKey("Id");

                b.HasIndex("UserId");

                // The index leads with StartDate, so it serves start-date ranges, optionally
                // narrowed by EndDate, including searches for rows where EndDate is null.
                b.HasIndex("StartDate", "EndDate");

                b.ToTable("Sessions");
            });

            // SessionDetail records one value within a session, with a type, a date and the
            // account used for payment.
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

            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.ShortcomingDetails.ShortcomingDetail", b =>
            {
                b.Property<Guid>("Id")
                    .ValueGeneratedOnAdd();

                b.Property<string>("ItemName")
                    .HasMaxLength(255);

                b.Property<Guid>("ShortcomingId");

                b.HasKey("Id");

                b.HasIndex("ShortcomingId");

                b.ToTable("ShortcomingDetails");
            });

            // Shortcoming stores only a date-only Date, and that Date is unique.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.Shortcomings.Shortcoming", b =>
            {
                b.Property<Guid>("Id")
                    .ValueGeneratedOnAdd();

                b.Property<DateTime>("Date")
                    .HasColumnType("Date");

                b.HasKey("Id");

                // Because the time is dropped before uniqueness is checked, at most one
                // shortcoming can exist per calendar day. A second one entered at a different hour
                // on the same day is rejected.
                b.HasIndex("Date")
                    .IsUnique();

                b.ToTable("Shortcomings");
            });

            // Supplier is one-to-one with Account through a unique AccountId, and its Number is
            // unique as well. StreetId is the foreign key to Place, behind a navigation named
            // Place.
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

                b.HasIndex("AccountId")
                    .IsUnique();

                b.HasIndex("Number")
                    .IsUnique();

                b.HasIndex("StreetId");

                b.ToTable("Suppliers");
            });

            // Treasury is one-to-one with Account through a unique AccountId. It is marked deleted
            // with IsDelete rather than IsDeleted.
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

            // Each user belongs to exactly one group through the required GroupId. User names are
            // unique.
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

                b.Property<string>("Password")
                    .IsRequired()
                    .HasMaxLength(10);

                b.HasKey("Id");

                b.HasIndex("GroupId");

                b.HasIndex("Name")
                    .IsUnique();

                b.ToTable("Users");
            });

            // UserLog stores a ProcessType byte and an unbounded Description. The index leads with
            // Date, so log searches by date range can use it.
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

                b.HasIndex("Date", "ProcessType");

                b.ToTable("UserLogs");
            });

            // Voucher records a payment between a payment account and a target account, with an
            // optional bank link through the nullable BankId.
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

                // Voucher numbers repeat across Type values but not within one, the same rule as
                // Customer's Number and Type pair.
                b.HasIndex("Number", "Type")
                    .IsUnique();

                b.ToTable("Vouchers");
            });

            // The second pass starts here. Each Entity call below adds foreign keys and
            // navigations to an entity already declared above. Cascade removes dependent rows
            // together with the principal. Restrict makes deleting the principal fail while any
            // dependent row still points at it.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.AccountingComponent.BonodAccount.Account", b =>
            {
                // Deleting a tree node cascades to its accounts, and from each account on to the
                // account's detail rows, customer, expense, treasury, supplier and the other
                // cascading links further down.
                b.HasOne("IxdaLor.ERP.Core.Domains.AccountingComponent.BonodAccount.AccountsTree", "AccountsTree")
                    .WithMany("Accounts")
                    .HasForeignKey("AccountsTreeId")
                    .OnDelete(DeleteBehavior.Cascade);
            });

            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.AccountingComponent.BonodAccount.AccountDetail", b =>
            {
                b.HasOne("IxdaLor.ERP.Core.Domains.AccountingComponent.BonodAccount.Account", "Account")
                    .WithMany("AccountDetails")
                    .HasForeignKey("AccountId")
                    .OnDelete(DeleteBehavior.Cascade);
            });

            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.AccountingComponent.BonodAccount.AccountsTree", b =>
            {
                // The parent link is optional and sets no delete behaviour, so EF Core's default
                // for optional links applies. The database does not cascade. EF Core nulls
                // ParentId only on children it is tracking, and deleting a parent that still has
                // untracked children fails in the database.
                b.HasOne("IxdaLor.ERP.Core.Domains.AccountingComponent.BonodAccount.AccountsTree", "Parent")
                    .WithMany("Childerens")
                    .HasForeignKey("ParentId");
            });

            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.ClaimsMenuDetails.ClaimsMenuDetail", b =>
            {
                b.HasOne("IxdaLor.ERP.Core.Domains.ClaimsMenus.ClaimsMenu", "ClaimsMenu")
                    .WithMany("ClaimsMenuDetails")
                    .HasForeignKey("ClaimsMenuId")
                    .OnDelete(DeleteBehavior.Cascade);

                // A claims menu detail is removed when either its claims menu or its supplier
                // account is deleted.
                b.HasOne("IxdaLor.ERP.Core.Domains.AccountingComponent.BonodAccount.Account", "SupplierAccount")
                    .WithMany("ClaimsMenuDetails")
                    .HasForeignKey("SupplierAccountId")
                    .OnDelete(DeleteBehavior.Cascade);
            });

            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.CustomerCommissions.CustomerCommission", b =>
            {
                // Deleting a sales invoice removes its commissions. Deleting an account that still
                // has commissions is refused because of Restrict.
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
                // In a one-to-one link, HasForeignKey must name the dependent entity, here
                // Customer, because either side could hold the key. Deleting the account removes
                // the customer, which in turn removes its Marketer and Market rows.
                b.HasOne("IxdaLor.ERP.Core.Domains.AccountingComponent.BonodAccount.Account", "Account")
                    .WithOne("Customer")
                    .HasForeignKey("IxdaLor.ERP.Core.Domains.Customers.Customer", "AccountId")
                    .OnDelete(DeleteBehavior.Cascade);
            });

            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.Expenses.Expense", b =>
            {
                // The navigation on Account is named Expenses but the link is one-to-one, backed
                // by the unique AccountId index. A cascading delete of the account reaches the
                // expense and then fails if any PurchaseExpense still points at it, because that
                // link is Restrict.
                b.HasOne("IxdaLor.ERP.Core.Domains.AccountingComponent.BonodAccount.Account", "Account")
                    .WithOne("Expenses")
                    .HasForeignKey("IxdaLor.ERP.Core.Domains.Expenses.Expense", "AccountId")
                    .OnDelete(DeleteBehavior.Cascade);
            });

            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.FastMenusItems.FastMenuItem", b =>
            {
                // Deleting either a fast menu or an item removes the link rows between them.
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
                // Deleting a group or a permission removes its GroupPermission rows.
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
                // Stock rows are removed when their inventory or their item is deleted.
                b.HasOne("IxdaLor.ERP.Core.Domains.Inventory", "Inventory")
                    .WithMany("InventoryDetails")
                    .HasForeignKey("InventoryId")
                    .OnDelete(DeleteBehavior.Cascade);

                b.HasOne("IxdaLor.ERP.Core.Domains.ItemComponent.Item", "Item")
                    .WithMany("InventoryDetails")
                    .HasForeignKey("ItemId")
                    .OnDelete(DeleteBehavior.Cascade);

                // Restrict here reaches further than this one link. Deleting a purchase invoice
                // cascades to its lines, but any line still referenced by stock rows blocks that
                // delete, so the whole invoice delete fails.
                b.HasOne("IxdaLor.ERP.Core.Domains.PurchaseInvoices.PurchaseInvoicedetail", "PurchaseInvoicedetail")
                    .WithMany("InventoryDetails")
                    .HasForeignKey("PurchaseInvoicedetailId")
                    .OnDelete(DeleteBehavior.Restrict);
            });

            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.InventoryMovementDetails.InventoryMovementDetail", b =>
            {
                // Deleting a movement removes its detail rows, and so does deleting an item that
                // appears in them.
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
                // Both inventory links are Restrict. An inventory that is either the source or the
                // target of any movement cannot be deleted.
                b.HasOne("IxdaLor.ERP.Core.Domains.Inventory", "FromInventory")
                    .WithMany("FromInventoryMovements")
                    .HasForeignKey("FromInventoryId")
                    .OnDelete(DeleteBehavior.Restrict);

                b.HasOne("IxdaLor.ERP.Core.Domains.Inventory", "ToInventory")
                    .WithMany("ToInventoryMovements")
                    .HasForeignKey("ToInventoryId")
                    .OnDelete(DeleteBehavior.Restrict);

                // Deleting a user removes the movements they entered, along with those movements'
                // detail rows.
                b.HasOne("IxdaLor.ERP.Core.Domains.User", "User")
                    .WithMany("InventoryMovements")
                    .HasForeignKey("UserId")
                    .OnDelete(DeleteBehavior.Cascade);
            });

            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.ItemComponent.Category", b =>
            {
                // Same optional self-link rule as AccountsTree. Children of a deleted category are
                // not removed by the database.
                b.HasOne("IxdaLor.ERP.Core.Domains.ItemComponent.Category", "Parent")
                    .WithMany("categories")
                    .HasForeignKey("ParentId");
            });

            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.ItemComponent.Item", b =>
            {
                // Deleting a category cascades to its items. From each item it reaches the item's
                // measure units, stock rows, damage, movement and group links, and the lines that
                // point at those measure units.
                b.HasOne("IxdaLor.ERP.Core.Domains.ItemComponent.Category", "Category")
                    .WithMany("Items")
                    .HasForeignKey("CategoryId")
                    .OnDelete(DeleteBehavior.Cascade);
            });

            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.ItemComponent.ItemMeasureUnit", b =>
            {
                // An item-unit row is removed with either its item or its measure unit.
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
                // Item movements go with their item-unit row.
                b.HasOne("IxdaLor.ERP.Core.Domains.ItemComponent.ItemMeasureUnit", "ItemMeasureUnit")
                    .WithMany("ItemMovements")
                    .HasForeignKey("ItemMeasureUnitId")
                    .OnDelete(DeleteBehavior.Cascade);
            });

            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.ItemDamageDetails.ItemDamageDetail", b =>
            {
                // A damage detail is removed when its inventory, its damage header or its item is
                // deleted.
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
                // Deleting a user removes the damage records they entered, and with them the
                // damage details.
                b.HasOne("IxdaLor.ERP.Core.Domains.User", "User")
                    .WithMany("ItemDamages")
                    .HasForeignKey("UserId")
                    .OnDelete(DeleteBehavior.Cascade);
            });

            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.ItemGroupItems.ItemGroupItem", b =>
            {
                // Group membership rows go with either the group or the item.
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
                // Marketer points at Place twice. The street link cascades, while the marketing
                // area link is Restrict, so a place used as any marketer's area cannot be deleted.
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
                // A market is removed with its customer or with its street.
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
                // A payment method is removed with its account or with its bank.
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
                // Same optional self-link rule as the other trees.
                b.HasOne("IxdaLor.ERP.Core.Domains.Places.Place", "Parent")
                    .WithMany("Childrens")
                    .HasForeignKey("ParentId");
            });

            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.PurchaseExpenses.PurchaseExpense", b =>
            {
                // An expense still referenced by purchase expenses cannot be deleted. Deleting the
                // purchase invoice removes those references.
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
                // Currency, inventory, target account and user deletes all cascade to purchase
                // invoices. The payment account link is Restrict, so the same account type behaves
                // differently by role: an account used as a target takes its invoices with it,
                // while one used to pay blocks its own deletion.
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

            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.PurchaseInvoices.PurchaseInvoicedetail", b =>
            {
                // Purchase lines go with their item-unit row or their invoice.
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
                // Return lines go with their item-unit row or their return header.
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
                // A purchase return goes with its invoice, but its user link is Restrict. Deleting
                // a user cascades to that user's purchase invoices, and that delete fails if any
                // return still points at the user.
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
                // Sales returns mirror purchase returns. They cascade from the sales invoice, and
                // the user link is Restrict.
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
                // Sales return lines go with their item-unit row or their return header.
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
                // A location row goes with its stock row, but the link to the sales line is
                // Restrict. Deleting a sales invoice cascades to its lines, and fails if any of
                // those lines still has location rows.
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
                // The optional marketer link sets Restrict explicitly, so an account used as a
                // marketer on any sale cannot be deleted. The payment account is Restrict as well,
                // while the target account cascades.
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
                // Sales lines go with their item-unit row or their invoice.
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
                // Deleting a user removes their sessions, and each session's details follow
                // through the cascade below.
                b.HasOne("IxdaLor.ERP.Core.Domains.User", "User")
                    .WithMany("Sessions")
                    .HasForeignKey("UserId")
                    .OnDelete(DeleteBehavior.Cascade);
            });

            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.Sessions.SessionDetail", b =>
            {
                // A session detail is removed with its session or with its payment account.
                b.HasOne("IxdaLor.ERP.Core.Domains.AccountingComponent.BonodAccount.Account", "PaymentAccount")
                    .WithMany("SessionDetails")
                    .HasForeignKey("PaymentAccountId")
                    .OnDelete(DeleteBehavior.Cascade);

                b.HasOne("IxdaLor.ERP.Core.Domains.Sessions.Session", "Session")
                    .WithMany("SessionDetails")
                    .HasForeignKey("SessionId")
                    .OnDelete(DeleteBehavior.Cascade);
            });

            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.ShortcomingDetails.ShortcomingDetail", b =>
            {
                // Shortcoming details go with their header.
                b.HasOne("IxdaLor.ERP.Core.Domains.Shortcomings.Shortcoming", "Shortcoming")
                    .WithMany("ShortcomingDetails")
                    .HasForeignKey("ShortcomingId")
                    .OnDelete(DeleteBehavior.Cascade);
            });

            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.Supplier", b =>
            {
                // A supplier is removed with its account or its street, through the StreetId key
                // behind the Place navigation.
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
                // A treasury is removed with its account.
                b.HasOne("IxdaLor.ERP.Core.Domains.AccountingComponent.BonodAccount.Account", "Account")
                    .WithOne("Treasury")
                    .HasForeignKey("IxdaLor.ERP.Core.Domains.Treasuries.Treasury", "AccountId")
                    .OnDelete(DeleteBehavior.Cascade);
            });

            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.User", b =>
            {
                // Deleting a group cascades to its users and on to everything that cascades from
                // users. It fails if any Restrict link, such as returns or inventory movements, is
                // still in the way.
                b.HasOne("IxdaLor.ERP.Core.Domains.Group", "Group")
                    .WithMany("Users")
                    .HasForeignKey("GroupId")
                    .OnDelete(DeleteBehavior.Cascade);
            });

            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.UserLogs.UserLog", b =>
            {
                // User logs go with their user.
                b.HasOne("IxdaLor.ERP.Core.Domains.User", "User")
                    .WithMany("UserLogs")
                    .HasForeignKey("UserId")
                    .OnDelete(DeleteBehavior.Cascade);
            });

            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.Vouchers.Voucher", b =>
            {
                // The bank link is optional with no delete behaviour set, so it follows the same
                // default as the tree parent links: the database keeps the voucher and does not
                // null BankId by itself.
                b.HasOne("IxdaLor.ERP.Core.Domains.Bank", "Bank")
                    .WithMany("Vouchers")
                    .HasForeignKey("BankId");

                // A payment account used on any voucher cannot be deleted. Deleting a target
                // account or a user removes that account's or user's vouchers.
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
        }
    }
}
