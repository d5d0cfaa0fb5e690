/*
 * Adds a required integer Number column to the Users table and records the whole database model as
 * it stands after that change. Entity Framework Core runs Up when the database moves forward and
 * Down when it is rolled back, so Down must undo exactly what Up adds. BuildTargetModel never
 * touches the database. The migrations tooling reads it as the snapshot this migration leaves
 * behind and compares it with the entity classes when the next migration is generated. Its first
 * pass declares each entity's columns, key, indexes and table, and its second pass declares the
 * foreign keys and, where one is set, their delete behaviour.
 */
using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Microsoft.EntityFrameworkCore.Migrations;
namespace IxdaLor.ERP.Infrastructure.Migrations
{
	/// <summary>
	/// Binds this migration to ERPDbContext, so the migrations tooling lists, applies and reverts
	/// it only for that context and treats the snapshot below as that context's model.
	/// </summary>
	[DbContext(typeof(ERPDbContext))]
	[Migration("20210913093634_AddNumberToUser")]
	public class AddNumberToUser : Migration
	{
		/// <summary>
		/// Runs when the database is updated to this migration or past it, and only while the
		/// history table does not already list this migration.
		/// </summary>
		protected override void Up(MigrationBuilder migrationBuilder)
		{
			// The positional arguments after the column and table names leave the store type and
			// schema unset, set nullable to false and give a default value of 0. The column
			// therefore becomes int NOT NULL, and each row already in Users receives 0. Without
			// that default, adding a NOT NULL column to a table that already holds rows would
			// fail. The eight trailing nulls leave the remaining column options unset. No unique
			// index is declared on Number, so all existing users share the value 0 after this
			// runs.
			migrationBuilder.AddColumn<int>("Number", "Users", (string)null, null, null, false, null, false, 0, null, null, null, null, null, null, null, null);
		}

		/// <summary>
		/// Runs when the database is rolled back to a migration before this one. It must remove
		/// exactly what Up added, so that a later Up starts again from the same schema.
		/// </summary>
		protected override void Down(MigrationBuilder migrationBuilder)
		{
			// The null schema argument targets the same default schema that Up used. Every stored
			// Number is discarded here, and running Up again recreates the column with 0 in each
			// row, not with the values that were dropped.
			migrationBuilder.DropColumn("Number", "Users", (string)null);
		}

