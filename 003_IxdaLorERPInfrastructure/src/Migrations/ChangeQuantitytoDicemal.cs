/*
 * Changes the stored type of twelve quantity columns in the sales, purchase, recovered, damage,
 * movement and inventory tables to decimal(18, 9), and gives a way back. Entity Framework Core
 * finds the class through its two attributes. It runs Up when the database is updated past this
 * migration and Down when the database is rolled back before it. Applying Up records the migration
 * ID in the history table, and Down removes it. BuildTargetModel runs no SQL: it describes the
 * whole model as it stands once Up has run, so the tooling can compare it with the next model
 * change.
 */
using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;

namespace IxdaLor.ERP.Infrastructure.Migrations
{
    /// <summary>
    /// DbContext ties the migration to ERPDbContext, so only a migration of that context applies
    /// it. The Migration attribute supplies the ID, and pending migrations are ordered by comparing
    /// IDs as strings. The leading digits therefore decide where this one runs relative to the
    /// others. Changing the ID after a database has been updated makes that database treat the
    /// migration as new and run Up again.
    /// </summary>
    [DbContext(typeof(ERPDbContext))]
    [Migration("20220509221221_Change-Quantity-to-Dicemal")]
    public class ChangeQuantitytoDicemal : Migration
    {
        /// <summary>
        /// Widens twelve stored quantity columns to decimal(18, 9): precision 18 with 9 digits
        /// after the point. Only the column types change. No table, key, index or foreign key is
        /// added or dropped here.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Each AlterColumn becomes one ALTER TABLE ... ALTER COLUMN on SQL Server and keeps
            // the column NOT NULL, so no existing row may hold null. Nine digits after the point
            // leave nine before it, which makes 999999999.999999999 the largest storable value. A
            // stored 1234567890.5 has ten digits before the point, so the statement fails with an
            // arithmetic overflow; the value is not cut down to fit.
            migrationBuilder.AlterColumn<decimal>(
                name: "Quantity",
                table: "SalesInvoiceDetails",
                type: "decimal(18, 9)",
                nullable: false,
                oldClrType: typeof(decimal));

            // SalesDetailLocation gets two separate operations, one for RecoveredQuantity and one
            // for Quantity. Each operation touches a single column, so the two are independent and
            // can run in either order.
            migrationBuilder.AlterColumn<decimal>(
                name: "RecoveredQuantity",
                table: "SalesDetailLocation",
                type: "decimal(18, 9)",
                nullable: false,
                oldClrType: typeof(decimal));

            migrationBuilder.AlterColumn<decimal>(
                name: "Quantity",
                table: "SalesDetailLocation",
                type: "decimal(18, 9)",
                nullable: false,
                oldClrType: typeof(decimal));

            // Only Quantity changes in RecoveredSaleDetails and RecoveredPurchaseDetails, and
            // their Price columns keep whatever type they already had. A line can now hold a
            // quantity such as 0.125 while its price is stored at a different scale.
            migrationBuilder.AlterColumn<decimal>(
                name: "Quantity",
                table: "RecoveredSaleDetails",
                type: "decimal(18, 9)",
                nullable: false,
                oldClrType: typeof(decimal));

            migrationBuilder.AlterColumn<decimal>(
                name: "Quantity",
                table: "RecoveredPurchaseDetails",
                type: "decimal(18, 9)",
                nullable: false,
                oldClrType: typeof(decimal));

            // The table argument must be the name given in ToTable for the entity, here
            // PurchaseInvoicedetails, not the entity class name. If the two differ, the ALTER
            // targets a table that does not exist and the migration fails.
            migrationBuilder.AlterColumn<decimal>(
                name: "Quantity",
                table: "PurchaseInvoicedetails",
                type: "decimal(18, 9)",
                nullable: false,
                oldClrType: typeof(decimal));

            // ItemMovements.Quantity becomes a decimal with nine places, while
            // ItemMeasureUnit.Quantity in the target model below is an int. A movement can
            // therefore record a fractional amount such as 2.5 that the measure unit row cannot
            // hold.
            migrationBuilder.AlterColumn<decimal>(
                name: "Quantity",
                table: "ItemMovements",
                type: "decimal(18, 9)",
                nullable: false,
                oldClrType: typeof(decimal));

            // ItemDamageDetails and InventoryMovementDetails each carry a piece quantity and a box
            // quantity. All four columns move to the same scale, so neither value of a pair is
            // rounded more than the other.
            migrationBuilder.AlterColumn<decimal>(
                name: "SizingPieceQuantity",
                table: "ItemDamageDetails",
                type: "decimal(18, 9)",
                nullable: false,
                oldClrType: typeof(decimal));

            migrationBuilder.AlterColumn<decimal>(
                name: "SizingBoxQuantity",
                table: "ItemDamageDetails",
                type: "decimal(18, 9)",
                nullable: false,
                oldClrType: typeof(decimal));

            migrationBuilder.AlterColumn<decimal>(
                name: "SizingPieceQuantity",
                table: "InventoryMovementDetails",
                type: "decimal(18, 9)",
                nullable: false,
                oldClrType: typeof(decimal));

            migrationBuilder.AlterColumn<decimal>(
                name: "SizingBoxQuantity",
                table: "InventoryMovementDetails",
                type: "decimal(18, 9)",
                nullable: false,
                oldClrType: typeof(decimal));

            // AvailableQuantity is the only InventoryDetails column altered here. PurchasePrice,
            // PurchaseExpenses and PurchaseOutReduction already appear as decimal(18, 9) in the
            // target model, and Up leaves them as they are.
            migrationBuilder.AlterColumn<decimal>(
                name: "AvailableQuantity",
                table: "InventoryDetails",
                type: "decimal(18, 9)",
                nullable: false,
                oldClrType: typeof(decimal));
        }

        /// <summary>
        /// Reverts the same twelve columns in the same order as Up. No type is given, so each
        /// column goes back to the provider default for decimal, which is decimal(18, 2) on SQL
        /// Server. Digits beyond the second decimal place are rounded away and cannot be restored
        /// by running Up again. For example, 0.333333333 becomes 0.33.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Down names oldType, which Up leaves out, so each operation states the decimal(18, 9)
            // it starts from while the target type is left to the provider mapping. After Down
            // runs, the migration ID leaves the history table, so the next update runs Up again on
            // these columns.
            migrationBuilder.AlterColumn<decimal>(
                name: "Quantity",
                table: "SalesInvoiceDetails",
                nullable: false,
                oldClrType: typeof(decimal),
                oldType: "decimal(18, 9)");

            migrationBuilder.AlterColumn<decimal>(
                name: "RecoveredQuantity",
                table: "SalesDetailLocation",
                nullable: false,
                oldClrType: typeof(decimal),
                oldType: "decimal(18, 9)");

            migrationBuilder.AlterColumn<decimal>(
                name: "Quantity",
                table: "SalesDetailLocation",
                nullable: false,
                oldClrType: typeof(decimal),
                oldType: "decimal(18, 9)");

            migrationBuilder.AlterColumn<decimal>(
                name: "Quantity",
                table: "RecoveredSaleDetails",
                nullable: false,
                oldClrType: typeof(decimal),
                oldType: "decimal(18, 9)");

            migrationBuilder.AlterColumn<decimal>(
                name: "Quantity",
                table: "RecoveredPurchaseDetails",
                nullable: false,
                oldClrType: typeof(decimal),
                oldType: "decimal(18, 9)");

            migrationBuilder.AlterColumn<decimal>(
                name: "Quantity",
                table: "PurchaseInvoicedetails",
                nullable: false,
                oldClrType: typeof(decimal),
                oldType: "decimal(18, 9)");

            migrationBuilder.AlterColumn<decimal>(
                name: "Quantity",
                table: "ItemMovements",
                nullable: false,
                oldClrType: typeof(decimal),
                oldType: "decimal(18, 9)");

            migrationBuilder.AlterColumn<decimal>(
                name: "SizingPieceQuantity",
                table: "ItemDamageDetails",
                nullable: false,
                oldClrType: typeof(decimal),
                oldType: "decimal(18, 9)");