		/// <summary>
		/// Describes the model as it stands once this migration is applied. Entity types are named
		/// by strings rather than CLR types, so the snapshot does not follow later changes to those
		/// classes. Editing it by hand changes what the next generated migration assumes the
		/// database already holds, and that migration would then add or drop columns to match.
		/// </summary>
		protected override void BuildTargetModel(ModelBuilder modelBuilder)
		{
			// ProductVersion records the tooling that produced this snapshot. MaxIdentifierLength
			// of 128 is the SQL Server limit on names, so generated names for keys, indexes and
			// constraints are shortened to fit. The IdentityColumn strategy only affects integer
			// keys generated on add. Every key below is a Guid apart from the string key of Info,
			// so none of them becomes an identity column.
			modelBuilder.HasAnnotation("ProductVersion", "2.2.6-servicing-10079").HasAnnotation("Relational:MaxIdentifierLength", 128).HasAnnotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn);
			// Account rows carry a required AccountsTreeId. The foreign key that ties it to
			// AccountsTrees with cascade delete is declared in the second pass further down.
			modelBuilder.Entity("IxdaLor.ERP.Core.Domains.AccountingComponent.BonodAccount.Account", delegate (EntityTypeBuilder b)
			{
				// ValueGeneratedOnAdd on a Guid key lets EF Core create the Id on the client when
				// an entity is added without one of its own. Every Guid-keyed entity in this
				// snapshot uses the same setting.
				b.Property<Guid>("Id").ValueGeneratedOnAdd();
				b.Property<Guid>("AccountsTreeId");
				// decimal(18, 3) keeps 18 digits in all, 3 of them after the point. The largest
				// Balance is therefore 999999999999999.999, and 10.5 is stored as 10.500; any
				// further decimal digits are not kept. Every amount below that is declared with
				// this column type has the same range.
				b.Property<decimal>("Balance").HasColumnType("decimal(18, 3)");
				b.Property<bool>("IsActive");
				// IsRequired makes Name NOT NULL, and HasMaxLength(1000) maps it to
				// nvarchar(1000). A string property without IsRequired, such as Note further down,
				// maps to a nullable column.
				b.Property<string>("Name").IsRequired().HasMaxLength(1000);
				b.Property<string>("Number").IsRequired().HasMaxLength(255);
				// The Date column type keeps only the calendar day, so any time of day on
				// RegisterDate is dropped when saved and reads back as midnight.
				b.Property<DateTime>("RegisterDate").HasColumnType("Date");
				// A byte maps to tinyint, so Type holds only values from 0 to 255. The same range
				// applies to every byte property below, such as Classification, State, Month and
				// ProcessType.
				b.Property<byte>("Type");
				b.HasKey(new string[] { "Id" });
				// Each HasIndex on a foreign key column records the non-unique index that EF Core
				// creates for that key, so rows can be found by their parent through the index.
				b.HasIndex(new string[] { "AccountsTreeId" });
				b.ToTable("Accounts");
			});
			// AccountDetail rows are entries against one Account. Debtor, Creditor and Balance use
			// the same three-place precision as Account.Balance.
			modelBuilder.Entity("IxdaLor.ERP.Core.Domains.AccountingComponent.BonodAccount.AccountDetail", delegate (EntityTypeBuilder b)
			{
				b.Property<Guid>("Id").ValueGeneratedOnAdd();
				b.Property<Guid>("AccountId");
				b.Property<decimal>("Balance").HasColumnType("decimal(18, 3)");
				b.Property<decimal>("Creditor").HasColumnType("decimal(18, 3)");
				// Date has no column type, so SQL Server stores it as datetime2 and keeps the time
				// of day, unlike Date-typed columns such as Account.RegisterDate.
				b.Property<DateTime>("Date");
				b.Property<decimal>("Debtor").HasColumnType("decimal(18, 3)");
				b.Property<string>("Note").HasMaxLength(500);
				// int? yields a nullable column, so OperationNumber may be absent. OperationType
				// is a plain int, so it is NOT NULL and holds 0 when the entity never set it.
				b.Property<int?>("OperationNumber");
				b.Property<int>("OperationType");
				b.HasKey(new string[] { "Id" });
				b.HasIndex(new string[] { "AccountId" });
				b.ToTable("AccountDetails");
			});
			// AccountsTree rows form a hierarchy through the nullable ParentId, which refers back
			// to this same table. A row whose ParentId is null is a root.
			modelBuilder.Entity("IxdaLor.ERP.Core.Domains.AccountingComponent.BonodAccount.AccountsTree", delegate (EntityTypeBuilder b)
			{
				b.Property<Guid>("Id").ValueGeneratedOnAdd();
				b.Property<bool>("CanDelete");
				b.Property<bool>("CanUserAddAccount");
				b.Property<int>("Level");
				b.Property<string>("Name").IsRequired().HasMaxLength(1000);
				b.Property<int>("Nature");
				b.Property<string>("Number").IsRequired().HasMaxLength(255);
				b.Property<Guid?>("ParentId");
				b.HasKey(new string[] { "Id" });
				b.HasIndex(new string[] { "ParentId" });
				b.ToTable("AccountsTrees");
			});
			modelBuilder.Entity("IxdaLor.ERP.Core.Domains.Bank", delegate (EntityTypeBuilder b)
			{
				b.Property<Guid>("Id").ValueGeneratedOnAdd();
				b.Property<bool>("IsDeleted");
				b.Property<string>("Name").HasMaxLength(100);
				b.HasKey(new string[] { "Id" });
				b.ToTable("Banks");
			});
			// ClaimsMenuDetail ties one ClaimsMenu to one supplier Account with a Value and a
			// Status flag. Both keys are required Guids, and both links cascade on delete, as
			// declared in the second pass.
			modelBuilder.Entity("IxdaLor.ERP.Core.Domains.ClaimsMenuDetails.ClaimsMenuDetail", delegate (EntityTypeBuilder b)
			{
				b.Property<Guid>("Id").ValueGeneratedOnAdd();
				b.Property<Guid>("ClaimsMenuId");
				b.Property<int>("Number");
				b.Property<bool>("Status");
				b.Property<Guid>("SupplierAccountId");
				b.Property<decimal>("Value").HasColumnType("decimal(18, 3)");
				b.HasKey(new string[] { "Id" });
				b.HasIndex(new string[] { "ClaimsMenuId" });
				b.HasIndex(new string[] { "SupplierAccountId" });
				b.ToTable("ClaimsMenuDetails");
			});
			modelBuilder.Entity("IxdaLor.ERP.Core.Domains.ClaimsMenus.ClaimsMenu", delegate (EntityTypeBuilder b)
			{
				b.Property<Guid>("Id").ValueGeneratedOnAdd();
				b.Property<DateTime>("Date");
				// TimeSpan maps to the SQL Server time type, which only holds values within a
				// single day. FromHour and ToHour must each stay below 24 hours, or the save
				// fails.
				b.Property<TimeSpan>("FromHour");
				b.Property<int>("Number");
				b.Property<TimeSpan>("ToHour");
				b.Property<decimal>("Value").HasColumnType("decimal(18, 3)");
				b.HasKey(new string[] { "Id" });
				b.ToTable("ClaimsMenus");
			});
			modelBuilder.Entity("IxdaLor.ERP.Core.Domains.CompanyInfos.Info", delegate (EntityTypeBuilder b)
			{
				// Info is the only entity keyed by a string rather than a Guid. As a key with no
				// max length, Id maps to nvarchar(450), the length the SQL Server provider gives
				// indexed strings. Value is nvarchar(max) through its explicit column type.
				b.Property<string>("Id").ValueGeneratedOnAdd();
				b.Property<string>("Value").HasColumnType("nvarchar(max)");
				b.HasKey(new string[] { "Id" });
				b.ToTable("Infos");
			});
			modelBuilder.Entity("IxdaLor.ERP.Core.Domains.Currency", delegate (EntityTypeBuilder b)
			{
				b.Property<Guid>("Id").ValueGeneratedOnAdd();
				b.Property<string>("Code").HasMaxLength(255);
				// ExchangeRate keeps three decimal places like the money columns, so a rate
				// entered as 3.14159 is stored with only three digits after the point.
				b.Property<decimal>("ExchangeRate").HasColumnType("decimal(18, 3)");
				b.Property<bool>("IsEditable");
				b.Property<string>("Name").IsRequired().HasMaxLength(1000);
				b.HasKey(new string[] { "Id" });
				b.ToTable("Currencies");
			});
			// A CustomerCommission carries a Value and an IsPaid flag and refers to both an
			// Account and a SalesInvoice. The second pass gives these two links different delete
			// behaviour.
			modelBuilder.Entity("IxdaLor.ERP.Core.Domains.CustomerCommissions.CustomerCommission", delegate (EntityTypeBuilder b)
			{
				b.Property<Guid>("Id").ValueGeneratedOnAdd();
				b.Property<Guid>("AccountId");
				b.Property<bool>("IsPaid");
				b.Property<Guid>("SalesInvoiceId");
				b.Property<decimal>("Value").HasColumnType("decimal(18, 3)");
				b.HasKey(new string[] { "Id" });
				b.HasIndex(new string[] { "AccountId" });
				b.HasIndex(new string[] { "SalesInvoiceId" });
				b.ToTable("CustomerCommissions");
			});
			modelBuilder.Entity("IxdaLor.ERP.Core.Domains.Customers.Customer", delegate (EntityTypeBuilder b)
			{
				b.Property<Guid>("Id").ValueGeneratedOnAdd();
				b.Property<Guid>("AccountId");
				// AllowedValue and MaximumPaymentPeriod are NOT NULL value columns, so a customer
				// saved without setting them holds 0 in both.
				b.Property<decimal>("AllowedValue").HasColumnType("decimal(18, 3)");
				b.Property<string>("Email").HasMaxLength(100);
				b.Property<bool>("IsCompletedData");
				b.Property<bool>("IsDeleted");
				b.Property<bool>("IsVIP");
				b.Property<int>("MaximumPaymentPeriod");
				b.Property<string>("Note").HasMaxLength(500);
				b.Property<int>("Number");
				b.Property<string>("PhoneNumber").HasMaxLength(50);
				b.Property<string>("SecondPhoneNumber").HasMaxLength(50);
				b.Property<DateTime>("StartDate").HasColumnType("Date");
				b.Property<byte>("Type");
				b.HasKey(new string[] { "Id" });
				// The unique index on AccountId lets at most one Customer point at a given
				// Account, which backs the one-to-one link declared in the second pass. Inserting
				// a second Customer for the same Account fails.
				b.HasIndex(new string[] { "AccountId" }).IsUnique();
				b.ToTable("Customers");
			});
			modelBuilder.Entity("IxdaLor.ERP.Core.Domains.Expenses.Expense", delegate (EntityTypeBuilder b)
			{
				b.Property<Guid>("Id").ValueGeneratedOnAdd();
				b.Property<Guid>("AccountId");
				b.Property<byte>("Classification");
				b.Property<bool>("IsDeleted");
				b.HasKey(new string[] { "Id" });
				// Expense, like Customer, Supplier and Treasury, holds a unique AccountId, so each
				// Account can back at most one row of each of these four kinds.
				b.HasIndex(new string[] { "AccountId" }).IsUnique();
				b.ToTable("Expenses");
			});
			modelBuilder.Entity("IxdaLor.ERP.Core.Domains.FastMenus.FastMenu", delegate (EntityTypeBuilder b)
			{
				b.Property<Guid>("Id").ValueGeneratedOnAdd();
				b.Property<string>("Name").HasMaxLength(255);
				b.HasKey(new string[] { "Id" });
				b.ToTable("FastMenus");
			});
			// FastMenuItem is a link row between FastMenu and Item with its own Guid Id. The two
			// keys only have separate indexes, so the same Item can be added to one FastMenu more
			// than once.
			modelBuilder.Entity("IxdaLor.ERP.Core.Domains.FastMenusItems.FastMenuItem", delegate (EntityTypeBuilder b)
			{
				b.Property<Guid>("Id").ValueGeneratedOnAdd();
				b.Property<Guid>("FastMenuId");
				b.Property<Guid>("ItemId");
				b.HasKey(new string[] { "Id" });
				b.HasIndex(new string[] { "FastMenuId" });
				b.HasIndex(new string[] { "ItemId" });
				b.ToTable("FastMenuItems");
			});
			modelBuilder.Entity("IxdaLor.ERP.Core.Domains.Group", delegate (EntityTypeBuilder b)
			{
				b.Property<Guid>("Id").ValueGeneratedOnAdd();
				b.Property<string>("Name").IsRequired().HasMaxLength(1000);
				b.HasKey(new string[] { "Id" });
				b.ToTable("Groups");
			});
			// GroupPermission links Groups to Permissions in the same way, with no unique index on
			// the pair, so a repeated grant is stored as a second row.
			modelBuilder.Entity("IxdaLor.ERP.Core.Domains.GroupPermission", delegate (EntityTypeBuilder b)
			{
				b.Property<Guid>("Id").ValueGeneratedOnAdd();
				b.Property<Guid>("GroupId");
				b.Property<Guid>("PermissionId");
				b.HasKey(new string[] { "Id" });
				b.HasIndex(new string[] { "GroupId" });
				b.HasIndex(new string[] { "PermissionId" });
				b.ToTable("GroupPermissions");
			});
			modelBuilder.Entity("IxdaLor.ERP.Core.Domains.Inventory", delegate (EntityTypeBuilder b)
			{
				b.Property<Guid>("Id").ValueGeneratedOnAdd();
				// A float maps to SQL Server real, a single-precision type, so Area keeps about
				// seven significant digits. Item.Weightbox uses the same mapping.
				b.Property<float>("Area");
				b.Property<bool>("IsDefault");
				b.Property<bool>("IsDeleted");
				b.Property<string>("Name").HasMaxLength(1000);
				// PlaseId has neither IsRequired nor a max length, so it maps to nullable
				// nvarchar(max). The second pass declares no relationship on it.
				b.Property<string>("PlaseId");
				b.Property<decimal>("RentValue").HasColumnType("decimal(18, 3)");
				b.Property<DateTime>("StartDate").HasColumnType("Date");
				b.HasKey(new string[] { "Id" });
				b.ToTable("Inventories");
			});
			// InventoryDetail rows refer to an Inventory, an Item and a PurchaseInvoicedetail,
			// each through a required Guid. They carry AvailableQuantity along with purchase
			// price, expense and reduction amounts.
			modelBuilder.Entity("IxdaLor.ERP.Core.Domains.InventoryDetails.InventoryDetail", delegate (EntityTypeBuilder b)
			{
				b.Property<Guid>("Id").ValueGeneratedOnAdd();
				b.Property<int>("AvailableQuantity");
				b.Property<Guid>("InventoryId");
				// ItemExpiryDate is DateTime?, so the column is nullable. With no column type set,
				// it is stored as datetime2 and keeps the time of day.
				b.Property<DateTime?>("ItemExpiryDate");
				b.Property<Guid>("ItemId");
				b.Property<decimal>("PurchaseExpenses").HasColumnType("decimal(18, 3)");
				b.Property<Guid>("PurchaseInvoicedetailId");
				b.Property<decimal>("PurchaseOutReduction").HasColumnType("decimal(18, 3)");
				b.Property<decimal>("PurchasePrice").HasColumnType("decimal(18, 3)");
				b.Property<byte>("State");
				b.HasKey(new string[] { "Id" });
				b.HasIndex(new string[] { "InventoryId" });
				b.HasIndex(new string[] { "ItemId" });
				b.HasIndex(new string[] { "PurchaseInvoicedetailId" });
				b.ToTable("InventoryDetails");
			});
			modelBuilder.Entity("IxdaLor.ERP.Core.Domains.InventoryMovementDetails.InventoryMovementDetail", delegate (EntityTypeBuilder b)
			{
				b.Property<Guid>("Id").ValueGeneratedOnAdd();
				b.Property<Guid>("InventoryMovementId");
				b.Property<Guid>("ItemId");
				// Quantities are held in two separate int columns, SizingBoxQuantity and
				// SizingPieceQuantity. ItemDamageDetail uses the same pair.
				b.Property<int>("SizingBoxQuantity");
				b.Property<int>("SizingPieceQuantity");
				b.HasKey(new string[] { "Id" });
				b.HasIndex(new string[] { "InventoryMovementId" });
				b.HasIndex(new string[] { "ItemId" });
				b.ToTable("InventoryMovementDetails");
			});
			modelBuilder.Entity("IxdaLor.ERP.Core.Domains.InventoryMovements.InventoryMovement", delegate (EntityTypeBuilder b)
			{
				b.Property<Guid>("Id").ValueGeneratedOnAdd();
				b.Property<DateTime>("Date").HasColumnType("Date");
				// FromInventoryId and ToInventoryId both refer to Inventories. The second pass
				// makes both links Restrict, so an Inventory named by any movement cannot be
				// deleted.
				b.Property<Guid>("FromInventoryId");
				b.Property<string>("Note").HasMaxLength(1000);
				b.Property<int>("Number");
				b.Property<Guid>("ToInventoryId");
				b.Property<Guid>("UserId");
				b.HasKey(new string[] { "Id" });
				b.HasIndex(new string[] { "FromInventoryId" });
				b.HasIndex(new string[] { "ToInventoryId" });
				b.HasIndex(new string[] { "UserId" });
				// The table name InventoryMovemens is used exactly as written, so raw SQL against
				// this table must spell it the same way.
				b.ToTable("InventoryMovemens");
			});
			modelBuilder.Entity("IxdaLor.ERP.Core.Domains.ItemComponent.Category", delegate (EntityTypeBuilder b)
			{
				b.Property<Guid>("Id").ValueGeneratedOnAdd();
				b.Property<string>("Name").HasMaxLength(100);
				// Categories nest through the nullable ParentId in the same way as AccountsTrees,
				// with null marking a top-level category.
				b.Property<Guid?>("ParentId");
				b.HasKey(new string[] { "Id" });
				b.HasIndex(new string[] { "ParentId" });
				b.ToTable("Categories");
			});
			modelBuilder.Entity("IxdaLor.ERP.Core.Domains.ItemComponent.Item", delegate (EntityTypeBuilder b)
			{
				b.Property<Guid>("Id").ValueGeneratedOnAdd();
				b.Property<int>("BoxesBalaita");
				b.Property<int>("Boxescontainer20");
				b.Property<int>("Boxescontainer40");
				b.Property<Guid>("CategoryId");
				b.Property<string>("Country").HasMaxLength(1000);
				// byte[] maps to varbinary(max), so Image holds raw bytes of any size in the Items
				// table itself.
				b.Property<byte[]>("Image");
				b.Property<bool>("IsDeleted");
				b.Property<int>("ItemNumber");
				b.Property<int>("MinimumQuantity");
				b.Property<string>("Name").IsRequired().HasMaxLength(1000);
				b.Property<int>("NumberAlarmDays");
				b.Property<int>("Sizelevel");
				b.Property<string>("Tariff").HasMaxLength(1000);
				b.Property<float>("Weightbox");
				b.HasKey(new string[] { "Id" });
				b.HasIndex(new string[] { "CategoryId" });
				b.ToTable("Items");
			});
			modelBuilder.Entity("IxdaLor.ERP.Core.Domains.ItemComponent.ItemMeasureUnit", delegate (EntityTypeBuilder b)
			{
				b.Property<Guid>("Id").ValueGeneratedOnAdd();
				// HasMaxLength(4000) maps Barcode to nvarchar(4000), the largest fixed length
				// nvarchar allows below max.
				b.Property<string>("Barcode").HasMaxLength(4000);
				b.Property<Guid>("ItemId");
				b.Property<Guid>("MeasureUnitId");
				b.Property<decimal>("Price").HasColumnType("decimal(18, 3)");
				b.Property<int>("Quantity").HasMaxLength(1000);
				b.HasKey(new string[] { "Id" });
				b.HasIndex(new string[] { "ItemId" });
				b.HasIndex(new string[] { "MeasureUnitId" });
				b.ToTable("ItemMeasureUnits");
			});
			modelBuilder.Entity("IxdaLor.ERP.Core.Domains.ItemComponent.ItemMovements.ItemMovement", delegate (EntityTypeBuilder b)
			{
				b.Property<Guid>("Id").ValueGeneratedOnAdd();
				b.Property<DateTime>("Date").HasColumnType("Date");
				// ItemMovement refers to an ItemMeasureUnit rather than to an Item directly.
				// TargetAccountName is held as text, not as a key into Accounts.
				b.Property<Guid>("ItemMeasureUnitId");
				b.Property<int>("ItemMovementType");
				b.Property<int>("OperationNumber");
				b.Property<int>("Quantity");
				b.Property<string>("TargetAccountName").HasMaxLength(1000);
				b.HasKey(new string[] { "Id" });
				b.HasIndex(new string[] { "ItemMeasureUnitId" });
				b.ToTable("ItemMovements");
			});
			modelBuilder.Entity("IxdaLor.ERP.Core.Domains.ItemComponent.MeasureUnit", delegate (EntityTypeBuilder b)
			{
				b.Property<Guid>("Id").ValueGeneratedOnAdd();
				b.Property<string>("Name").HasMaxLength(255);
				b.HasKey(new string[] { "Id" });
				b.ToTable("MeasureUnits");
			});
			modelBuilder.Entity("IxdaLor.ERP.Core.Domains.ItemDamageDetails.ItemDamageDetail", delegate (EntityTypeBuilder b)
			{
				b.Property<Guid>("Id").ValueGeneratedOnAdd();
				b.Property<Guid>("InventoryId");
				b.Property<Guid>("ItemDamageId");
				b.Property<Guid>("ItemId");
				b.Property<int>("SizingBoxQuantity");
				b.Property<int>("SizingPieceQuantity");
				b.HasKey(new string[] { "Id" });
				b.HasIndex(new string[] { "InventoryId" });
				b.HasIndex(new string[] { "ItemDamageId" });
				b.HasIndex(new string[] { "ItemId" });
				b.ToTable("ItemDamageDetails");
			});
			modelBuilder.Entity("IxdaLor.ERP.Core.Domains.ItemDamages.ItemDamage", delegate (EntityTypeBuilder b)
			{
				b.Property<Guid>("Id").ValueGeneratedOnAdd();
				// DamageState is a plain int, and TotalPrice keeps three decimal places. Each
				// ItemDamage refers to a User through the required UserId.
				b.Property<int>("DamageState");
				b.Property<DateTime>("Date").HasColumnType("Date");
				b.Property<string>("Note").HasMaxLength(1000);
				b.Property<int>("Number");
				b.Property<decimal>("TotalPrice").HasColumnType("decimal(18, 3)");
				b.Property<Guid>("UserId");
				b.HasKey(new string[] { "Id" });
				b.HasIndex(new string[] { "UserId" });
				b.ToTable("ItemDamages");
			});
			modelBuilder.Entity("IxdaLor.ERP.Core.Domains.ItemGroupItems.ItemGroupItem", delegate (EntityTypeBuilder b)
			{
				b.Property<Guid>("Id").ValueGeneratedOnAdd();
				b.Property<Guid>("ItemGroupId");
				b.Property<Guid>("ItemId");
				b.HasKey(new string[] { "Id" });
				b.HasIndex(new string[] { "ItemGroupId" });
				b.HasIndex(new string[] { "ItemId" });
				b.ToTable("ItemGroupItems");
			});
			modelBuilder.Entity("IxdaLor.ERP.Core.Domains.ItemGroups.ItemGroup", delegate (EntityTypeBuilder b)
			{
				b.Property<Guid>("Id").ValueGeneratedOnAdd();
				b.Property<string>("Name").HasMaxLength(255);
				b.Property<int>("Quantity");
				b.Property<int>("Sizelevel");
				b.HasKey(new string[] { "Id" });
				b.ToTable("ItemGroups");
			});
			modelBuilder.Entity("IxdaLor.ERP.Core.Domains.Marketers.Marketer", delegate (EntityTypeBuilder b)
			{
				b.Property<Guid>("Id").ValueGeneratedOnAdd();
				b.Property<string>("CardNumber").HasMaxLength(100);
				b.Property<byte>("Classification");
				b.Property<Guid>("CustomerId");
				b.Property<Guid>("MarketingAreaId");
				b.Property<string>("PassportNumber").HasMaxLength(100);
				b.Property<Guid>("StreetId");
				b.HasKey(new string[] { "Id" });
				// The unique index on CustomerId allows at most one Marketer per Customer. Market
				// below has the same rule, and together they back the two one-to-one links from
				// Customer.
				b.HasIndex(new string[] { "CustomerId" }).IsUnique();
				b.HasIndex(new string[] { "MarketingAreaId" });
				b.HasIndex(new string[] { "StreetId" });
				b.ToTable("Marketers");
			});
			modelBuilder.Entity("IxdaLor.ERP.Core.Domains.Markets.Market", delegate (EntityTypeBuilder b)
			{
				b.Property<Guid>("Id").ValueGeneratedOnAdd();
				b.Property<byte>("Classification");
				b.Property<Guid>("CustomerId");
				b.Property<string>("OwnerName").HasMaxLength(100);
				b.Property<Guid>("StreetId");
				b.HasKey(new string[] { "Id" });
				b.HasIndex(new string[] { "CustomerId" }).IsUnique();
				b.HasIndex(new string[] { "StreetId" });
				b.ToTable("Markets");
			});
			modelBuilder.Entity("IxdaLor.ERP.Core.Domains.PaymentMethod", delegate (EntityTypeBuilder b)
			{
				b.Property<Guid>("Id").ValueGeneratedOnAdd();
				b.Property<Guid>("AccountId");
				// BankAccountNumber is the only required string on PaymentMethod. PaymentType is
				// an int whose range the model does not constrain.
				b.Property<string>("BankAccountNumber").IsRequired().HasMaxLength(1000);
				b.Property<Guid>("BankId");
				b.Property<bool>("IsDeleted");
				b.Property<int>("PaymentType");
				b.HasKey(new string[] { "Id" });
				b.HasIndex(new string[] { "AccountId" });
				b.HasIndex(new string[] { "BankId" });
				b.ToTable("PaymentMethods");
			});
			modelBuilder.Entity("IxdaLor.ERP.Core.Domains.Permission", delegate (EntityTypeBuilder b)
			{
				b.Property<Guid>("Id").ValueGeneratedOnAdd();
				b.Property<string>("Name").HasMaxLength(255);
				b.HasKey(new string[] { "Id" });
				b.ToTable("Permissions");
			});
			modelBuilder.Entity("IxdaLor.ERP.Core.Domains.Places.Place", delegate (EntityTypeBuilder b)
			{
				b.Property<Guid>("Id").ValueGeneratedOnAdd();
				b.Property<string>("Name").IsRequired().HasMaxLength(1000);
				b.Property<Guid?>("ParentId");
				// PlaceType is a plain int. The same Places table supplies the MarketingArea and
				// Street of Marketers, the Street of Markets and the StreetId of Suppliers.
				b.Property<int>("PlaceType");

				b.HasKey(new string[] { "Id" });
				b.HasIndex(new string[] { "ParentId" });
				b.ToTable("Places");
			});
			// PurchaseExpense rows pair an Expense with a PurchaseInvoice and a Value. The second
			// pass removes them with the invoice but not with the Expense.
			modelBuilder.Entity("IxdaLor.ERP.Core.Domains.PurchaseExpenses.PurchaseExpense", delegate (EntityTypeBuilder b)
			{
				b.Property<Guid>("Id").ValueGeneratedOnAdd();
				b.Property<Guid>("ExpenseId");
				b.Property<Guid>("PurchaseInvoiceId");
				b.Property<decimal>("Value").HasColumnType("decimal(18, 3)");
				b.HasKey(new string[] { "Id" });
				b.HasIndex(new string[] { "ExpenseId" });
				b.HasIndex(new string[] { "PurchaseInvoiceId" });
				b.ToTable("PurchaseExpenses");
			});
			modelBuilder.Entity("IxdaLor.ERP.Core.Domains.PurchaseInvoices.PurchaseInvoice", delegate (EntityTypeBuilder b)
			{
				b.Property<Guid>("Id").ValueGeneratedOnAdd();
				b.Property<int>("Classification");
				b.Property<Guid>("CurrencyId");
				// datetime, unlike the datetime2 an untyped DateTime gets, covers a narrower range
				// of dates and stores time in steps rounded to .000, .003 or .007 seconds. A Date
				// read back can therefore differ by a few milliseconds from the value saved.
				b.Property<DateTime>("Date").HasColumnType("datetime");
				b.Property<decimal>("ExchangeRate").HasColumnType("decimal(18, 3)");
				b.Property<DateTime>("ExpectedArravalDate").HasColumnType("Date");
				b.Property<DateTime>("ExpectedExitDate").HasColumnType("Date");
				b.Property<string>("ImagePath").HasMaxLength(1000);
				b.Property<Guid>("InventoryId");
				b.Property<bool>("IsCertified");
				// Month is a byte and Year an int, both stored apart from Date.
				b.Property<byte>("Month");
				b.Property<decimal>("NewExchangeRate").HasColumnType("decimal(18, 3)");
				b.Property<string>("Note").HasMaxLength(4000);
				b.Property<int>("Number");
				b.Property<decimal>("PaidValue").HasColumnType("decimal(18, 3)");
				b.Property<Guid>("PaymentAccountId");
				b.Property<int>("PolicyNumber");
				b.Property<int>("Status");
				b.Property<DateTime>("SupplierInvoiceDate").HasColumnType("Date");
				b.Property<string>("SupplierInvoiceNumber").HasMaxLength(1000);
				b.Property<Guid>("TargetAccountId");
				// The four amount columns from Totel to TotelReduction all use decimal(18, 3), so
				// each keeps three places after the point.
				b.Property<decimal>("Totel").HasColumnType("decimal(18, 3)");
				b.Property<decimal>("TotelExpenses").HasColumnType("decimal(18, 3)");
				b.Property<decimal>("TotelLiby").HasColumnType("decimal(18, 3)");
				b.Property<decimal>("TotelReduction").HasColumnType("decimal(18, 3)");
				b.Property<int>("Type");
				b.Property<Guid>("UserId");
				b.Property<int>("Year");
				b.HasKey(new string[] { "Id" });
				b.HasIndex(new string[] { "CurrencyId" });
				b.HasIndex(new string[] { "InventoryId" });
				b.HasIndex(new string[] { "PaymentAccountId" });
				b.HasIndex(new string[] { "TargetAccountId" });
				b.HasIndex(new string[] { "UserId" });
				b.ToTable("PurchaseInvoices");
			});
			modelBuilder.Entity("IxdaLor.ERP.Core.Domains.PurchaseInvoices.PurchaseInvoicedetail", delegate (EntityTypeBuilder b)
			{
				b.Property<Guid>("Id").ValueGeneratedOnAdd();
				// ExpiryDate is nullable. PurchaseInvoicedetail rows are the ones that
				// InventoryDetail.PurchaseInvoicedetailId points at.
				b.Property<DateTime?>("ExpiryDate");
				b.Property<Guid>("ItemMeasureUnitId");
				b.Property<decimal>("LibyPrice").HasColumnType("decimal(18, 3)");
				b.Property<decimal>("Price").HasColumnType("decimal(18, 3)");
				b.Property<Guid>("PurchaseInvoiceId");
				b.Property<int>("Quantity");
				b.Property<decimal>("Reduction").HasColumnType("decimal(18, 3)");
				b.Property<decimal>("TotalExpenses").HasColumnType("decimal(18, 3)");
				b.Property<decimal>("TotelReduction").HasColumnType("decimal(18, 3)");
				b.HasKey(new string[] { "Id" });
				b.HasIndex(new string[] { "ItemMeasureUnitId" });
				b.HasIndex(new string[] { "PurchaseInvoiceId" });
				b.ToTable("PurchaseInvoicedetails");
			});
			modelBuilder.Entity("IxdaLor.ERP.Core.Domains.RecoveredPurchaseDetails.RecoveredPurchaseDetail", delegate (EntityTypeBuilder b)
			{
				b.Property<Guid>("Id").ValueGeneratedOnAdd();
				b.Property<Guid>("ItemMeasureUnitId");
				b.Property<decimal>("Price").HasColumnType("decimal(18, 3)");
				b.Property<int>("Quantity");
				b.Property<Guid>("RecoveredPurchaseId");
				b.HasKey(new string[] { "Id" });
				b.HasIndex(new string[] { "ItemMeasureUnitId" });
				b.HasIndex(new string[] { "RecoveredPurchaseId" });
				b.ToTable("RecoveredPurchaseDetails");
			});
			modelBuilder.Entity("IxdaLor.ERP.Core.Domains.RecoveredPurchases.RecoveredPurchase", delegate (EntityTypeBuilder b)
			{
				b.Property<Guid>("Id").ValueGeneratedOnAdd();
				// Date here has no column type and is stored as datetime2. RecoveredSale.Date
				// below is Date-typed and keeps only the day.
				b.Property<DateTime>("Date");
				b.Property<int>("Number");
				b.Property<Guid>("PurchaseInvoiceId");
				b.Property<decimal>("Totel").HasColumnType("decimal(18, 3)");
				b.Property<Guid>("UserId");
				b.HasKey(new string[] { "Id" });
				b.HasIndex(new string[] { "PurchaseInvoiceId" });
				b.HasIndex(new string[] { "UserId" });
				b.ToTable("RecoveredPurchases");
			});
			modelBuilder.Entity("IxdaLor.ERP.Core.Domains.RecoveredSales.RecoveredSale", delegate (EntityTypeBuilder b)
			{
				b.Property<Guid>("Id").ValueGeneratedOnAdd();
				b.Property<DateTime>("Date").HasColumnType("Date");
				b.Property<int>("Number");
				b.Property<Guid>("SalesInvoiceId");
				b.Property<decimal>("Total").HasColumnType("decimal(18, 3)");
				b.Property<Guid>("UserId");
				b.HasKey(new string[] { "Id" });
				b.HasIndex(new string[] { "SalesInvoiceId" });
				b.HasIndex(new string[] { "UserId" });
				b.ToTable("RecoveredSales");
			});
			modelBuilder.Entity("IxdaLor.ERP.Core.Domains.RecoveredSales.RecoveredSaleDetail", delegate (EntityTypeBuilder b)
			{
				b.Property<Guid>("Id").ValueGeneratedOnAdd();
				b.Property<Guid>("ItemMeasureUnitId");
				// Price and TotalPrice have no HasColumnType, so they take the provider's default
				// decimal mapping, decimal(18, 2). They keep two places after the point instead of
				// the three the other money columns keep, so 4.125 cannot be held exactly.
				b.Property<decimal>("Price");
				b.Property<int>("Quantity");
				b.Property<Guid>("RecoveredSaleId");
				b.Property<decimal>("TotalPrice");
				b.HasKey(new string[] { "Id" });
				b.HasIndex(new string[] { "ItemMeasureUnitId" });
				b.HasIndex(new string[] { "RecoveredSaleId" });
				b.ToTable("RecoveredSaleDetails");
			});
			// SalesDetailLocation links one SalesInvoiceDetail to one InventoryDetail with a
			// Quantity, a RecoveredQuantity and an OrderNumber. Its table name is singular, unlike
			// most of the tables here.
			modelBuilder.Entity("IxdaLor.ERP.Core.Domains.SalesInvoices.SalesDetailLocation", delegate (EntityTypeBuilder b)
			{
				b.Property<Guid>("Id").ValueGeneratedOnAdd();
				b.Property<Guid>("InventoryDetailId");
				b.Property<int>("OrderNumber");
				b.Property<int>("Quantity");
				b.Property<int>("RecoveredQuantity");
				b.Property<Guid>("SalesDetailId");
				b.HasKey(new string[] { "Id" });
				b.HasIndex(new string[] { "InventoryDetailId" });
				b.HasIndex(new string[] { "SalesDetailId" });
				b.ToTable("SalesDetailLocation");
			});
			modelBuilder.Entity("IxdaLor.ERP.Core.Domains.SalesInvoices.SalesInvoice", delegate (EntityTypeBuilder b)
			{
				b.Property<Guid>("Id").ValueGeneratedOnAdd();
				b.Property<DateTime>("Date");
				// MarketerAccountId is Guid?, so an invoice may have no marketer account.
				// PaymentAccountId and TargetAccountId are both required.
				b.Property<Guid?>("MarketerAccountId");
				b.Property<decimal>("NetValue").HasColumnType("decimal(18, 3)");
				b.Property<string>("Note").HasMaxLength(500);
				b.Property<int>("Number");
				b.Property<decimal>("PaidValue").HasColumnType("decimal(18, 3)");
				b.Property<Guid>("PaymentAccountId");
				b.Property<Guid>("TargetAccountId");
				b.Property<decimal>("TotalReduction").HasColumnType("decimal(18, 3)");
				b.Property<decimal>("TotalValue").HasColumnType("decimal(18, 3)");
				b.Property<int>("Type");
				b.Property<Guid>("UserId");
				b.HasKey(new string[] { "Id" });
				b.HasIndex(new string[] { "MarketerAccountId" });
				b.HasIndex(new string[] { "PaymentAccountId" });
				b.HasIndex(new string[] { "TargetAccountId" });
				b.HasIndex(new string[] { "UserId" });
				b.ToTable("SalesInvoices");
			});
			modelBuilder.Entity("IxdaLor.ERP.Core.Domains.SalesInvoices.SalesInvoiceDetail", delegate (EntityTypeBuilder b)
			{
				b.Property<Guid>("Id").ValueGeneratedOnAdd();
				b.Property<decimal>("InvoicePercentageReduction").HasColumnType("decimal(18, 3)");
				b.Property<Guid>("ItemMeasureUnitId");
				b.Property<decimal>("NetValue").HasColumnType("decimal(18, 3)");
				b.Property<decimal>("Price").HasColumnType("decimal(18, 3)");
				b.Property<int>("Quantity");
				b.Property<decimal>("Reduction").HasColumnType("decimal(18, 3)");
				b.Property<Guid>("SalesInvoiceId");
				b.Property<decimal>("TotalPrice").HasColumnType("decimal(18, 3)");
				b.HasKey(new string[] { "Id" });
				b.HasIndex(new string[] { "ItemMeasureUnitId" });
				b.HasIndex(new string[] { "SalesInvoiceId" });
				b.ToTable("SalesInvoiceDetails");
			});
			modelBuilder.Entity("IxdaLor.ERP.Core.Domains.Sessions.Session", delegate (EntityTypeBuilder b)
			{
				b.Property<Guid>("Id").ValueGeneratedOnAdd();
				// EndDate is nullable, so a Session row can exist with a StartDate and no end.
				b.Property<DateTime?>("EndDate");
				b.Property<decimal>("InitialValue").HasColumnType("decimal(18, 3)");
				b.Property<DateTime>("StartDate");
				b.Property<Guid>("UserId");
				b.HasKey(new string[] { "Id" });
				b.HasIndex(new string[] { "UserId" });
				b.ToTable("Sessions");
			});
			modelBuilder.Entity("IxdaLor.ERP.Core.Domains.Sessions.SessionDetail", delegate (EntityTypeBuilder b)
			{
				b.Property<Guid>("Id").ValueGeneratedOnAdd();
				b.Property<DateTime>("Date");
				b.Property<int>("OperationType");
				b.Property<Guid>("PaymentAccountId");
				b.Property<Guid>("SessionId");
				b.Property<decimal>("Value").HasColumnType("decimal(18, 3)");
				b.HasKey(new string[] { "Id" });
				b.HasIndex(new string[] { "PaymentAccountId" });
				b.HasIndex(new string[] { "SessionId" });
				b.ToTable("SessionDetails");
			});
			modelBuilder.Entity("IxdaLor.ERP.Core.Domains.Supplier", delegate (EntityTypeBuilder b)
			{
				b.Property<Guid>("Id").ValueGeneratedOnAdd();
				b.Property<Guid>("AccountId");
				b.Property<int>("Classification");
				b.Property<string>("Email").HasMaxLength(1000);
				b.Property<string>("EnglishName").HasMaxLength(1000);
				b.Property<bool>("IsDeleted");
				b.Property<string>("Note").HasMaxLength(4000);
				b.Property<int>("Number");
				b.Property<string>("OwnarName").HasMaxLength(1000);
				b.Property<string>("PhoneNumber").HasMaxLength(50);
				b.Property<string>("SecondPhoneNumber").HasMaxLength(50);
				b.Property<DateTime>("StartDate").HasColumnType("Date");
				// StreetId is the key column for the link to Places, which the second pass names
				// Place rather than Street.
				b.Property<Guid>("StreetId");
				b.HasKey(new string[] { "Id" });
				b.HasIndex(new string[] { "AccountId" }).IsUnique();
				b.HasIndex(new string[] { "StreetId" });
				b.ToTable("Suppliers");
			});
			modelBuilder.Entity("IxdaLor.ERP.Core.Domains.Treasuries.Treasury", delegate (EntityTypeBuilder b)
			{
				b.Property<Guid>("Id").ValueGeneratedOnAdd();
				b.Property<Guid>("AccountId");
				b.Property<bool>("IsAvailable");
				b.Property<bool>("IsDelete");
				b.HasKey(new string[] { "Id" });
				b.HasIndex(new string[] { "AccountId" }).IsUnique();
				b.ToTable("Treasuries");
			});
			modelBuilder.Entity("IxdaLor.ERP.Core.Domains.User", delegate (EntityTypeBuilder b)
			{
				b.Property<Guid>("Id").ValueGeneratedOnAdd();
				b.Property<Guid>("GroupId");
				b.Property<bool>("IsDelete");
				b.Property<string>("Name").IsRequired().HasMaxLength(100);
				// Number now appears here as a NOT NULL int, matching the column Up adds. The next
				// generated migration compares the entity classes against this shape.
				b.Property<int>("Number");
				// Password is NOT NULL and nvarchar(10), so SQL Server rejects a value longer than
				// ten characters with a truncation error.
				b.Property<string>("Password").IsRequired().HasMaxLength(10);
				b.HasKey(new string[] { "Id" });
				b.HasIndex(new string[] { "GroupId" });
				b.ToTable("Users");
			});
			modelBuilder.Entity("IxdaLor.ERP.Core.Domains.UserLogs.UserLog", delegate (EntityTypeBuilder b)
			{
				b.Property<Guid>("Id").ValueGeneratedOnAdd();
				b.Property<DateTime>("Date");
				// Description is nvarchar(max) through its explicit column type, and ProcessType
				// is a tinyint.
				b.Property<string>("Description").HasColumnType("nvarchar(max)");
				b.Property<byte>("ProcessType");
				b.Property<Guid>("UserId");
				b.HasKey(new string[] { "Id" });
				b.HasIndex(new string[] { "UserId" });
				b.ToTable("UserLogs");
			});
			modelBuilder.Entity("IxdaLor.ERP.Core.Domains.Vouchers.Voucher", delegate (EntityTypeBuilder b)
			{
				b.Property<Guid>("Id").ValueGeneratedOnAdd();
				b.Property<decimal>("Balance").HasColumnType("decimal(18, 3)");
				// BankId is Guid?, so a Voucher may have no Bank. The link declared for it below
				// sets no delete behaviour of its own.
				b.Property<Guid?>("BankId");
				b.Property<string>("CheckNumber").HasMaxLength(50);
				b.Property<DateTime>("Date");
				b.Property<decimal>("Discount").HasColumnType("decimal(18, 3)");
				b.Property<string>("ImagePath").HasMaxLength(255);
				b.Property<bool>("IsCancel");
				b.Property<string>("Note").HasMaxLength(500);
				b.Property<int>("Number");
				b.Property<decimal>("Paid").HasColumnType("decimal(18, 3)");
				b.Property<Guid>("PaymentAccountId");
				b.Property<Guid>("TargetAccountId");
				b.Property<byte>("Type");
				b.Property<Guid>("UserId");
				b.Property<decimal>("Value").HasColumnType("decimal(18, 3)");
				b.HasKey(new string[] { "Id" });
				b.HasIndex(new string[] { "BankId" });
				b.HasIndex(new string[] { "PaymentAccountId" });
				b.HasIndex(new string[] { "TargetAccountId" });
				b.HasIndex(new string[] { "UserId" });
				b.ToTable("Vouchers");
			});
			// The second pass reopens the same entity types by name. EF Core merges this
			// configuration into the entities declared above, so each foreign key here refers to
			// properties that are already defined there.
			modelBuilder.Entity("IxdaLor.ERP.Core.Domains.AccountingComponent.BonodAccount.Account", delegate (EntityTypeBuilder b)
			{
				// Cascade means deleting an AccountsTree deletes its Accounts. That delete goes on
				// to every row that cascades from an Account, such as AccountDetails, Customers,
				// Suppliers and Treasuries.
				b.HasOne("IxdaLor.ERP.Core.Domains.AccountingComponent.BonodAccount.AccountsTree", "AccountsTree").WithMany("Accounts").HasForeignKey(new string[] { "AccountsTreeId" }).OnDelete(DeleteBehavior.Cascade);
			});
			modelBuilder.Entity("IxdaLor.ERP.Core.Domains.AccountingComponent.BonodAccount.AccountDetail", delegate (EntityTypeBuilder b)
			{
				b.HasOne("IxdaLor.ERP.Core.Domains.AccountingComponent.BonodAccount.Account", "Account").WithMany("AccountDetails").HasForeignKey(new string[] { "AccountId" }).OnDelete(DeleteBehavior.Cascade);
			});
			modelBuilder.Entity("IxdaLor.ERP.Core.Domains.AccountingComponent.BonodAccount.AccountsTree", delegate (EntityTypeBuilder b)
			{
				// No OnDelete is given, so this optional self-reference keeps the default for a
				// nullable key: the database does not cascade. Deleting a parent that still has
				// children fails there, unless EF Core has first set ParentId to null on children
				// it has loaded.
				b.HasOne("IxdaLor.ERP.Core.Domains.AccountingComponent.BonodAccount.AccountsTree", "Parent").WithMany("Childerens").HasForeignKey(new string[] { "ParentId" });
			});
			modelBuilder.Entity("IxdaLor.ERP.Core.Domains.ClaimsMenuDetails.ClaimsMenuDetail", delegate (EntityTypeBuilder b)
			{
				// Deleting a ClaimsMenu removes its details. Deleting the supplier Account also
				// removes every ClaimsMenuDetail that names it.
				b.HasOne("IxdaLor.ERP.Core.Domains.ClaimsMenus.ClaimsMenu", "ClaimsMenu").WithMany("ClaimsMenuDetails").HasForeignKey(new string[] { "ClaimsMenuId" }).OnDelete(DeleteBehavior.Cascade);
				b.HasOne("IxdaLor.ERP.Core.Domains.AccountingComponent.BonodAccount.Account", "SupplierAccount").WithMany("ClaimsMenuDetails").HasForeignKey(new string[] { "SupplierAccountId" }).OnDelete(DeleteBehavior.Cascade);
			});
			modelBuilder.Entity("IxdaLor.ERP.Core.Domains.CustomerCommissions.CustomerCommission", delegate (EntityTypeBuilder b)
			{
				// Restrict means deleting an Account that still has CustomerCommissions fails
				// instead of removing them. Accounts already reach this table through
				// SalesInvoices, whose TargetAccount link cascades into the commissions. A cascade
				// here too would give SQL Server a second cascade path, which it refuses when the
				// constraint is created. Commissions still go with their SalesInvoice.
				b.HasOne("IxdaLor.ERP.Core.Domains.AccountingComponent.BonodAccount.Account", "Account").WithMany("CustomerCommissions").HasForeignKey(new string[] { "AccountId" }).OnDelete(DeleteBehavior.Restrict);
				b.HasOne("IxdaLor.ERP.Core.Domains.SalesInvoices.SalesInvoice", "SalesInvoice").WithMany("CustomerCommissions").HasForeignKey(new string[] { "SalesInvoiceId" }).OnDelete(DeleteBehavior.Cascade);
			});
			modelBuilder.Entity("IxdaLor.ERP.Core.Domains.Customers.Customer", delegate (EntityTypeBuilder b)
			{
				// WithOne together with HasForeignKey naming Customer puts the key on the Customer
				// side, so Account is the principal. With the unique index on AccountId, this is
				// one-to-one, and deleting the Account deletes its Customer.
				b.HasOne("IxdaLor.ERP.Core.Domains.AccountingComponent.BonodAccount.Account", "Account").WithOne("Customer").HasForeignKey("IxdaLor.ERP.Core.Domains.Customers.Customer", new string[] { "AccountId" }).OnDelete(DeleteBehavior.Cascade);
			});
			modelBuilder.Entity("IxdaLor.ERP.Core.Domains.Expenses.Expense", delegate (EntityTypeBuilder b)
			{
				// Expense is tied one-to-one to Account in the same way, through the Account
				// navigation named Expenses, and is deleted with its Account.
				b.HasOne("IxdaLor.ERP.Core.Domains.AccountingComponent.BonodAccount.Account", "Account").WithOne("Expenses").HasForeignKey("IxdaLor.ERP.Core.Domains.Expenses.Expense", new string[] { "AccountId" }).OnDelete(DeleteBehavior.Cascade);
			});
			modelBuilder.Entity("IxdaLor.ERP.Core.Domains.FastMenusItems.FastMenuItem", delegate (EntityTypeBuilder b)
			{
				// Deleting a FastMenu or an Item removes the link rows that refer to it and leaves
				// the other side in place.
				b.HasOne("IxdaLor.ERP.Core.Domains.FastMenus.FastMenu", "FastMenu").WithMany("FastMenuItems").HasForeignKey(new string[] { "FastMenuId" }).OnDelete(DeleteBehavior.Cascade);
				b.HasOne("IxdaLor.ERP.Core.Domains.ItemComponent.Item", "Item").WithMany("FastMenuItems").HasForeignKey(new string[] { "ItemId" }).OnDelete(DeleteBehavior.Cascade);
			});
			modelBuilder.Entity("IxdaLor.ERP.Core.Domains.GroupPermission", delegate (EntityTypeBuilder b)
			{
				// GroupPermission rows go with either their Group or their Permission. Both
				// inverse collections are named Permissions, one on Group and one on Permission.
				b.HasOne("IxdaLor.ERP.Core.Domains.Group", "Group").WithMany("Permissions").HasForeignKey(new string[] { "GroupId" }).OnDelete(DeleteBehavior.Cascade);
				b.HasOne("IxdaLor.ERP.Core.Domains.Permission", "Permission").WithMany("Permissions").HasForeignKey(new string[] { "PermissionId" }).OnDelete(DeleteBehavior.Cascade);
			});
			modelBuilder.Entity("IxdaLor.ERP.Core.Domains.InventoryDetails.InventoryDetail", delegate (EntityTypeBuilder b)
			{
				// Deleting an Inventory or an Item cascades to its InventoryDetails.
				b.HasOne("IxdaLor.ERP.Core.Domains.Inventory", "Inventory").WithMany("InventoryDetails").HasForeignKey(new string[] { "InventoryId" }).OnDelete(DeleteBehavior.Cascade);
				b.HasOne("IxdaLor.ERP.Core.Domains.ItemComponent.Item", "Item").WithMany("InventoryDetails").HasForeignKey(new string[] { "ItemId" }).OnDelete(DeleteBehavior.Cascade);
				// Restrict means a PurchaseInvoicedetail cannot be deleted while an
				// InventoryDetail still refers to it. Inventories already reach InventoryDetails
				// directly and also through PurchaseInvoices and then PurchaseInvoicedetails, both
				// of which cascade. Making this link Cascade would give SQL Server a second
				// cascade path into this table, which it rejects.
				b.HasOne("IxdaLor.ERP.Core.Domains.PurchaseInvoices.PurchaseInvoicedetail", "PurchaseInvoicedetail").WithMany("InventoryDetails").HasForeignKey(new string[] { "PurchaseInvoicedetailId" }).OnDelete(DeleteBehavior.Restrict);
			});
			modelBuilder.Entity("IxdaLor.ERP.Core.Domains.InventoryMovementDetails.InventoryMovementDetail", delegate (EntityTypeBuilder b)
			{
				// InventoryMovementDetails go with their InventoryMovement and with their Item.
				b.HasOne("IxdaLor.ERP.Core.Domains.InventoryMovements.InventoryMovement", "InventoryMovement").WithMany("InventoryMovementDetails").HasForeignKey(new string[] { "InventoryMovementId" }).OnDelete(DeleteBehavior.Cascade);
				b.HasOne("IxdaLor.ERP.Core.Domains.ItemComponent.Item", "Item").WithMany("InventoryMovementDetails").HasForeignKey(new string[] { "ItemId" }).OnDelete(DeleteBehavior.Cascade);
			});
			modelBuilder.Entity("IxdaLor.ERP.Core.Domains.InventoryMovements.InventoryMovement", delegate (EntityTypeBuilder b)
			{
				// Both links to Inventories are Restrict. Two cascading keys from the same table
				// into InventoryMovements would be two cascade paths, which SQL Server refuses. An
				// Inventory used as the source or destination of any movement therefore cannot be
				// deleted until those movements are gone.
				b.HasOne("IxdaLor.ERP.Core.Domains.Inventory", "FromInventory").WithMany("FromInventoryMovements").HasForeignKey(new string[] { "FromInventoryId" }).OnDelete(DeleteBehavior.Restrict);
				b.HasOne("IxdaLor.ERP.Core.Domains.Inventory", "ToInventory").WithMany("ToInventoryMovements").HasForeignKey(new string[] { "ToInventoryId" }).OnDelete(DeleteBehavior.Restrict);
				// Deleting a User cascades to the InventoryMovements that reference that user.
				b.HasOne("IxdaLor.ERP.Core.Domains.User", "User").WithMany("InventoryMovements").HasForeignKey(new string[] { "UserId" }).OnDelete(DeleteBehavior.Cascade);
			});
			modelBuilder.Entity("IxdaLor.ERP.Core.Domains.ItemComponent.Category", delegate (EntityTypeBuilder b)
			{
				// Category's parent link uses the same default as the AccountsTree one. With no
				// OnDelete, deleting a Category that still has child categories fails in the
				// database, unless EF Core has first set their ParentId to null.
				b.HasOne("IxdaLor.ERP.Core.Domains.ItemComponent.Category", "Parent").WithMany("categories").HasForeignKey(new string[] { "ParentId" });
			});
			modelBuilder.Entity("IxdaLor.ERP.Core.Domains.ItemComponent.Item", delegate (EntityTypeBuilder b)
			{
				// Items are removed with their Category. That removal goes on through everything
				// that cascades from an Item: ItemMeasureUnits, InventoryDetails, FastMenuItems,
				// ItemGroupItems and the detail rows of movements and damages.
				b.HasOne("IxdaLor.ERP.Core.Domains.ItemComponent.Category", "Category").WithMany("Items").HasForeignKey(new string[] { "CategoryId" }).OnDelete(DeleteBehavior.Cascade);
			});
			modelBuilder.Entity("IxdaLor.ERP.Core.Domains.ItemComponent.ItemMeasureUnit", delegate (EntityTypeBuilder b)
			{
				// An ItemMeasureUnit depends on both its Item and its MeasureUnit, and deleting
				// either removes it. Its ItemMovements and the purchase, sales and recovery detail
				// rows that refer to it cascade from it in turn.
				b.HasOne("IxdaLor.ERP.Core.Domains.ItemComponent.Item", "Item").WithMany("ItemMeasureUnits").HasForeignKey(new string[] { "ItemId" }).OnDelete(DeleteBehavior.Cascade);
				b.HasOne("IxdaLor.ERP.Core.Domains.ItemComponent.MeasureUnit", "MeasureUnit").WithMany("ItemMeasureUnits").HasForeignKey(new string[] { "MeasureUnitId" }).OnDelete(DeleteBehavior.Cascade);
			});
			modelBuilder.Entity("IxdaLor.ERP.Core.Domains.ItemComponent.ItemMovements.ItemMovement", delegate (EntityTypeBuilder b)
			{
				b.HasOne("IxdaLor.ERP.Core.Domains.ItemComponent.ItemMeasureUnit", "ItemMeasureUnit").WithMany("ItemMovements").HasForeignKey(new string[] { "ItemMeasureUnitId" }).OnDelete(DeleteBehavior.Cascade);
			});
			modelBuilder.Entity("IxdaLor.ERP.Core.Domains.ItemDamageDetails.ItemDamageDetail", delegate (EntityTypeBuilder b)
			{
				// An ItemDamageDetail goes with its Inventory, its ItemDamage or its Item,
				// whichever is deleted.
				b.HasOne("IxdaLor.ERP.Core.Domains.Inventory", "Inventory").WithMany("ItemDamageDetails").HasForeignKey(new string[] { "InventoryId" }).OnDelete(DeleteBehavior.Cascade);
				b.HasOne("IxdaLor.ERP.Core.Domains.ItemDamages.ItemDamage", "ItemDamage").WithMany("ItemDamageDetails").HasForeignKey(new string[] { "ItemDamageId" }).OnDelete(DeleteBehavior.Cascade);
				b.HasOne("IxdaLor.ERP.Core.Domains.ItemComponent.Item", "Item").WithMany("ItemDamageDetails").HasForeignKey(new string[] { "ItemId" }).OnDelete(DeleteBehavior.Cascade);
			});
			modelBuilder.Entity("IxdaLor.ERP.Core.Domains.ItemDamages.ItemDamage", delegate (EntityTypeBuilder b)
			{
				// ItemDamages go with the User they reference.
				b.HasOne("IxdaLor.ERP.Core.Domains.User", "User").WithMany("ItemDamages").HasForeignKey(new string[] { "UserId" }).OnDelete(DeleteBehavior.Cascade);
			});
			modelBuilder.Entity("IxdaLor.ERP.Core.Domains.ItemGroupItems.ItemGroupItem", delegate (EntityTypeBuilder b)
			{
				// ItemGroupItem link rows go with either their ItemGroup or their Item.
				b.HasOne("IxdaLor.ERP.Core.Domains.ItemGroups.ItemGroup", "ItemGroup").WithMany("ItemGroupItems").HasForeignKey(new string[] { "ItemGroupId" }).OnDelete(DeleteBehavior.Cascade);
				b.HasOne("IxdaLor.ERP.Core.Domains.ItemComponent.Item", "Item").WithMany("ItemGroupItems").HasForeignKey(new string[] { "ItemId" }).OnDelete(DeleteBehavior.Cascade);
			});
			modelBuilder.Entity("IxdaLor.ERP.Core.Domains.Marketers.Marketer", delegate (EntityTypeBuilder b)
			{
				// The one-to-one link from Customer to Marketer cascades. Deleting an Account
				// therefore removes its Customer, and then that Customer's Marketer and Market.
				b.HasOne("IxdaLor.ERP.Core.Domains.Customers.Customer", "Customer").WithOne("Marketer").HasForeignKey("IxdaLor.ERP.Core.Domains.Marketers.Marketer", new string[] { "CustomerId" }).OnDelete(DeleteBehavior.Cascade);
				// MarketingArea and Street both point into Places. Only Street cascades, because a
				// second cascading key from Places into Marketers would be a second cascade path,
				// which SQL Server refuses. A Place used as a marketing area cannot be deleted
				// while a Marketer refers to it.
				b.HasOne("IxdaLor.ERP.Core.Domains.Places.Place", "MarketingArea").WithMany("MarketingAreas").HasForeignKey(new string[] { "MarketingAreaId" }).OnDelete(DeleteBehavior.Restrict);
				b.HasOne("IxdaLor.ERP.Core.Domains.Places.Place", "Street").WithMany("MarketerStreets").HasForeignKey(new string[] { "StreetId" }).OnDelete(DeleteBehavior.Cascade);
			});
			modelBuilder.Entity("IxdaLor.ERP.Core.Domains.Markets.Market", delegate (EntityTypeBuilder b)
			{
				// Market has the same one-to-one tie to Customer and a cascading Street link to
				// Places.
				b.HasOne("IxdaLor.ERP.Core.Domains.Customers.Customer", "Customer").WithOne("Market").HasForeignKey("IxdaLor.ERP.Core.Domains.Markets.Market", new string[] { "CustomerId" }).OnDelete(DeleteBehavior.Cascade);
				b.HasOne("IxdaLor.ERP.Core.Domains.Places.Place", "Street").WithMany("MarketStreets").HasForeignKey(new string[] { "StreetId" }).OnDelete(DeleteBehavior.Cascade);
			});
			modelBuilder.Entity("IxdaLor.ERP.Core.Domains.PaymentMethod", delegate (EntityTypeBuilder b)
			{
				// PaymentMethods go with their Account or with their Bank.
				b.HasOne("IxdaLor.ERP.Core.Domains.AccountingComponent.BonodAccount.Account", "Account").WithMany("PaymentMethods").HasForeignKey(new string[] { "AccountId" }).OnDelete(DeleteBehavior.Cascade);
				b.HasOne("IxdaLor.ERP.Core.Domains.Bank", "Bank").WithMany("PaymentMethods").HasForeignKey(new string[] { "BankId" }).OnDelete(DeleteBehavior.Cascade);
			});
			modelBuilder.Entity("IxdaLor.ERP.Core.Domains.Places.Place", delegate (EntityTypeBuilder b)
			{
				// Places nest the same way as AccountsTrees and Categories, with the default
				// delete rule for an optional parent.
				b.HasOne("IxdaLor.ERP.Core.Domains.Places.Place", "Parent").WithMany("Childrens").HasForeignKey(new string[] { "ParentId" });
			});
			modelBuilder.Entity("IxdaLor.ERP.Core.Domains.PurchaseExpenses.PurchaseExpense", delegate (EntityTypeBuilder b)
			{
				// Restrict means an Expense that still has PurchaseExpenses cannot be deleted.
				// Accounts cascade to Expenses and also to PurchaseInvoices through TargetAccount,
				// and PurchaseInvoices cascade into this table. Cascading from Expense as well
				// would give SQL Server two paths from Accounts into PurchaseExpenses.
				b.HasOne("IxdaLor.ERP.Core.Domains.Expenses.Expense", "Expense").WithMany("PurchaseExpenses").HasForeignKey(new string[] { "ExpenseId" }).OnDelete(DeleteBehavior.Restrict);
				b.HasOne("IxdaLor.ERP.Core.Domains.PurchaseInvoices.PurchaseInvoice", "PurchaseInvoice").WithMany("PurchaseExpenses").HasForeignKey(new string[] { "PurchaseInvoiceId" }).OnDelete(DeleteBehavior.Cascade);
			});
			modelBuilder.Entity("IxdaLor.ERP.Core.Domains.PurchaseInvoices.PurchaseInvoice", delegate (EntityTypeBuilder b)
			{
				// A PurchaseInvoice is removed with its Currency, its Inventory, its TargetAccount
				// or its User, and the removal goes on to its details, expenses and recovered
				// purchases. A PurchaseInvoice deleted on its own cannot go while an
				// InventoryDetail still refers to one of its details.
				b.HasOne("IxdaLor.ERP.Core.Domains.Currency", "Currency").WithMany("PurchaseInvoice").HasForeignKey(new string[] { "CurrencyId" }).OnDelete(DeleteBehavior.Cascade);
				b.HasOne("IxdaLor.ERP.Core.Domains.Inventory", "Inventory").WithMany("PurchaseInvoice").HasForeignKey(new string[] { "InventoryId" }).OnDelete(DeleteBehavior.Cascade);
				// PaymentAccount and TargetAccount both point into Accounts, and only
				// TargetAccount cascades. A second cascading key from Accounts into
				// PurchaseInvoices would be a second cascade path, which SQL Server refuses. An
				// Account used to pay for a purchase cannot be deleted while that invoice exists.
				b.HasOne("IxdaLor.ERP.Core.Domains.AccountingComponent.BonodAccount.Account", "PaymentAccount").WithMany("PaymentAccountPurchases").HasForeignKey(new string[] { "PaymentAccountId" }).OnDelete(DeleteBehavior.Restrict);
				b.HasOne("IxdaLor.ERP.Core.Domains.AccountingComponent.BonodAccount.Account", "TargetAccount").WithMany("TargetAccountPurchases").HasForeignKey(new string[] { "TargetAccountId" }).OnDelete(DeleteBehavior.Cascade);
				b.HasOne("IxdaLor.ERP.Core.Domains.User", "User").WithMany("PurchaseInvoice").HasForeignKey(new string[] { "UserId" }).OnDelete(DeleteBehavior.Cascade);
			});
			modelBuilder.Entity("IxdaLor.ERP.Core.Domains.PurchaseInvoices.PurchaseInvoicedetail", delegate (EntityTypeBuilder b)
			{
				b.HasOne("IxdaLor.ERP.Core.Domains.ItemComponent.ItemMeasureUnit", "ItemMeasureUnit").WithMany("PurchaseInvoicedetail").HasForeignKey(new string[] { "ItemMeasureUnitId" }).OnDelete(DeleteBehavior.Cascade);
				b.HasOne("IxdaLor.ERP.Core.Domains.PurchaseInvoices.PurchaseInvoice", "PurchaseInvoice").WithMany("PurchaseInvoicedetails").HasForeignKey(new string[] { "PurchaseInvoiceId" }).OnDelete(DeleteBehavior.Cascade);
			});
			modelBuilder.Entity("IxdaLor.ERP.Core.Domains.RecoveredPurchaseDetails.RecoveredPurchaseDetail", delegate (EntityTypeBuilder b)
			{
				b.HasOne("IxdaLor.ERP.Core.Domains.ItemComponent.ItemMeasureUnit", "ItemMeasureUnit").WithMany("RecoveredPurchaseDetalis").HasForeignKey(new string[] { "ItemMeasureUnitId" }).OnDelete(DeleteBehavior.Cascade);
				b.HasOne("IxdaLor.ERP.Core.Domains.RecoveredPurchases.RecoveredPurchase", "RecoveredPurchase").WithMany("RecoveredPurchaseDetails").HasForeignKey(new string[] { "RecoveredPurchaseId" }).OnDelete(DeleteBehavior.Cascade);
			});
			modelBuilder.Entity("IxdaLor.ERP.Core.Domains.RecoveredPurchases.RecoveredPurchase", delegate (EntityTypeBuilder b)
			{
				// RecoveredPurchases go with their PurchaseInvoice.
				b.HasOne("IxdaLor.ERP.Core.Domains.PurchaseInvoices.PurchaseInvoice", "PurchaseInvoice").WithMany("RecoveredPurchases").HasForeignKey(new string[] { "PurchaseInvoiceId" }).OnDelete(DeleteBehavior.Cascade);
				// Restrict means a User referenced by a RecoveredPurchase cannot be removed while
				// that row remains. Users already cascade to PurchaseInvoices and from there into
				// this table, so a direct cascade would be a second path.
				b.HasOne("IxdaLor.ERP.Core.Domains.User", "User").WithMany("RecoveredPurchases").HasForeignKey(new string[] { "UserId" }).OnDelete(DeleteBehavior.Restrict);
			});
			modelBuilder.Entity("IxdaLor.ERP.Core.Domains.RecoveredSales.RecoveredSale", delegate (EntityTypeBuilder b)
			{
				// RecoveredSales go with their SalesInvoice.
				b.HasOne("IxdaLor.ERP.Core.Domains.SalesInvoices.SalesInvoice", "SalesInvoice").WithMany("RecoveredSales").HasForeignKey(new string[] { "SalesInvoiceId" }).OnDelete(DeleteBehavior.Cascade);
				// Restrict means a User referenced by a RecoveredSale cannot be removed while that
				// row remains. Users already cascade to SalesInvoices and from there into this
				// table, so a direct cascade would be a second path.
				b.HasOne("IxdaLor.ERP.Core.Domains.User", "User").WithMany("RecoveredSales").HasForeignKey(new string[] { "UserId" }).OnDelete(DeleteBehavior.Restrict);
			});
			modelBuilder.Entity("IxdaLor.ERP.Core.Domains.RecoveredSales.RecoveredSaleDetail", delegate (EntityTypeBuilder b)
			{
				b.HasOne("IxdaLor.ERP.Core.Domains.ItemComponent.ItemMeasureUnit", "ItemMeasureUnit").WithMany("RecoveredSaleDetails").HasForeignKey(new string[] { "ItemMeasureUnitId" }).OnDelete(DeleteBehavior.Cascade);
				b.HasOne("IxdaLor.ERP.Core.Domains.RecoveredSales.RecoveredSale", "RecoveredSale").WithMany("RecoveredSaleDetails").HasForeignKey(new string[] { "RecoveredSaleId" }).OnDelete(DeleteBehavior.Cascade);
			});
			modelBuilder.Entity("IxdaLor.ERP.Core.Domains.SalesInvoices.SalesDetailLocation", delegate (EntityTypeBuilder b)
			{
				// SalesDetailLocations go with the InventoryDetail they refer to.
				b.HasOne("IxdaLor.ERP.Core.Domains.InventoryDetails.InventoryDetail", "InventoryDetail").WithMany("SalesDetailLocations").HasForeignKey(new string[] { "InventoryDetailId" }).OnDelete(DeleteBehavior.Cascade);
				// Restrict means a SalesInvoiceDetail that still has SalesDetailLocations cannot
				// be deleted. Items already reach this table through InventoryDetails, and also
				// through ItemMeasureUnits and SalesInvoiceDetails, so cascading here would join
				// two cascade paths from Items.
				b.HasOne("IxdaLor.ERP.Core.Domains.SalesInvoices.SalesInvoiceDetail", "SalesDetail").WithMany("SalesDetailLocations").HasForeignKey(new string[] { "SalesDetailId" }).OnDelete(DeleteBehavior.Restrict);
			});
			modelBuilder.Entity("IxdaLor.ERP.Core.Domains.SalesInvoices.SalesInvoice", delegate (EntityTypeBuilder b)
			{
				// MarketerAccountId is nullable, so this link is optional. With Restrict, an
				// Account used as a marketer account cannot be deleted while an invoice refers to
				// it.
				b.HasOne("IxdaLor.ERP.Core.Domains.AccountingComponent.BonodAccount.Account", "MarketerAccount").WithMany("MarketerAccountSales").HasForeignKey(new string[] { "MarketerAccountId" }).OnDelete(DeleteBehavior.Restrict);
				// PaymentAccount is Restrict and TargetAccount is Cascade, for the same reason as
				// on PurchaseInvoice: both point into Accounts, and two cascading keys would give
				// SQL Server two paths into SalesInvoices.
				b.HasOne("IxdaLor.ERP.Core.Domains.AccountingComponent.BonodAccount.Account", "PaymentAccount").WithMany("PaymentAccountSales").HasForeignKey(new string[] { "PaymentAccountId" }).OnDelete(DeleteBehavior.Restrict);
				b.HasOne("IxdaLor.ERP.Core.Domains.AccountingComponent.BonodAccount.Account", "TargetAccount").WithMany("TargetAccountSales").HasForeignKey(new string[] { "TargetAccountId" }).OnDelete(DeleteBehavior.Cascade);
				// Deleting a User deletes that user's SalesInvoices, which goes on to their
				// details, commissions and recovered sales.
				b.HasOne("IxdaLor.ERP.Core.Domains.User", "User").WithMany("SalesInvoices").HasForeignKey(new string[] { "UserId" }).OnDelete(DeleteBehavior.Cascade);
			});
			modelBuilder.Entity("IxdaLor.ERP.Core.Domains.SalesInvoices.SalesInvoiceDetail", delegate (EntityTypeBuilder b)
			{
				b.HasOne("IxdaLor.ERP.Core.Domains.ItemComponent.ItemMeasureUnit", "ItemMeasureUnit").WithMany("SalesInvoiceDetails").HasForeignKey(new string[] { "ItemMeasureUnitId" }).OnDelete(DeleteBehavior.Cascade);
				b.HasOne("IxdaLor.ERP.Core.Domains.SalesInvoices.SalesInvoice", "SalesInvoice").WithMany("SalesInvoiceDetails").HasForeignKey(new string[] { "SalesInvoiceId" }).OnDelete(DeleteBehavior.Cascade);
			});
			modelBuilder.Entity("IxdaLor.ERP.Core.Domains.Sessions.Session", delegate (EntityTypeBuilder b)
			{
				// Sessions, and through them their SessionDetails, go with their User.
				b.HasOne("IxdaLor.ERP.Core.Domains.User", "User").WithMany("Sessions").HasForeignKey(new string[] { "UserId" }).OnDelete(DeleteBehavior.Cascade);
			});
			modelBuilder.Entity("IxdaLor.ERP.Core.Domains.Sessions.SessionDetail", delegate (EntityTypeBuilder b)
			{
				// SessionDetails also go with the PaymentAccount they reference.
				b.HasOne("IxdaLor.ERP.Core.Domains.AccountingComponent.BonodAccount.Account", "PaymentAccount").WithMany("SessionDetails").HasForeignKey(new string[] { "PaymentAccountId" }).OnDelete(DeleteBehavior.Cascade);
				b.HasOne("IxdaLor.ERP.Core.Domains.Sessions.Session", "Session").WithMany("SessionDetails").HasForeignKey(new string[] { "SessionId" }).OnDelete(DeleteBehavior.Cascade);
			});
			modelBuilder.Entity("IxdaLor.ERP.Core.Domains.Supplier", delegate (EntityTypeBuilder b)
			{
				// Supplier is one-to-one with Account, like Customer. Its link to Places uses
				// StreetId as the key column under the navigation name Place, so deleting that
				// Place removes the Supplier.
				b.HasOne("IxdaLor.ERP.Core.Domains.AccountingComponent.BonodAccount.Account", "Account").WithOne("Supplier").HasForeignKey("IxdaLor.ERP.Core.Domains.Supplier", new string[] { "AccountId" }).OnDelete(DeleteBehavior.Cascade);
				b.HasOne("IxdaLor.ERP.Core.Domains.Places.Place", "Place").WithMany("Suppliers").HasForeignKey(new string[] { "StreetId" }).OnDelete(DeleteBehavior.Cascade);
			});
			modelBuilder.Entity("IxdaLor.ERP.Core.Domains.Treasuries.Treasury", delegate (EntityTypeBuilder b)
			{
				// Treasury is one-to-one with Account and is deleted with it.
				b.HasOne("IxdaLor.ERP.Core.Domains.AccountingComponent.BonodAccount.Account", "Account").WithOne("Treasury").HasForeignKey("IxdaLor.ERP.Core.Domains.Treasuries.Treasury", new string[] { "AccountId" }).OnDelete(DeleteBehavior.Cascade);
			});
			modelBuilder.Entity("IxdaLor.ERP.Core.Domains.User", delegate (EntityTypeBuilder b)
			{
				// Deleting a Group deletes its Users. Each User's delete cascades to Sessions,
				// SalesInvoices, PurchaseInvoices, Vouchers, UserLogs, ItemDamages and
				// InventoryMovements. RecoveredPurchases and RecoveredSales are not in that list,
				// because their link to User is Restrict.
				b.HasOne("IxdaLor.ERP.Core.Domains.Group", "Group").WithMany("Users").HasForeignKey(new string[] { "GroupId" }).OnDelete(DeleteBehavior.Cascade);
			});
			modelBuilder.Entity("IxdaLor.ERP.Core.Domains.UserLogs.UserLog", delegate (EntityTypeBuilder b)
			{
				b.HasOne("IxdaLor.ERP.Core.Domains.User", "User").WithMany("UserLogs").HasForeignKey(new string[] { "UserId" }).OnDelete(DeleteBehavior.Cascade);
			});
			modelBuilder.Entity("IxdaLor.ERP.Core.Domains.Vouchers.Voucher", delegate (EntityTypeBuilder b)
			{
				// BankId is optional and no OnDelete is set, so deleting a Bank does not remove
				// its Vouchers. The database refuses the delete while any Voucher still refers to
				// the Bank, unless EF Core has cleared BankId on the Vouchers it has loaded.
				b.HasOne("IxdaLor.ERP.Core.Domains.Bank", "Bank").WithMany("Vouchers").HasForeignKey(new string[] { "BankId" });
				// PaymentAccount is Restrict and TargetAccount is Cascade, since both point into
				// Accounts and two cascading keys would form two cascade paths into Vouchers. An
				// Account used to pay a voucher cannot be deleted while the voucher exists.
				b.HasOne("IxdaLor.ERP.Core.Domains.AccountingComponent.BonodAccount.Account", "PaymentAccount").WithMany("PaymentAccountVouchers").HasForeignKey(new string[] { "PaymentAccountId" }).OnDelete(DeleteBehavior.Restrict);
				b.HasOne("IxdaLor.ERP.Core.Domains.AccountingComponent.BonodAccount.Account", "TargetAccount").WithMany("TargetAccountVouchers").HasForeignKey(new string[] { "TargetAccountId" }).OnDelete(DeleteBehavior.Cascade);
				// Vouchers go with the User they reference.
				b.HasOne("IxdaLor.ERP.Core.Domains.User", "User").WithMany("Vouchers").HasForeignKey(new string[] { "UserId" }).OnDelete(DeleteBehavior.Cascade);

			});
		}
	}
}