            migrationBuilder.AlterColumn<decimal>(
                name: "SizingBoxQuantity",
                table: "ItemDamageDetails",
                nullable: false,
                oldClrType: typeof(decimal),
                oldType: "decimal(18, 9)");

            migrationBuilder.AlterColumn<decimal>(
                name: "SizingPieceQuantity",
                table: "InventoryMovementDetails",
                nullable: false,
                oldClrType: typeof(decimal),
                oldType: "decimal(18, 9)");

            migrationBuilder.AlterColumn<decimal>(
                name: "SizingBoxQuantity",
                table: "InventoryMovementDetails",
                nullable: false,
                oldClrType: typeof(decimal),
                oldType: "decimal(18, 9)");

            migrationBuilder.AlterColumn<decimal>(
                name: "AvailableQuantity",
                table: "InventoryDetails",
                nullable: false,
                oldClrType: typeof(decimal),
                oldType: "decimal(18, 9)");
        }

        /// <summary>
        /// Describes the model as it stands once Up has run and performs no work against the
        /// database. Entity Framework Core reads it through the migration's TargetModel property.
        /// If a column type here is edited without a matching Up and Down, this description and the
        /// real schema no longer agree.
        /// </summary>
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
            // MaxIdentifierLength 128 matches the SQL Server identifier limit, and generated key,
            // index and foreign key names longer than that are shortened to fit. IdentityColumn
            // makes IDENTITY the strategy for integer keys generated on add. Every key in this
            // model is a Guid or, for Info, a string, so no column here becomes an IDENTITY
            // column.
            modelBuilder
                .HasAnnotation("ProductVersion", "2.2.6-servicing-10079")
                .HasAnnotation("Relational:MaxIdentifierLength", 128)
                .HasAnnotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn);

            // As with every Guid key below, Entity Framework Core fills in Id when a row is added
            // with an empty Guid, so the database never generates it. Number must be unique on its
            // own, but Name is unique only together with Type. Two accounts may both be named Cash
            // if their Type bytes differ, while a second Cash with the same Type is rejected.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.AccountingComponent.BonodAccount.Account", b =>
                {
                    b.Property<System.Guid>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<System.Guid>("AccountsTreeId");

                    // Balance keeps three decimal places, and SQL Server rounds longer values when
                    // they are stored. For example, 10.0005 becomes 10.001 and 10.0004 becomes
                    // 10.000.
                    b.Property<decimal>("Balance")
                        .HasColumnType("decimal(18, 3)");

                    b.Property<bool>("IsActive");

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasMaxLength(1000);

                    b.Property<string>("Number")
                        .IsRequired()
                        .HasMaxLength(255);

                    // The Date column type keeps no time of day. A RegisterDate of any day at
                    // 17:45 reads back as that day at midnight.
                    b.Property<System.DateTime>("RegisterDate")
                        .HasColumnType("Date");

                    // Type is a byte and maps to tinyint, so only values from 0 to 255 fit. It is
                    // also part of the unique index with Name below.
                    b.Property<byte>("Type");

                    b.HasKey("Id");

                    // AccountsTreeId gets an index because it is a foreign key. Entity Framework
                    // Core adds an index for each foreign key that no other index already starts
                    // with.
                    b.HasIndex("AccountsTreeId");

                    b.HasIndex("Number")
                        .IsUnique();

                    b.HasIndex("Name", "Type")
                        .IsUnique();

                    b.ToTable("Accounts");
                });

            // An AccountDetail row keeps Debtor, Creditor and Balance at three places each. The
            // composite index orders rows by Date, then OperationNumber, then OperationType. It
            // serves lookups that filter on Date, or on Date with OperationNumber, but not a
            // search on OperationType alone.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.AccountingComponent.BonodAccount.AccountDetail", b =>
                {
                    b.Property<System.Guid>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<System.Guid>("AccountId");

                    b.Property<decimal>("Balance")
                        .HasColumnType("decimal(18, 3)");

                    b.Property<decimal>("Creditor")
                        .HasColumnType("decimal(18, 3)");

                    b.Property<System.DateTime>("Date");

                    b.Property<decimal>("Debtor")
                        .HasColumnType("decimal(18, 3)");

                    b.Property<string>("Note")
                        .HasMaxLength(500);

                    // OperationNumber is the only nullable column in AccountDetail. Rows without
                    // it still enter the composite index, where SQL Server sorts the nulls before
                    // every number.
                    b.Property<int?>("OperationNumber");

                    b.Property<int>("OperationType");

                    b.HasKey("Id");

                    b.HasIndex("AccountId");

                    b.HasIndex("Date", "OperationNumber", "OperationType");

                    b.ToTable("AccountDetails");
                });

            // AccountsTree rows form a tree through the nullable ParentId, which the relationship
            // section below wires up; a row whose ParentId is null sits at the top. Name and
            // Number are each unique across the whole table, not per parent. Two branches
            // therefore cannot reuse a name or a number.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.AccountingComponent.BonodAccount.AccountsTree", b =>
                {
                    b.Property<System.Guid>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<bool>("CanDelete");

                    b.Property<bool>("CanUserAddAccount");

                    // Level is indexed on its own, so reading every row that has one Level value
                    // does not need a scan of the table.
                    b.Property<int>("Level");

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasMaxLength(1000);

                    b.Property<int>("Nature");

                    b.Property<string>("Number")
                        .IsRequired()
                        .HasMaxLength(255);

                    b.Property<System.Guid?>("ParentId");

                    b.HasKey("Id");

                    b.HasIndex("Level");

                    b.HasIndex("Name")
                        .IsUnique();

                    b.HasIndex("Number")
                        .IsUnique();

                    b.HasIndex("ParentId");

                    b.ToTable("AccountsTrees");
                });

            // Bank has only a flag, a name and its key. The unique index on Name has no filter on
            // IsDeleted, so a row marked deleted still counts. A new bank with the same name as a
            // flagged one is rejected.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.Bank", b =>
                {
                    b.Property<System.Guid>("Id")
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

            // Each ClaimsMenuDetail belongs to one ClaimsMenu and points at an Account through
            // SupplierAccountId. Both keys are required and indexed, and Value keeps three decimal
            // places.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.ClaimsMenuDetails.ClaimsMenuDetail", b =>
                {
                    b.Property<System.Guid>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<System.Guid>("ClaimsMenuId");

                    b.Property<int>("Number");

                    b.Property<bool>("Status");

                    b.Property<System.Guid>("SupplierAccountId");

                    b.Property<decimal>("Value")
                        .HasColumnType("decimal(18, 3)");

                    b.HasKey("Id");

                    b.HasIndex("ClaimsMenuId");

                    b.HasIndex("SupplierAccountId");

                    b.ToTable("ClaimsMenuDetails");
                });

            // ClaimsMenu stores Date as datetime2, the default for DateTime. FromHour and ToHour
            // are TimeSpan values that map to the SQL Server time type, which holds a time of day
            // below 24 hours, so a TimeSpan of a day or more cannot be saved. Number has no index,
            // so duplicates are allowed.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.ClaimsMenus.ClaimsMenu", b =>
                {
                    b.Property<System.Guid>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<System.DateTime>("Date");

                    b.Property<System.TimeSpan>("FromHour");

                    b.Property<int>("Number");

                    b.Property<System.TimeSpan>("ToHour");

                    b.Property<decimal>("Value")
                        .HasColumnType("decimal(18, 3)");

                    b.HasKey("Id");

                    b.ToTable("ClaimsMenus");
                });

            // Info is the only entity keyed by a string. A string key with no length set maps to
            // nvarchar(450) on SQL Server so that it fits in an index key. Value is nvarchar(max)
            // and can hold text of any length.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.CompanyInfos.Info", b =>
                {
                    b.Property<string>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<string>("Value")
                        .HasColumnType("nvarchar(max)");

                    b.HasKey("Id");

                    b.ToTable("Infos");
                });

            // Code is optional and has no index, so two currencies may share a code. ExchangeRate
            // keeps three places, so a rate of 3.14159 is stored as 3.142. Name is required but,
            // unlike most names here, not unique.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.Currency", b =>
                {
                    b.Property<System.Guid>("Id")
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

            // A commission points at one Account and one SalesInvoice, and both keys are indexed.
            // The relationship section below gives the two keys different delete rules. Deleting
            // the invoice removes its commissions, but an Account that still has commissions
            // cannot be deleted.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.CustomerCommissions.CustomerCommission", b =>
                {
                    b.Property<System.Guid>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<System.Guid>("AccountId");

                    b.Property<bool>("IsPaid");

                    b.Property<System.Guid>("SalesInvoiceId");

                    b.Property<decimal>("Value")
                        .HasColumnType("decimal(18, 3)");

                    b.HasKey("Id");

                    b.HasIndex("AccountId");

                    b.HasIndex("SalesInvoiceId");

                    b.ToTable("CustomerCommissions");
                });

            // AccountId is unique, so each Account backs at most one Customer. This unique index
            // is what enforces the one-to-one relationship below in the database. Number is unique
            // only together with Type, so the same Number may be used again under a different
            // Type.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.Customers.Customer", b =>
                {
                    b.Property<System.Guid>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<System.Guid>("AccountId");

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

                    b.Property<System.DateTime>("StartDate")
                        .HasColumnType("Date");

                    b.Property<byte>("Type");

                    b.HasKey("Id");

                    b.HasIndex("AccountId")
                        .IsUnique();

                    b.HasIndex("Number", "Type")
                        .IsUnique();

                    // The index on PhoneNumber, SecondPhoneNumber and IsCompletedData is not
                    // unique, so two customers may share a phone number. It serves lookups that
                    // start with PhoneNumber.
                    b.HasIndex("PhoneNumber", "SecondPhoneNumber", "IsCompletedData");

                    b.ToTable("Customers");
                });

            // Expense is linked one-to-one to an Account by the unique AccountId index.
            // Classification is a byte, so it holds values from 0 to 255.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.Expenses.Expense", b =>
                {
                    b.Property<System.Guid>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<System.Guid>("AccountId");

                    b.Property<byte>("Classification");

                    b.Property<bool>("IsDeleted");

                    b.HasKey("Id");

                    b.HasIndex("AccountId")
                        .IsUnique();

                    b.ToTable("Expenses");
                });

            // Name is optional, and its unique index is filtered to rows where Name is not null.
            // Without the filter, SQL Server would treat null as a value and allow only one
            // unnamed menu. With it, any number of menus may have no name, while named ones must
            // differ.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.FastMenus.FastMenu", b =>
                {
                    b.Property<System.Guid>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<string>("Name")
                        .HasMaxLength(255);

                    b.HasKey("Id");

                    b.HasIndex("Name")
                        .IsUnique()
                        .HasFilter("[Name] IS NOT NULL");

                    b.ToTable("FastMenus");
                });

            // FastMenuItem joins a FastMenu to an Item. The pair of keys is not unique, so the
            // same Item can be added to one menu twice. Deleting either the menu or the Item
            // deletes the joining row.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.FastMenusItems.FastMenuItem", b =>
                {
                    b.Property<System.Guid>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<System.Guid>("FastMenuId");

                    b.Property<System.Guid>("ItemId");

                    b.HasKey("Id");

                    b.HasIndex("FastMenuId");

                    b.HasIndex("ItemId");

                    b.ToTable("FastMenuItems");
                });

            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.Group", b =>
                {
                    b.Property<System.Guid>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasMaxLength(1000);

                    b.HasKey("Id");

                    b.HasIndex("Name")
                        .IsUnique();

                    b.ToTable("Groups");
                });

            // GroupPermission joins a Group to a Permission in the same way. No unique index
            // covers the pair, so a permission can be granted to a group more than once, and
            // deleting either side removes the link.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.GroupPermission", b =>
                {
                    b.Property<System.Guid>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<System.Guid>("GroupId");

                    b.Property<System.Guid>("PermissionId");

                    b.HasKey("Id");

                    b.HasIndex("GroupId");

                    b.HasIndex("PermissionId");

                    b.ToTable("GroupPermissions");
                });

            // Area is a float and maps to SQL Server real, a single-precision type with about
            // seven significant digits. A value such as 12345.678 may therefore come back slightly
            // different from what was written. Name is unique, RentValue keeps three places, and
            // PlaseId is a plain string with no relationship or index in this model.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.Inventory", b =>
                {
                    b.Property<System.Guid>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<float>("Area");

                    b.Property<bool>("IsDefault");

                    b.Property<bool>("IsDeleted");

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasMaxLength(1000);

                    b.Property<string>("PlaseId");

                    b.Property<decimal>("RentValue")
                        .HasColumnType("decimal(18, 3)");

                    b.Property<System.DateTime>("StartDate")
                        .HasColumnType("Date");

                    b.HasKey("Id");

                    b.HasIndex("Name")
                        .IsUnique();

                    b.ToTable("Inventories");
                });

            // Every decimal column of InventoryDetail keeps nine places, as AvailableQuantity does
            // after Up. Each row points at an Inventory, an Item and a PurchaseInvoicedetail, and
            // all three keys are indexed. ItemExpiryDate is nullable and indexed, so rows with no
            // expiry come first when the index is read in ascending order.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.InventoryDetails.InventoryDetail", b =>
                {
                    b.Property<System.Guid>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<decimal>("AvailableQuantity")
                        .HasColumnType("decimal(18, 9)");

                    b.Property<System.Guid>("InventoryId");

                    b.Property<DateTime?>("ItemExpiryDate");

                    b.Property<System.Guid>("ItemId");

                    b.Property<decimal>("PurchaseExpenses")
                        .HasColumnType("decimal(18, 9)");

                    b.Property<System.Guid>("PurchaseInvoicedetailId");

                    b.Property<decimal>("PurchaseOutReduction")
                        .HasColumnType("decimal(18, 9)");

                    b.Property<decimal>("PurchasePrice")
                        .HasColumnType("decimal(18, 9)");

                    // State is a byte stored as tinyint, so it holds values from 0 to 255; no
                    // constraint in this model narrows it further.
                    b.Property<byte>("State");

                    b.HasKey("Id");

                    b.HasIndex("InventoryId");

                    b.HasIndex("ItemExpiryDate");

                    b.HasIndex("ItemId");

                    b.HasIndex("PurchaseInvoicedetailId");

                    b.ToTable("InventoryDetails");
                });

            // Each InventoryMovementDetail belongs to one InventoryMovement and names one Item,
            // with its box and piece quantities stored side by side at nine places.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.InventoryMovementDetails.InventoryMovementDetail", b =>
                {
                    b.Property<System.Guid>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<System.Guid>("InventoryMovementId");

                    b.Property<System.Guid>("ItemId");

                    b.Property<decimal>("SizingBoxQuantity")
                        .HasColumnType("decimal(18, 9)");

                    b.Property<decimal>("SizingPieceQuantity")
                        .HasColumnType("decimal(18, 9)");

                    b.HasKey("Id");

                    b.HasIndex("InventoryMovementId");

                    b.HasIndex("ItemId");

                    b.ToTable("InventoryMovementDetails");
                });

            // An InventoryMovement names two inventories, FromInventoryId and ToInventoryId, and
            // the User who recorded it. Number is unique across all movements, and Date keeps no
            // time of day. Nothing in the model stops both inventory keys from naming the same
            // Inventory.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.InventoryMovements.InventoryMovement", b =>
                {
                    b.Property<System.Guid>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<System.DateTime>("Date")
                        .HasColumnType("Date");

                    b.Property<System.Guid>("FromInventoryId");

                    b.Property<string>("Note")
                        .HasMaxLength(1000);

                    b.Property<int>("Number");

                    b.Property<System.Guid>("ToInventoryId");

                    b.Property<System.Guid>("UserId");

                    b.HasKey("Id");

                    b.HasIndex("Date");

                    b.HasIndex("FromInventoryId");

                    b.HasIndex("Number")
                        .IsUnique();

                    b.HasIndex("ToInventoryId");

                    b.HasIndex("UserId");

                    // The table name is used exactly as written in every SQL statement for this
                    // entity. Changing the string without a migration that renames the table makes
                    // every query on movements target a table that does not exist.
                    b.ToTable("InventoryMovemens");
                });

            // Category forms a tree through the nullable ParentId. Name is unique across the whole
            // table, so a child category cannot share its name with any other category at any
            // level.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.ItemComponent.Category", b =>
                {
                    b.Property<System.Guid>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasMaxLength(100);

                    b.Property<System.Guid?>("ParentId");

                    b.HasKey("Id");

                    b.HasIndex("Name")
                        .IsUnique();

                    b.HasIndex("ParentId");

                    b.ToTable("Categories");
                });

            // ItemNumber and Name are each unique across items. Image is a byte array and maps to
            // varbinary(max), and Weightbox is a float stored as real. The non-unique index on
            // Country and Tariff serves lookups that filter on Country first.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.ItemComponent.Item", b =>
                {
                    b.Property<System.Guid>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<bool>("AlertInPurchase");

                    b.Property<bool>("AlertInSales");

                    b.Property<int>("BoxesBalaita");

                    b.Property<int>("Boxescontainer20");

                    b.Property<int>("Boxescontainer40");

                    b.Property<System.Guid>("CategoryId");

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

                    b.HasIndex("ItemNumber")
                        .IsUnique();

                    b.HasIndex("Name")
                        .IsUnique();

                    b.HasIndex("Country", "Tariff");

                    b.ToTable("Items");
                });

            // An ItemMeasureUnit pairs one Item with one MeasureUnit and holds a Price at three
            // places. Barcode has a plain index, so two rows may carry the same barcode. No unique
            // index covers the pair of ItemId and MeasureUnitId, so the same pair may appear more
            // than once.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.ItemComponent.ItemMeasureUnit", b =>
                {
                    b.Property<System.Guid>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<string>("Barcode")
                        .HasMaxLength(4000);

                    b.Property<System.Guid>("ItemId");

                    b.Property<System.Guid>("MeasureUnitId");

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

            // Each movement points at an ItemMeasureUnit rather than directly at an Item.
            // OperationNumber and TargetAccountName are plain values, not foreign keys, so no
            // other table checks them. The index on Date and ItemMovementType serves lookups by
            // date, alone or together with a type.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.ItemComponent.ItemMovements.ItemMovement", b =>
                {
                    b.Property<System.Guid>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<System.DateTime>("Date")
                        .HasColumnType("Date");

                    b.Property<System.Guid>("ItemMeasureUnitId");

                    b.Property<int>("ItemMovementType");

                    b.Property<int>("OperationNumber");

                    b.Property<decimal>("Quantity")
                        .HasColumnType("decimal(18, 9)");

                    b.Property<string>("TargetAccountName")
                        .HasMaxLength(1000);

                    b.HasKey("Id");

                    b.HasIndex("ItemMeasureUnitId");

                    b.HasIndex("Date", "ItemMovementType");

                    b.ToTable("ItemMovements");
                });

            // MeasureUnit names are required and unique, and the unique index rejects a second
            // unit with the same name.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.ItemComponent.MeasureUnit", b =>
                {
                    b.Property<System.Guid>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasMaxLength(255);

                    b.HasKey("Id");

                    b.HasIndex("Name")
                        .IsUnique();

                    b.ToTable("MeasureUnits");
                });

            // A damage detail names the Inventory, the ItemDamage it belongs to, and the Item. All
            // three keys are required and indexed, and the relationship section below makes all
            // three cascade on delete.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.ItemDamageDetails.ItemDamageDetail", b =>
                {
                    b.Property<System.Guid>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<System.Guid>("InventoryId");

                    b.Property<System.Guid>("ItemDamageId");

                    b.Property<System.Guid>("ItemId");

                    b.Property<decimal>("SizingBoxQuantity")
                        .HasColumnType("decimal(18, 9)");

                    b.Property<decimal>("SizingPieceQuantity")
                        .HasColumnType("decimal(18, 9)");

                    b.HasKey("Id");

                    b.HasIndex("InventoryId");

                    b.HasIndex("ItemDamageId");

                    b.HasIndex("ItemId");

                    b.ToTable("ItemDamageDetails");
                });

            // Number is unique across damages, and Date keeps only the day. TotalPrice keeps three
            // places while the detail quantities keep nine, so any total worked out from those
            // quantities is rounded to three places when it is saved.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.ItemDamages.ItemDamage", b =>
                {
                    b.Property<System.Guid>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<int>("DamageState");

                    b.Property<System.DateTime>("Date")
                        .HasColumnType("Date");

                    b.Property<string>("Note")
                        .HasMaxLength(1000);

                    b.Property<int>("Number");

                    b.Property<decimal>("TotalPrice")
                        .HasColumnType("decimal(18, 3)");

                    b.Property<System.Guid>("UserId");

                    b.HasKey("Id");

                    b.HasIndex("Number")
                        .IsUnique();

                    b.HasIndex("UserId");

                    b.ToTable("ItemDamages");
                });

            // ItemGroupItem joins an ItemGroup to an Item. As with the other join tables here, the
            // pair is not unique, and deleting either side removes the row.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.ItemGroupItems.ItemGroupItem", b =>
                {
                    b.Property<System.Guid>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<System.Guid>("ItemGroupId");

                    b.Property<System.Guid>("ItemId");

                    b.HasKey("Id");

                    b.HasIndex("ItemGroupId");

                    b.HasIndex("ItemId");

                    b.ToTable("ItemGroupItems");
                });

            // Name is optional, and its unique index is filtered to non-null names, so any number
            // of groups may have no name. Quantity and Sizelevel are plain ints with no
            // constraint.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.ItemGroups.ItemGroup", b =>
                {
                    b.Property<System.Guid>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<string>("Name")
                        .HasMaxLength(255);

                    b.Property<int>("Quantity");

                    b.Property<int>("Sizelevel");

                    b.HasKey("Id");

                    b.HasIndex("Name")
                        .IsUnique()
                        .HasFilter("[Name] IS NOT NULL");

                    b.ToTable("ItemGroups");
                });

            // CustomerId is unique, so each Customer has at most one Marketer. MarketingAreaId and
            // StreetId both point at Place rows, through two separate foreign keys that have
            // different delete rules below.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.Marketers.Marketer", b =>
                {
                    b.Property<System.Guid>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<string>("CardNumber")
                        .HasMaxLength(100);

                    b.Property<byte>("Classification");

                    b.Property<System.Guid>("CustomerId");

                    b.Property<System.Guid>("MarketingAreaId");

                    b.Property<string>("PassportNumber")
                        .HasMaxLength(100);

                    b.Property<System.Guid>("StreetId");

                    b.HasKey("Id");

                    b.HasIndex("CustomerId")
                        .IsUnique();

                    b.HasIndex("MarketingAreaId");

                    b.HasIndex("StreetId");

                    b.ToTable("Marketers");
                });

            // Market follows the same one-to-one rule as Marketer: CustomerId is unique, so a
            // Customer has at most one Market. StreetId points at a Place.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.Markets.Market", b =>
                {
                    b.Property<System.Guid>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<byte>("Classification");

                    b.Property<System.Guid>("CustomerId");

                    b.Property<string>("OwnerName")
                        .HasMaxLength(100);

                    b.Property<System.Guid>("StreetId");

                    b.HasKey("Id");

                    b.HasIndex("CustomerId")
                        .IsUnique();

                    b.HasIndex("StreetId");

                    b.ToTable("Markets");
                });

            // BankAccountNumber is required and unique over every row, including rows whose
            // IsDeleted flag is set. PaymentType is an int with no constraint. AccountId and
            // BankId are both required keys.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.PaymentMethod", b =>
                {
                    b.Property<System.Guid>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<System.Guid>("AccountId");

                    b.Property<string>("BankAccountNumber")
                        .IsRequired()
                        .HasMaxLength(1000);

                    b.Property<System.Guid>("BankId");

                    b.Property<bool>("IsDeleted");

                    b.Property<int>("PaymentType");

                    b.HasKey("Id");

                    b.HasIndex("AccountId");

                    b.HasIndex("BankAccountNumber")
                        .IsUnique();

                    b.HasIndex("BankId");

                    b.ToTable("PaymentMethods");
                });

            // Permission Name is optional and has no index, so two permissions may carry the same
            // name or none at all.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.Permission", b =>
                {
                    b.Property<System.Guid>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<string>("Name")
                        .HasMaxLength(255);

                    b.HasKey("Id");

                    b.ToTable("Permissions");
                });

            // Name is unique together with ParentId, and the index has no filter. SQL Server
            // treats nulls as equal in such an index, so two top-level places with the same Name
            // and a null ParentId are rejected. The same Name under two different parents is
            // allowed.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.Places.Place", b =>
                {
                    b.Property<System.Guid>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasMaxLength(1000);

                    b.Property<System.Guid?>("ParentId");

                    b.Property<int>("PlaceType");

                    b.HasKey("Id");

                    b.HasIndex("ParentId");

                    b.HasIndex("Name", "ParentId")
                        .IsUnique();

                    b.ToTable("Places");
                });

            // A PurchaseExpense links one Expense to one PurchaseInvoice with a Value at three
            // places. Both keys are required and indexed.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.PurchaseExpenses.PurchaseExpense", b =>
                {
                    b.Property<System.Guid>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<System.Guid>("ExpenseId");

                    b.Property<System.Guid>("PurchaseInvoiceId");

                    b.Property<decimal>("Value")
                        .HasColumnType("decimal(18, 3)");

                    b.HasKey("Id");

                    b.HasIndex("ExpenseId");

                    b.HasIndex("PurchaseInvoiceId");

                    b.ToTable("PurchaseExpenses");
                });

            // Date uses the datetime type rather than the datetime2 default used elsewhere, so its
            // time is stored in steps of about 3.33 milliseconds. ExpectedArravalDate,
            // ExpectedExitDate and SupplierInvoiceDate keep only the day. Every exchange rate and
            // total keeps three places.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.PurchaseInvoices.PurchaseInvoice", b =>
                {
                    b.Property<System.Guid>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<int>("Classification");

                    b.Property<System.Guid>("CurrencyId");

                    b.Property<System.DateTime>("Date")
                        .HasColumnType("datetime");

                    b.Property<decimal>("ExchangeRate")
                        .HasColumnType("decimal(18, 3)");

                    b.Property<System.DateTime>("ExpectedArravalDate")
                        .HasColumnType("Date");

                    b.Property<System.DateTime>("ExpectedExitDate")
                        .HasColumnType("Date");

                    b.Property<string>("ImagePath")
                        .HasMaxLength(1000);

                    b.Property<System.Guid>("InventoryId");

                    b.Property<bool>("IsCertified");

                    b.Property<bool>("IsDeleted");

                    // Month is a byte, so it holds values from 0 to 255, and Year is a separate
                    // int. Neither is checked against Date anywhere in this model.
                    b.Property<byte>("Month");

                    b.Property<decimal>("NewExchangeRate")
                        .HasColumnType("decimal(18, 3)");

                    b.Property<string>("Note")
                        .HasMaxLength(4000);

                    b.Property<int>("Number");

                    b.Property<decimal>("PaidValue")
                        .HasColumnType("decimal(18, 3)");

                    b.Property<System.Guid>("PaymentAccountId");

                    b.Property<int>("PolicyNumber");

                    b.Property<int>("Status");

                    b.Property<System.DateTime>("SupplierInvoiceDate")
                        .HasColumnType("Date");

                    b.Property<string>("SupplierInvoiceNumber")
                        .HasMaxLength(1000);

                    b.Property<System.Guid>("TargetAccountId");

                    b.Property<decimal>("Totel")
                        .HasColumnType("decimal(18, 3)");

                    b.Property<decimal>("TotelExpenses")
                        .HasColumnType("decimal(18, 3)");

                    b.Property<decimal>("TotelLiby")
                        .HasColumnType("decimal(18, 3)");

                    b.Property<decimal>("TotelReduction")
                        .HasColumnType("decimal(18, 3)");

                    b.Property<int>("Type");

                    b.Property<System.Guid>("UserId");

                    b.Property<int>("Year");

                    b.HasKey("Id");

                    b.HasIndex("CurrencyId");

                    b.HasIndex("InventoryId");

                    // Number is unique across all purchase invoices, whatever their Type or
                    // Status.
                    b.HasIndex("Number")
                        .IsUnique();

                    b.HasIndex("PaymentAccountId");

                    b.HasIndex("TargetAccountId");

                    b.HasIndex("UserId");

                    // The composite index orders rows by SupplierInvoiceNumber, then Date, then
                    // Status. It is not unique, so the same supplier invoice number may appear on
                    // several purchase invoices.
                    b.HasIndex("SupplierInvoiceNumber", "Date", "Status");

                    b.ToTable("PurchaseInvoices");
                });

            // Quantity keeps nine places, while Price, LibyPrice, Reduction and both totals keep
            // three. ExpiryDate is nullable and has no index. Each line belongs to one
            // PurchaseInvoice and names one ItemMeasureUnit.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.PurchaseInvoices.PurchaseInvoicedetail", b =>
                {
                    b.Property<System.Guid>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<DateTime?>("ExpiryDate");

                    b.Property<System.Guid>("ItemMeasureUnitId");

                    b.Property<decimal>("LibyPrice")
                        .HasColumnType("decimal(18, 3)");

                    b.Property<decimal>("Price")
                        .HasColumnType("decimal(18, 3)");

                    b.Property<System.Guid>("PurchaseInvoiceId");

                    b.Property<decimal>("Quantity")
                        .HasColumnType("decimal(18, 9)");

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

            // Each RecoveredPurchaseDetail belongs to one RecoveredPurchase and names an
            // ItemMeasureUnit, with Price at three places and Quantity at nine.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.RecoveredPurchaseDetails.RecoveredPurchaseDetail", b =>
                {
                    b.Property<System.Guid>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<System.Guid>("ItemMeasureUnitId");

                    b.Property<decimal>("Price")
                        .HasColumnType("decimal(18, 3)");

                    b.Property<decimal>("Quantity")
                        .HasColumnType("decimal(18, 9)");

                    b.Property<System.Guid>("RecoveredPurchaseId");

                    b.HasKey("Id");

                    b.HasIndex("ItemMeasureUnitId");

                    b.HasIndex("RecoveredPurchaseId");

                    b.ToTable("RecoveredPurchaseDetails");
                });

            // Date has no column type here, so it keeps the time of day as datetime2.
            // RecoveredSale.Date below, by contrast, keeps only the day. Number is unique, and
            // PurchaseInvoiceId ties the row to one purchase invoice.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.RecoveredPurchases.RecoveredPurchase", b =>
                {
                    b.Property<System.Guid>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<System.DateTime>("Date");

                    b.Property<int>("Number");

                    b.Property<System.Guid>("PurchaseInvoiceId");

                    b.Property<decimal>("Totel")
                        .HasColumnType("decimal(18, 3)");

                    b.Property<System.Guid>("UserId");

                    b.HasKey("Id");

                    b.HasIndex("Date");

                    b.HasIndex("Number")
                        .IsUnique();

                    b.HasIndex("PurchaseInvoiceId");

                    b.HasIndex("UserId");

                    b.ToTable("RecoveredPurchases");
                });

            // RecoveredSale mirrors RecoveredPurchase on the sales side. It points at a
            // SalesInvoice and a User, Number is unique, and Total keeps three places.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.RecoveredSales.RecoveredSale", b =>
                {
                    b.Property<System.Guid>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<System.DateTime>("Date")
                        .HasColumnType("Date");

                    b.Property<int>("Number");

                    b.Property<System.Guid>("SalesInvoiceId");

                    b.Property<decimal>("Total")
                        .HasColumnType("decimal(18, 3)");

                    b.Property<System.Guid>("UserId");

                    b.HasKey("Id");

                    b.HasIndex("Date");

                    b.HasIndex("Number")
                        .IsUnique();

                    b.HasIndex("SalesInvoiceId");

                    b.HasIndex("UserId");

                    b.ToTable("RecoveredSales");
                });

            // Price and TotalPrice set no column type, so they use the provider default of two
            // decimal places. Quantity uses the nine places of the sales quantities it is
            // returned against.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.RecoveredSales.RecoveredSaleDetail", b =>
                {
                    b.Property<System.Guid>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<System.Guid>("ItemMeasureUnitId");

                    b.Property<decimal>("Price");

                    b.Property<decimal>("Quantity")
                        .HasColumnType("decimal(18, 9)");

                    b.Property<System.Guid>("RecoveredSaleId");

                    b.Property<decimal>("TotalPrice");

                    b.HasKey("Id");

                    b.HasIndex("ItemMeasureUnitId");

                    b.HasIndex("RecoveredSaleId");

                    b.ToTable("RecoveredSaleDetails");
                });

            // A SalesDetailLocation links one SalesInvoiceDetail to one InventoryDetail, with
            // Quantity and RecoveredQuantity at nine places and an OrderNumber. As ToTable gives
            // it, its table name is singular, unlike most tables in this model.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.SalesInvoices.SalesDetailLocation", b =>
                {
                    b.Property<System.Guid>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<System.Guid>("InventoryDetailId");

                    b.Property<int>("OrderNumber");

                    b.Property<decimal>("Quantity")
                        .HasColumnType("decimal(18, 9)");

                    b.Property<decimal>("RecoveredQuantity")
                        .HasColumnType("decimal(18, 9)");

                    b.Property<System.Guid>("SalesDetailId");

                    b.HasKey("Id");

                    b.HasIndex("InventoryDetailId");

                    b.HasIndex("SalesDetailId");

                    b.ToTable("SalesDetailLocation");
                });

            // MarketerAccountId is the only optional account key on a sales invoice, while
            // PaymentAccountId and TargetAccountId are required. Number is unique across all sales
            // invoices. Date keeps a time of day, and the index on Date and TotalValue serves
            // lookups by date that also read the total.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.SalesInvoices.SalesInvoice", b =>
                {
                    b.Property<System.Guid>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<System.DateTime>("Date");

                    b.Property<System.Guid?>("MarketerAccountId");

                    b.Property<decimal>("NetValue")
                        .HasColumnType("decimal(18, 3)");

                    b.Property<string>("Note")
                        .HasMaxLength(500);

                    b.Property<int>("Number");

                    b.Property<decimal>("PaidValue")
                        .HasColumnType("decimal(18, 3)");

                    b.Property<System.Guid>("PaymentAccountId");

                    b.Property<System.Guid>("TargetAccountId");

                    b.Property<decimal>("TotalReduction")
                        .HasColumnType("decimal(18, 3)");

                    b.Property<decimal>("TotalValue")
                        .HasColumnType("decimal(18, 3)");

                    b.Property<int>("Type");

                    b.Property<System.Guid>("UserId");

                    b.HasKey("Id");

                    b.HasIndex("MarketerAccountId");

                    b.HasIndex("Number")
                        .IsUnique();

                    b.HasIndex("PaymentAccountId");

                    b.HasIndex("TargetAccountId");

                    b.HasIndex("UserId");

                    b.HasIndex("Date", "TotalValue");

                    b.ToTable("SalesInvoices");
                });

            // Quantity keeps nine places, while Price, Reduction, NetValue and TotalPrice keep
            // three. Any value computed from both and stored in a three-place column is rounded.
            // For example, 0.333333333 × 1.500 = 0.4999999995 is stored as 0.500.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.SalesInvoices.SalesInvoiceDetail", b =>
                {
                    b.Property<System.Guid>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<decimal>("InvoicePercentageReduction")
                        .HasColumnType("decimal(18, 3)");

                    b.Property<System.Guid>("ItemMeasureUnitId");

                    b.Property<decimal>("NetValue")
                        .HasColumnType("decimal(18, 3)");

                    b.Property<decimal>("Price")
                        .HasColumnType("decimal(18, 3)");

                    b.Property<decimal>("Quantity")
                        .HasColumnType("decimal(18, 9)");

                    b.Property<decimal>("Reduction")
                        .HasColumnType("decimal(18, 3)");

                    b.Property<System.Guid>("SalesInvoiceId");

                    b.Property<decimal>("TotalPrice")
                        .HasColumnType("decimal(18, 3)");

                    b.HasKey("Id");

                    b.HasIndex("ItemMeasureUnitId");

                    b.HasIndex("SalesInvoiceId");

                    b.ToTable("SalesInvoiceDetails");
                });

            // EndDate is nullable. A session without an EndDate still enters the index on
            // StartDate and EndDate, which serves searches by start time. InitialValue keeps three
            // places.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.Sessions.Session", b =>
                {
                    b.Property<System.Guid>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<DateTime?>("EndDate");

                    b.Property<decimal>("InitialValue")
                        .HasColumnType("decimal(18, 3)");

                    b.Property<bool>("IsTransfer");

                    b.Property<System.DateTime>("StartDate");

                    b.Property<System.Guid>("UserId");

                    b.HasKey("Id");

                    b.HasIndex("UserId");

                    b.HasIndex("StartDate", "EndDate");

                    b.ToTable("Sessions");
                });

            // Each SessionDetail belongs to one Session and names a payment Account, with an
            // OperationType and a Value at three places.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.Sessions.SessionDetail", b =>
                {
                    b.Property<System.Guid>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<System.DateTime>("Date");

                    b.Property<int>("OperationType");

                    b.Property<System.Guid>("PaymentAccountId");

                    b.Property<System.Guid>("SessionId");

                    b.Property<decimal>("Value")
                        .HasColumnType("decimal(18, 3)");

                    b.HasKey("Id");

                    b.HasIndex("PaymentAccountId");

                    b.HasIndex("SessionId");

                    b.ToTable("SessionDetails");
                });

            // ItemName is stored text, not a key to Item. Renaming an item does not change rows
            // that already hold its old name.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.ShortcomingDetails.ShortcomingDetail", b =>
                {
                    b.Property<System.Guid>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<string>("ItemName")
                        .HasMaxLength(255);

                    b.Property<System.Guid>("ShortcomingId");

                    b.HasKey("Id");

                    b.HasIndex("ShortcomingId");

                    b.ToTable("ShortcomingDetails");
                });

            // Date keeps only the day and is unique, so at most one Shortcoming can exist for each
            // day. Adding a second one for the same day fails, whatever time was passed in.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.Shortcomings.Shortcoming", b =>
                {
                    b.Property<System.Guid>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<System.DateTime>("Date")
                        .HasColumnType("Date");

                    b.HasKey("Id");

                    b.HasIndex("Date")
                        .IsUnique();

                    b.ToTable("Shortcomings");
                });

            // AccountId and Number are each unique, so one Account backs at most one Supplier.
            // StreetId is required, and the navigation named Place below links it to a Place.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.Supplier", b =>
                {
                    b.Property<System.Guid>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<System.Guid>("AccountId");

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

                    b.Property<System.Guid>("StreetId");

                    b.HasKey("Id");

                    b.HasIndex("AccountId")
                        .IsUnique();

                    b.HasIndex("Number")
                        .IsUnique();

                    b.HasIndex("StreetId");

                    b.ToTable("Suppliers");
                });

            // Treasury is linked one-to-one to an Account by the unique AccountId index.
            // IsAvailable and IsDelete are plain flags.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.Treasuries.Treasury", b =>
                {
                    b.Property<System.Guid>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<System.Guid>("AccountId");

                    b.Property<bool>("IsAvailable");

                    b.Property<bool>("IsDelete");

                    b.HasKey("Id");

                    b.HasIndex("AccountId")
                        .IsUnique();

                    b.ToTable("Treasuries");
                });

            // Name is required and unique across users. GroupId is required, so every user belongs
            // to exactly one Group.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.User", b =>
                {
                    b.Property<System.Guid>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<System.Guid>("GroupId");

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

            // Description is nvarchar(max), and ProcessType is a byte. The index on Date and
            // ProcessType serves lookups by date, alone or together with a process type.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.UserLogs.UserLog", b =>
                {
                    b.Property<System.Guid>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<System.DateTime>("Date");

                    b.Property<string>("Description")
                        .HasColumnType("nvarchar(max)");

                    b.Property<byte>("ProcessType");

                    b.Property<System.Guid>("UserId");

                    b.HasKey("Id");

                    b.HasIndex("UserId");

                    b.HasIndex("Date", "ProcessType");

                    b.ToTable("UserLogs");
                });

            // Number is unique only together with Type, so each Type keeps its own numbering.
            // BankId is optional, and every money column keeps three places.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.Vouchers.Voucher", b =>
                {
                    b.Property<System.Guid>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<decimal>("Balance")
                        .HasColumnType("decimal(18, 3)");

                    b.Property<System.Guid?>("BankId");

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

                    b.Property<System.Guid>("PaymentAccountId");

                    b.Property<System.Guid>("TargetAccountId");

                    b.Property<byte>("Type");

                    b.Property<System.Guid>("UserId");

                    b.Property<decimal>("Value")
                        .HasColumnType("decimal(18, 3)");

                    b.HasKey("Id");

                    b.HasIndex("BankId");

                    // Date keeps its time of day and has an index of its own, apart from the
                    // unique index on Number and Type.
                    b.HasIndex("Date");

                    b.HasIndex("PaymentAccountId");

                    b.HasIndex("TargetAccountId");

                    b.HasIndex("UserId");

                    b.HasIndex("Number", "Type")
                        .IsUnique();

                    b.ToTable("Vouchers");
                });

            // This second pass adds the relationships. Calling Entity with a name already used
            // returns the same entity, so properties and relationships can be declared separately.
            // Cascade means deleting a principal row also deletes its dependents. Restrict means
            // the database refuses the delete while any dependent still refers to the row.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.AccountingComponent.BonodAccount.Account", b =>
                {
                    b.HasOne("IxdaLor.ERP.Core.Domains.AccountingComponent.BonodAccount.AccountsTree", "AccountsTree")
                        .WithMany("Accounts")
                        .HasForeignKey("AccountsTreeId")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.AccountingComponent.BonodAccount.AccountDetail", b =>
                {
                    // Deleting an Account deletes its AccountDetails. Because AccountsTree
                    // cascades to Account above, deleting a tree node also removes the details of
                    // every account under it.
                    b.HasOne("IxdaLor.ERP.Core.Domains.AccountingComponent.BonodAccount.Account", "Account")
                        .WithMany("AccountDetails")
                        .HasForeignKey("AccountId")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.AccountingComponent.BonodAccount.AccountsTree", b =>
                {
                    // No delete rule is given for this optional self-reference, so the Entity
                    // Framework Core default applies. Tracked children get a null ParentId when
                    // their parent is deleted. The database itself refuses to delete a parent that
                    // still has children.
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

                    // Deleting an Account also deletes every ClaimsMenuDetail that names it as
                    // SupplierAccount, even though the ClaimsMenu those details belong to remains.
                    b.HasOne("IxdaLor.ERP.Core.Domains.AccountingComponent.BonodAccount.Account", "SupplierAccount")
                        .WithMany("ClaimsMenuDetails")
                        .HasForeignKey("SupplierAccountId")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.CustomerCommissions.CustomerCommission", b =>
                {
                    // Restrict stops an Account from being deleted while any commission points at
                    // it. This also blocks the cascade from AccountsTree: deleting a tree node
                    // cascades to its Accounts, and the delete fails if one of them has a
                    // commission.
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
                    // WithOne together with the unique AccountId index makes this one-to-one.
                    // Deleting the Account deletes its Customer, and that in turn deletes the
                    // Customer's Marketer and Market.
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

            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.FastMenusItems.FastMenuItem", b =>
                {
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
                    // Deleting an Inventory or an Item deletes the InventoryDetails under it.
                    // Through the cascade further below, those deletes also remove every
                    // SalesDetailLocation that points at the removed detail.
                    b.HasOne("IxdaLor.ERP.Core.Domains.Inventory", "Inventory")
                        .WithMany("InventoryDetails")
                        .HasForeignKey("InventoryId")
                        .OnDelete(DeleteBehavior.Cascade);

                    b.HasOne("IxdaLor.ERP.Core.Domains.ItemComponent.Item", "Item")
                        .WithMany("InventoryDetails")
                        .HasForeignKey("ItemId")
                        .OnDelete(DeleteBehavior.Cascade);

                    // Restrict means a PurchaseInvoicedetail that has InventoryDetails cannot be
                    // deleted. A PurchaseInvoice cascades to its lines, so deleting an invoice
                    // fails when any of its lines has an InventoryDetail.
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
                    // Both keys from InventoryMovement to Inventory are Restrict, so an Inventory
                    // named on any movement cannot be deleted. Making either key Cascade would
                    // give SQL Server two cascade paths from Inventories to InventoryMovemens,
                    // which it rejects when the key is created.
                    b.HasOne("IxdaLor.ERP.Core.Domains.Inventory", "FromInventory")
                        .WithMany("FromInventoryMovements")
                        .HasForeignKey("FromInventoryId")
                        .OnDelete(DeleteBehavior.Restrict);

                    b.HasOne("IxdaLor.ERP.Core.Domains.Inventory", "ToInventory")
                        .WithMany("ToInventoryMovements")
                        .HasForeignKey("ToInventoryId")
                        .OnDelete(DeleteBehavior.Restrict);

                    // Deleting a User deletes the movements they recorded and, through the cascade
                    // above, the details of those movements.
                    b.HasOne("IxdaLor.ERP.Core.Domains.User", "User")
                        .WithMany("InventoryMovements")
                        .HasForeignKey("UserId")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.ItemComponent.Category", b =>
                {
                    // As with AccountsTree, this optional self-reference uses the default rule.
                    // The database refuses to delete a Category that still has children, and
                    // tracked children have their ParentId set to null.
                    b.HasOne("IxdaLor.ERP.Core.Domains.ItemComponent.Category", "Parent")
                        .WithMany("categories")
                        .HasForeignKey("ParentId");
                });

            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.ItemComponent.Item", b =>
                {
                    // Deleting a Category deletes its Items, and through them everything that
                    // cascades from Item, such as measure units, inventory details and menu
                    // entries.
                    b.HasOne("IxdaLor.ERP.Core.Domains.ItemComponent.Category", "Category")
                        .WithMany("Items")
                        .HasForeignKey("CategoryId")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.ItemComponent.ItemMeasureUnit", b =>
                {
                    // Deleting an Item cascades to its ItemMeasureUnits. From each of those, the
                    // delete reaches the ItemMovements, purchase, recovered and sales lines that
                    // name it. It stops with an error where a Restrict further down holds a row,
                    // such as a SalesDetailLocation pointing at a sales line.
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
                    // Deleting an ItemMeasureUnit deletes its ItemMovements, so the movement
                    // history of a measure unit does not outlive the unit.
                    b.HasOne("IxdaLor.ERP.Core.Domains.ItemComponent.ItemMeasureUnit", "ItemMeasureUnit")
                        .WithMany("ItemMovements")
                        .HasForeignKey("ItemMeasureUnitId")
                        .OnDelete(DeleteBehavior.Cascade);
                });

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

            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.ItemDamages.ItemDamage", b =>
                {
                    b.HasOne("IxdaLor.ERP.Core.Domains.User", "User")
                        .WithMany("ItemDamages")
                        .HasForeignKey("UserId")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.ItemGroupItems.ItemGroupItem", b =>
                {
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
                    b.HasOne("IxdaLor.ERP.Core.Domains.Customers.Customer", "Customer")
                        .WithOne("Marketer")
                        .HasForeignKey("IxdaLor.ERP.Core.Domains.Marketers.Marketer", "CustomerId")
                        .OnDelete(DeleteBehavior.Cascade);

                    // MarketingArea is Restrict while Street is Cascade, although both point at
                    // Place. Two cascading keys from Places to Marketers would form two cascade
                    // paths, which SQL Server rejects. As set, a Place used as a marketing area
                    // cannot be deleted.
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
                    // Place uses the same default rule for its optional parent. A Place with
                    // children cannot be deleted directly in the database.
                    b.HasOne("IxdaLor.ERP.Core.Domains.Places.Place", "Parent")
                        .WithMany("Childrens")
                        .HasForeignKey("ParentId");
                });

            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.PurchaseExpenses.PurchaseExpense", b =>
                {
                    // An Expense used on any purchase cannot be deleted, while deleting the
                    // PurchaseInvoice removes its PurchaseExpenses. Expense itself cascades from
                    // its Account, so deleting that Account also fails while the Expense still has
                    // purchase rows.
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
                    // Deleting a Currency or an Inventory deletes every purchase invoice that uses
                    // it. The delete then continues to the invoice lines, expenses and recovered
                    // purchases, unless a Restrict below holds one of them.
                    b.HasOne("IxdaLor.ERP.Core.Domains.Currency", "Currency")
                        .WithMany("PurchaseInvoice")
                        .HasForeignKey("CurrencyId")
                        .OnDelete(DeleteBehavior.Cascade);

                    b.HasOne("IxdaLor.ERP.Core.Domains.Inventory", "Inventory")
                        .WithMany("PurchaseInvoice")
                        .HasForeignKey("InventoryId")
                        .OnDelete(DeleteBehavior.Cascade);

                    // PaymentAccount is Restrict and TargetAccount is Cascade, although both point
                    // at Account. Deleting an Account removes the purchases that target it, but
                    // the delete fails while any purchase pays through it. Two cascading keys from
                    // Accounts to PurchaseInvoices would give SQL Server two cascade paths, which
                    // it rejects.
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
                    b.HasOne("IxdaLor.ERP.Core.Domains.ItemComponent.ItemMeasureUnit", "ItemMeasureUnit")
                        .WithMany("PurchaseInvoicedetail")
                        .HasForeignKey("ItemMeasureUnitId")
                        .OnDelete(DeleteBehavior.Cascade);

                    // Deleting a PurchaseInvoice deletes its lines. This is the step that then
                    // meets the Restrict key from InventoryDetail described above.
                    b.HasOne("IxdaLor.ERP.Core.Domains.PurchaseInvoices.PurchaseInvoice", "PurchaseInvoice")
                        .WithMany("PurchaseInvoicedetails")
                        .HasForeignKey("PurchaseInvoiceId")
                        .OnDelete(DeleteBehavior.Cascade);
                });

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

            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.RecoveredPurchases.RecoveredPurchase", b =>
                {
                    b.HasOne("IxdaLor.ERP.Core.Domains.PurchaseInvoices.PurchaseInvoice", "PurchaseInvoice")
                        .WithMany("RecoveredPurchases")
                        .HasForeignKey("PurchaseInvoiceId")
                        .OnDelete(DeleteBehavior.Cascade);

                    // Restrict here means a User named on any RecoveredPurchase cannot be deleted,
                    // even though most other rows tied to a User cascade.
                    b.HasOne("IxdaLor.ERP.Core.Domains.User", "User")
                        .WithMany("RecoveredPurchases")
                        .HasForeignKey("UserId")
                        .OnDelete(DeleteBehavior.Restrict);
                });

            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.RecoveredSales.RecoveredSale", b =>
                {
                    // Deleting a SalesInvoice deletes its RecoveredSales, and from them their
                    // RecoveredSaleDetails.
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
                    // Deleting an InventoryDetail deletes every SalesDetailLocation that points at
                    // it.
                    b.HasOne("IxdaLor.ERP.Core.Domains.InventoryDetails.InventoryDetail", "InventoryDetail")
                        .WithMany("SalesDetailLocations")
                        .HasForeignKey("InventoryDetailId")
                        .OnDelete(DeleteBehavior.Cascade);

                    // Restrict means a SalesInvoiceDetail cannot be deleted while any
                    // SalesDetailLocation points at it, so those location rows have to go first.
                    b.HasOne("IxdaLor.ERP.Core.Domains.SalesInvoices.SalesInvoiceDetail", "SalesDetail")
                        .WithMany("SalesDetailLocations")
                        .HasForeignKey("SalesDetailId")
                        .OnDelete(DeleteBehavior.Restrict);
                });

            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.SalesInvoices.SalesInvoice", b =>
                {
                    // Although MarketerAccountId is optional, Restrict is set explicitly rather
                    // than the default. The database refuses to delete an Account used as marketer
                    // on any invoice, instead of clearing the key.
                    b.HasOne("IxdaLor.ERP.Core.Domains.AccountingComponent.BonodAccount.Account", "MarketerAccount")
                        .WithMany("MarketerAccountSales")
                        .HasForeignKey("MarketerAccountId")
                        .OnDelete(DeleteBehavior.Restrict);

                    b.HasOne("IxdaLor.ERP.Core.Domains.AccountingComponent.BonodAccount.Account", "PaymentAccount")
                        .WithMany("PaymentAccountSales")
                        .HasForeignKey("PaymentAccountId")
                        .OnDelete(DeleteBehavior.Restrict);

                    // As with purchases, only TargetAccount cascades. Deleting an Account removes
                    // the sales that target it, while PaymentAccount and MarketerAccount hold the
                    // delete back.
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

                    // Deleting a SalesInvoice cascades to its SalesInvoiceDetails. Each detail
                    // that still has a SalesDetailLocation is held by the Restrict key above, so
                    // the invoice delete fails until those location rows are removed.
                    b.HasOne("IxdaLor.ERP.Core.Domains.SalesInvoices.SalesInvoice", "SalesInvoice")
                        .WithMany("SalesInvoiceDetails")
                        .HasForeignKey("SalesInvoiceId")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.Sessions.Session", b =>
                {
                    b.HasOne("IxdaLor.ERP.Core.Domains.User", "User")
                        .WithMany("Sessions")
                        .HasForeignKey("UserId")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.Sessions.SessionDetail", b =>
                {
                    // Deleting an Account deletes every SessionDetail that names it as
                    // PaymentAccount, and deleting a Session deletes all of its details.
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
                    b.HasOne("IxdaLor.ERP.Core.Domains.Shortcomings.Shortcoming", "Shortcoming")
                        .WithMany("ShortcomingDetails")
                        .HasForeignKey("ShortcomingId")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.Supplier", b =>
                {
                    b.HasOne("IxdaLor.ERP.Core.Domains.AccountingComponent.BonodAccount.Account", "Account")
                        .WithOne("Supplier")
                        .HasForeignKey("IxdaLor.ERP.Core.Domains.Supplier", "AccountId")
                        .OnDelete(DeleteBehavior.Cascade);

                    // The navigation is named Place, but its foreign key is StreetId. Deleting
                    // that Place deletes the Supplier, and through the Supplier's Account link
                    // nothing more, since the Account is the principal there.
                    b.HasOne("IxdaLor.ERP.Core.Domains.Places.Place", "Place")
                        .WithMany("Suppliers")
                        .HasForeignKey("StreetId")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.Treasuries.Treasury", b =>
                {
                    b.HasOne("IxdaLor.ERP.Core.Domains.AccountingComponent.BonodAccount.Account", "Account")
                        .WithOne("Treasury")
                        .HasForeignKey("IxdaLor.ERP.Core.Domains.Treasuries.Treasury", "AccountId")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.User", b =>
                {
                    // Deleting a Group cascades to its Users. Each User then cascades to sessions,
                    // logs, vouchers, sales and purchase invoices, damages and movements. A User
                    // named on a RecoveredPurchase or RecoveredSale is held by Restrict, so the
                    // group delete then fails.
                    b.HasOne("IxdaLor.ERP.Core.Domains.Group", "Group")
                        .WithMany("Users")
                        .HasForeignKey("GroupId")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.UserLogs.UserLog", b =>
                {
                    b.HasOne("IxdaLor.ERP.Core.Domains.User", "User")
                        .WithMany("UserLogs")
                        .HasForeignKey("UserId")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.Vouchers.Voucher", b =>
                {
                    // BankId is optional and no delete rule is given, so the default applies. The
                    // database refuses to delete a Bank that vouchers still name, and tracked
                    // vouchers have their BankId set to null.
                    b.HasOne("IxdaLor.ERP.Core.Domains.Bank", "Bank")
                        .WithMany("Vouchers")
                        .HasForeignKey("BankId");

                    // PaymentAccount is Restrict and TargetAccount is Cascade, the same split as
                    // on invoices. An Account cannot be deleted while any voucher pays through it,
                    // and deleting it removes the vouchers that target it.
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
