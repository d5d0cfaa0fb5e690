/*
 * Describes the whole ERP data model to EF Core as it stands once the AddCoulumnInPurchase
 * migration has been applied, and it does not touch the database itself. BuildTargetModel first
 * gives each entity its columns, SQL types, lengths, key, indexes and table name. It then reopens
 * the same entities, named by identical full type-name strings, to declare how they reference each
 * other and what a delete does to the dependent rows. Accounts sit at the centre: customers,
 * suppliers, expenses and treasuries each hang off one account, and invoices and vouchers point at
 * accounts as payment and target sides. This description has to match the schema that Up produces,
 * including the two PurchaseInvoices columns it adds.
 */
using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;

namespace IxdaLor.ERP.Infrastructure.Migrations
{
    public partial class AddCoulumnInPurchase
    {
        /// <summary>
        /// Overrides Migration.BuildTargetModel, which EF Core calls to get the model state this
        /// migration leads to. Entities are named by full type-name strings, not CLR types, so
        /// moving or renaming a domain class leaves this description unchanged. The name in each
        /// entity block and in its relationship block must be spelled identically for the two
        /// blocks to describe the same entity.
        /// </summary>
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
#pragma warning disable 612, 618
            // Sets three model-wide annotations: the EF Core product version this model was
            // described with, SQL Server's 128-character limit on identifier names (longer index
            // or constraint names are shortened to fit), and IdentityColumn as the default
            // value-generation strategy for numeric keys. Every key declared below is a Guid, so
            // new key values come from ValueGeneratedOnAdd.
            modelBuilder
                .HasAnnotation("ProductVersion", "2.2.6-servicing-10079")
                .HasAnnotation("Relational:MaxIdentifierLength", 128)
                .HasAnnotation("SqlServer:ValueGenerationStrategy", Microsoft.EntityFrameworkCore.Metadata.SqlServerValueGenerationStrategy.IdentityColumn);

            // An Account must sit under one accounts-tree node through its required
            // AccountsTreeId. Many other tables reference accounts, so the delete rules declared
            // in the relationship block decide whether an account can be removed.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.AccountingComponent.BonodAccount.Account", b =>
                {
                    // For a Guid key, ValueGeneratedOnAdd lets EF Core fill in a new value when an
                    // entity is added with an empty Guid, so callers do not have to set Id. Every
                    // entity below repeats this pattern.
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<Guid>("AccountsTreeId");

                    // decimal(18, 3) keeps 15 digits before the point and 3 after, so the largest
                    // balance it can store is 999,999,999,999,999.999. Most money and rate columns
                    // in this model use the same precision.
                    b.Property<decimal>("Balance")
                        .HasColumnType("decimal(18, 3)");

                    b.Property<bool>("IsActive");

                    // IsRequired makes the column NOT NULL, and HasMaxLength(1000) maps it to
                    // nvarchar(1000) on SQL Server. The database rejects a longer name when it is
                    // saved; it does not cut it to fit.
                    b.Property<string>("Name")
                        .IsRequired()
                        .HasMaxLength(1000);

                    b.Property<string>("Number")
                        .IsRequired()
                        .HasMaxLength(255);

                    // The Date column type keeps only the calendar day, so a RegisterDate set to
                    // 10:45 in the morning reads back as midnight of the same day.
                    b.Property<DateTime>("RegisterDate")
                        .HasColumnType("Date");

                    // byte maps to tinyint, so only values from 0 to 255 fit. This model fixes
                    // that range and nothing more about what the values mean.
                    b.Property<byte>("Type");

                    b.HasKey("Id");

                    // An index on a foreign-key column speeds up fetching all the accounts under
                    // one tree node. It also speeds up the check SQL Server runs when a node is
                    // deleted.
                    b.HasIndex("AccountsTreeId");

                    b.ToTable("Accounts");
                });

            // Each AccountDetail line belongs to exactly one Account through its required
            // AccountId. It carries separate Debtor and Creditor amounts and a Balance, all at
            // decimal(18, 3).
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.AccountingComponent.BonodAccount.AccountDetail", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<Guid>("AccountId");

                    b.Property<decimal>("Balance")
                        .HasColumnType("decimal(18, 3)");

                    b.Property<decimal>("Creditor")
                        .HasColumnType("decimal(18, 3)");

                    // Unlike most date fields here, Date has no HasColumnType, so SQL Server
                    // stores it as datetime2 and keeps the time of day. A comparison with a
                    // day-only column has to allow for that time part.
                    b.Property<DateTime>("Date");

                    b.Property<decimal>("Debtor")
                        .HasColumnType("decimal(18, 3)");

                    b.Property<string>("Note")
                        .HasMaxLength(500);

                    // Nullable int, so a detail line can have no operation number. OperationType
                    // below is a plain int, so it always has a value, 0 unless one is set.
                    b.Property<int?>("OperationNumber");

                    b.Property<int>("OperationType");

                    b.HasKey("Id");

                    b.HasIndex("AccountId");

                    b.ToTable("AccountDetails");
                });

            // AccountsTree nodes form a hierarchy through the nullable ParentId, and a node whose
            // ParentId is null is a root. Level, Nature and the two permission-like flags are
            // stored as plain columns beside it.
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

                    // Because the type is Guid?, a node can exist without a parent. A plain Guid
                    // would require a parent on every node and leave no room for a root.
                    b.Property<Guid?>("ParentId");

                    b.HasKey("Id");

                    b.HasIndex("ParentId");

                    b.ToTable("AccountsTrees");
                });

            // A Bank has only a Name and an IsDeleted flag. Payment methods reference it through a
            // required BankId, and vouchers through an optional one.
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

            // Currency holds its own ExchangeRate at decimal(18, 3). Purchase invoices store
            // ExchangeRate and NewExchangeRate in columns of their own, so changing a currency's
            // rate leaves the values already saved on invoices as they were.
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

            // A CustomerCommission ties one Value to an Account and a SalesInvoice, both required.
            // IsPaid is a stored flag with no link to any payment row in this model.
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

            // A Customer is one-to-one with an Account: AccountId is required here and the unique
            // index below enforces one customer per account.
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

                    // MaximumPaymentPeriod and AllowedValue are plain stored numbers. This model
                    // puts no check on them against invoices or balances.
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

                    // The unique index makes the one-to-one link hold in the database: inserting a
                    // second customer whose AccountId is already used fails. Expense, Supplier and
                    // Treasury use the same pattern on AccountId, and Marketer and Market use it
                    // on CustomerId.
                    b.HasIndex("AccountId")
                        .IsUnique();

                    b.ToTable("Customers");
                });

            // An Expense has no amount column. It pairs a Classification with one Account
            // (one-to-one), and the amounts charged to purchases are recorded per invoice in
            // PurchaseExpense.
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

            // A Group is reached by users and by permission links, and both are removed by cascade
            // when the group is deleted.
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

            // GroupPermission is the link row of a many-to-many between Group and Permission, with
            // a key of its own.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.GroupPermission", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<Guid>("GroupId");

                    b.Property<Guid>("PermissionId");

                    // Each foreign-key column gets its own index, but the (GroupId, PermissionId)
                    // pair has no unique index, so the database accepts the same permission linked
                    // twice to one group.
                    b.HasKey("Id");

                    b.HasIndex("GroupId");

                    b.HasIndex("PermissionId");

                    b.ToTable("GroupPermissions");
                });

            // An Inventory is a stock location with an Area, a RentValue and a day-only StartDate.
            // PurchaseInvoices, stock lots, damage details and movements all reference it.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.Inventory", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd();

                    // float maps to SQL real, a single-precision type with about seven significant
                    // digits, so an area such as 12345.678 can read back slightly changed.
                    b.Property<float>("Area");

                    b.Property<bool>("IsDeleted");

                    b.Property<string>("Name")
                        .HasMaxLength(1000);

                    // PlaseId has no HasMaxLength, so it becomes nvarchar(max) and allows null. No
                    // relationship is declared on it, so the database does not link it to Places.
                    b.Property<string>("PlaseId");

                    b.Property<decimal>("RentValue")
                        .HasColumnType("decimal(18, 3)");

                    b.Property<DateTime>("StartDate")
                        .HasColumnType("Date");

                    b.HasKey("Id");

                    b.ToTable("Inventories");
                });

            // An InventoryDetail is a stock lot: one Item in one Inventory, traced to the purchase
            // line it came from, with its AvailableQuantity, PurchasePrice and PurchaseExpenses.
            // Sales draw on lots through SalesDetailLocation.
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

                    // Required link back to the purchase line that created this lot. Its delete
                    // rule is Restrict, so a purchase line cannot be removed while any of its lots
                    // still exist.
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

            // Each movement detail records one item moved under a movement, counted in boxes and
            // in pieces.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.InventoryMovementDetails.InventoryMovementDetail", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<Guid>("InventoryMovementId");

                    b.Property<Guid>("ItemId");

                    // SizingBoxQuantity and SizingPieceQuantity are stored side by side, and the
                    // row holds no conversion between them. A total in pieces has to be worked out
                    // from the item's own figures.
                    b.Property<int>("SizingBoxQuantity");

                    b.Property<int>("SizingPieceQuantity");

                    b.HasKey("Id");

                    b.HasIndex("InventoryMovementId");

                    b.HasIndex("ItemId");

                    b.ToTable("InventoryMovementDetails");
                });

            // An InventoryMovement moves stock between two inventories, so it has two required
            // foreign keys into Inventories, From and To, plus the user who recorded it and a
            // Number.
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

                    // Separate indexes on FromInventoryId and ToInventoryId let movements out of
                    // an inventory and movements into it be found on their own. Both are also
                    // checked when an inventory is deleted.
                    b.HasIndex("FromInventoryId");

                    b.HasIndex("ToInventoryId");

                    b.HasIndex("UserId");

                    b.ToTable("InventoryMovemens");
                });

            // A Category forms a tree through the nullable ParentId, in the same way as
            // AccountsTree and Place. Name is optional here.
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

            // An Item belongs to one Category through its required CategoryId. It stores packing
            // figures such as BoxesBalaita, Boxescontainer20, Boxescontainer40 and Weightbox as
            // plain numbers.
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

                    // ItemNumber has no index, unique or otherwise, so the database does not stop
                    // two items from sharing a number.
                    b.Property<int>("ItemNumber");

                    b.Property<int>("MinimumQuantity");

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasMaxLength(1000);

                    b.Property<int>("NumberAlarmDays");

                    b.Property<int>("Sizelevel");

                    b.Property<string>("Tariff")
                        .HasMaxLength(1000);

                    // Weightbox is a float, so it is stored as single-precision real like
                    // Inventory.Area.
                    b.Property<float>("Weightbox");

                    b.HasKey("Id");

                    b.HasIndex("CategoryId");

                    b.ToTable("Items");
                });

            // ItemMeasureUnit pairs an Item with a MeasureUnit and gives that pair its own Price,
            // Quantity and Barcode. Purchase, sale and return lines and item movements reference
            // this row, not the item, so the unit and price go with each line.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.ItemComponent.ItemMeasureUnit", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd();

                    // 4000 is the largest fixed nvarchar length on SQL Server. Past it, the column
                    // would have to be nvarchar(max).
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

            // An ItemMovement records a Quantity against one item-and-unit pair on a day-only
            // Date, with an optional Note of up to 1000 characters.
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

            // Each damage detail names the Inventory, the ItemDamage header and the Item involved,
            // all required, with box and piece counts as in movement details.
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

            // ItemDamage is the header for damage details, with a Number, a day-only Date, a
            // TotalPrice and the user who recorded it.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.ItemDamages.ItemDamage", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd();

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

            // A Marketer extends exactly one Customer, enforced by the unique index on CustomerId
            // below. It points into Places twice, once as MarketingAreaId and once as StreetId.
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

                    // The unique index on CustomerId lets a customer be a marketer at most once. A
                    // second Marketer row for the same customer fails in the database.
                    b.HasIndex("CustomerId")
                        .IsUnique();

                    b.HasIndex("MarketingAreaId");

                    b.HasIndex("StreetId");

                    b.ToTable("Marketers");
                });

            // A Market also extends exactly one Customer through a unique CustomerId and is placed
            // on a street in Places.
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

            // A PaymentMethod ties a required BankAccountNumber to both an Account and a Bank.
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

            // A Permission is only a Name. Groups reach it through GroupPermission rows.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.Permission", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<string>("Name")
                        .HasMaxLength(255);

                    b.HasKey("Id");

                    b.ToTable("Permissions");
                });

            // Places form one tree through ParentId. Marketers, markets and suppliers all
            // reference Places for streets and marketing areas.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.Places.Place", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasMaxLength(1000);

                    b.Property<Guid?>("ParentId");

                    // PlaceType is an int stored on each node. Nothing in this model ties it to
                    // the node's depth or to its parent's type.
                    b.Property<int>("PlaceType");

                    b.HasKey("Id");

                    b.HasIndex("ParentId");

                    b.ToTable("Places");
                });

            // A PurchaseExpense charges one Expense on one PurchaseInvoice with a Value at
            // decimal(18, 3).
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

            // PurchaseInvoice is the purchase header. It requires a currency, a receiving
            // inventory, a payment account, a target account and a user, all as Guid foreign keys.
            // Its totals (Totel, TotelExpenses, TotelLiby, TotelReduction) are stored columns and
            // are not computed in the database, so they change only when they are written.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.PurchaseInvoices.PurchaseInvoice", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<int>("Classification");

                    b.Property<Guid>("CurrencyId");

                    b.Property<DateTime>("Date")
                        .HasColumnType("Date");

                    // ExchangeRate is stored on the invoice itself, so later edits to the Currency
                    // row do not change it.
                    b.Property<decimal>("ExchangeRate")
                        .HasColumnType("decimal(18, 3)");

                    b.Property<DateTime>("ExpectedArravalDate")
                        .HasColumnType("Date");

                    b.Property<DateTime>("ExpectedExitDate")
                        .HasColumnType("Date");

                    b.Property<string>("ImagePath")
                        .HasMaxLength(1000);

                    b.Property<Guid>("InventoryId");

                    // Month is a byte (0 to 255) and Year an int. Both are stored beside Date, and
                    // this model does not derive them from it.
                    b.Property<byte>("Month");

                    // NewExchangeRate and TotelLiby below are the two columns that the Up method
                    // of this migration adds. Invoices that existed before it read 0 in both.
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

                    // Totel is a stored total, so changing detail lines leaves it unchanged until
                    // code writes a new value.
                    b.Property<decimal>("Totel")
                        .HasColumnType("decimal(18, 3)");

                    b.Property<decimal>("TotelExpenses")
                        .HasColumnType("decimal(18, 3)");

                    // Added by this migration as NOT NULL with a default of 0, so older rows hold
                    // 0 here and not null.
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

            // Each purchase line ties one item-and-unit pair to its invoice with Quantity, Price,
            // LibyPrice, Reduction, TotelReduction and TotalExpenses. Stock lots in
            // InventoryDetails point back at these lines.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.PurchaseInvoices.PurchaseInvoicedetail", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<DateTime>("ExpiryDate")
                        .HasColumnType("Date");

                    b.Property<Guid>("ItemMeasureUnitId");

                    // LibyPrice sits beside Price at the same decimal(18, 3) precision. This model
                    // holds no rule linking the two, such as through the invoice's exchange rate.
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

            // A RecoveredPurchaseDetail returns a Quantity of one item-and-unit pair at a Price
            // under a RecoveredPurchase header.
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

            // A RecoveredPurchase refers back to the PurchaseInvoice it returns goods from, with a
            // Number, a Totel and the user who recorded it.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.RecoveredPurchases.RecoveredPurchase", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd();

                    // Date has no column type here, so it is stored as datetime2 with the time of
                    // day. RecoveredSale.Date below keeps only the day.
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

            // A RecoveredSale refers back to the SalesInvoice it returns goods from, with a
            // day-only Date, a Number, a Total and the recording user.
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

            // A RecoveredSaleDetail returns a Quantity of one item-and-unit pair under a
            // RecoveredSale header.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.RecoveredSales.RecoveredSaleDetail", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<Guid>("ItemMeasureUnitId");

                    // Price and TotalPrice have no HasColumnType, so they take the SQL Server
                    // provider's default decimal mapping, which in EF Core 2.2 is decimal(18, 2).
                    // A third digit after the point is therefore not kept here, unlike the
                    // decimal(18, 3) columns elsewhere.
                    b.Property<decimal>("Price");

                    b.Property<int>("Quantity");

                    b.Property<Guid>("RecoveredSaleId");

                    b.Property<decimal>("TotalPrice");

                    b.HasKey("Id");

                    b.HasIndex("ItemMeasureUnitId");

                    b.HasIndex("RecoveredSaleId");

                    b.ToTable("RecoveredSaleDetails");
                });

            // A SalesDetailLocation ties one sales line to one stock lot (InventoryDetail) with
            // the Quantity taken from that lot, an OrderNumber and a RecoveredQuantity.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.SalesInvoices.SalesDetailLocation", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<Guid>("InventoryDetailId");

                    b.Property<int>("OrderNumber");

                    b.Property<int>("Quantity");

                    // RecoveredQuantity sits beside Quantity as a plain int. The database does not
                    // check that it stays within Quantity.
                    b.Property<int>("RecoveredQuantity");

                    b.Property<Guid>("SalesDetailId");

                    b.HasKey("Id");

                    b.HasIndex("InventoryDetailId");

                    b.HasIndex("SalesDetailId");

                    b.ToTable("SalesDetailLocation");
                });

            // SalesInvoice is the sales header. It has three Account links (marketer, payment and
            // target), a user, and stored totals TotalValue, TotalReduction, NetValue and
            // PaidValue.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.SalesInvoices.SalesInvoice", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<DateTime>("Date");

                    // Nullable, so a sale can have no marketer account. PaymentAccountId and
                    // TargetAccountId below are required.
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

            // Each sales line ties one item-and-unit pair to its invoice with Quantity, Price,
            // Reduction, InvoicePercentageReduction, TotalPrice and NetValue.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.SalesInvoices.SalesInvoiceDetail", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd();

                    // These amounts are all stored values at decimal(18, 3). The database does not
                    // recompute NetValue from Price, Quantity or the reductions.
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

            // A Supplier is one-to-one with an Account through a unique AccountId and sits on a
            // street in Places through its required StreetId.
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

                    // OwnarName is required and capped at 1000 characters, while Email,
                    // EnglishName and Note are optional.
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

            // A Treasury is one-to-one with an Account through a unique AccountId. It keeps two
            // stored flags, IsAvailable and IsDelete.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.Treasuries.Treasury", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<Guid>("AccountId");

                    b.Property<bool>("IsAvailable");

                    // IsDelete is only a flag. Nothing in the model hides flagged rows, so queries
                    // must filter on it themselves.
                    b.Property<bool>("IsDelete");

                    b.HasKey("Id");

                    b.HasIndex("AccountId")
                        .IsUnique();

                    b.ToTable("Treasuries");
                });

            // Each User belongs to one Group through its required GroupId. Invoices, vouchers,
            // movements, damages and returns all record the user who made them.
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

            // A Voucher moves an amount between a payment account and a target account. It holds
            // Value, Paid, Discount and Balance, an optional bank and CheckNumber, and the
            // recording user.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.Vouchers.Voucher", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<decimal>("Balance")
                        .HasColumnType("decimal(18, 3)");

                    // BankId is nullable, so a voucher can have no bank at all, and then
                    // CheckNumber can also stay empty.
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

            // From here the same entities are reopened to declare their relationships. HasOne
            // names the principal type and this side's navigation, WithMany or WithOne names the
            // matching navigation on the principal, HasForeignKey binds the Guid column declared
            // above, and OnDelete sets what the database does to these rows when the principal row
            // is deleted.
            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.AccountingComponent.BonodAccount.Account", b =>
                {
                    // Cascade: deleting a tree node deletes its accounts and, through the cascade
                    // below, their detail lines. The whole delete still fails if any of those
                    // accounts is held by a Restrict link, for example as a PaymentAccount.
                    b.HasOne("IxdaLor.ERP.Core.Domains.AccountingComponent.BonodAccount.AccountsTree", "AccountsTree")
                        .WithMany("Accounts")
                        .HasForeignKey("AccountsTreeId")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.AccountingComponent.BonodAccount.AccountDetail", b =>
                {
                    // Deleting an Account removes its AccountDetail lines with it.
                    b.HasOne("IxdaLor.ERP.Core.Domains.AccountingComponent.BonodAccount.Account", "Account")
                        .WithMany("AccountDetails")
                        .HasForeignKey("AccountId")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.AccountingComponent.BonodAccount.AccountsTree", b =>
                {
                    // No OnDelete is given for this optional self-reference, so EF Core's default
                    // for optional relationships applies. The database neither cascades nor nulls
                    // the children, so a parent can be deleted only if it has no children, or if
                    // EF Core has them loaded and sets their ParentId to null first.
                    b.HasOne("IxdaLor.ERP.Core.Domains.AccountingComponent.BonodAccount.AccountsTree", "Parent")
                        .WithMany("Childerens")
                        .HasForeignKey("ParentId");
                });

            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.CustomerCommissions.CustomerCommission", b =>
                {
                    // Restrict: an Account with commission rows cannot be deleted while they
                    // remain. Cascade here would reach commissions both directly and through
                    // SalesInvoice.TargetAccount, two cascade paths that SQL Server refuses to
                    // create.
                    b.HasOne("IxdaLor.ERP.Core.Domains.AccountingComponent.BonodAccount.Account", "Account")
                        .WithMany("CustomerCommissions")
                        .HasForeignKey("AccountId")
                        .OnDelete(DeleteBehavior.Restrict);

                    // Deleting a SalesInvoice removes its commission rows with it.
                    b.HasOne("IxdaLor.ERP.Core.Domains.SalesInvoices.SalesInvoice", "SalesInvoice")
                        .WithMany("CustomerCommissions")
                        .HasForeignKey("SalesInvoiceId")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.Customers.Customer", b =>
                {
                    // Naming Customer in HasForeignKey puts the key on the customer side of the
                    // one-to-one. Deleting the Account deletes its Customer, which in turn
                    // cascades to that customer's Marketer and Market rows.
                    b.HasOne("IxdaLor.ERP.Core.Domains.AccountingComponent.BonodAccount.Account", "Account")
                        .WithOne("Customer")
                        .HasForeignKey("IxdaLor.ERP.Core.Domains.Customers.Customer", "AccountId")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.Expenses.Expense", b =>
                {
                    // Deleting the Account deletes its Expense. If PurchaseExpense rows still use
                    // that expense, their Restrict link makes the whole delete fail.
                    b.HasOne("IxdaLor.ERP.Core.Domains.AccountingComponent.BonodAccount.Account", "Account")
                        .WithOne("Expenses")
                        .HasForeignKey("IxdaLor.ERP.Core.Domains.Expenses.Expense", "AccountId")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.GroupPermission", b =>
                {
                    // Deleting a Group or a Permission removes its link rows, so neither delete is
                    // blocked by existing links.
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
                    // Deleting an Inventory removes its stock lots. Any lot still drawn on by a
                    // sales location blocks that, because of the Restrict below.
                    b.HasOne("IxdaLor.ERP.Core.Domains.Inventory", "Inventory")
                        .WithMany("InventoryDetails")
                        .HasForeignKey("InventoryId")
                        .OnDelete(DeleteBehavior.Cascade);

                    // Deleting an Item removes its lots in every inventory.
                    b.HasOne("IxdaLor.ERP.Core.Domains.ItemComponent.Item", "Item")
                        .WithMany("InventoryDetails")
                        .HasForeignKey("ItemId")
                        .OnDelete(DeleteBehavior.Cascade);

                    // Restrict: deleting a PurchaseInvoice cascades to its lines, but if any line
                    // has produced a lot, this link makes the whole delete fail. Cascade here
                    // would reach lots from Items both directly and through ItemMeasureUnit and
                    // the purchase lines, which SQL Server refuses.
                    b.HasOne("IxdaLor.ERP.Core.Domains.PurchaseInvoices.PurchaseInvoicedetail", "PurchaseInvoicedetail")
                        .WithMany("InventoryDetails")
                        .HasForeignKey("PurchaseInvoicedetailId")
                        .OnDelete(DeleteBehavior.Restrict);
                });

            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.InventoryMovementDetails.InventoryMovementDetail", b =>
                {
                    // Deleting a movement header removes its detail lines.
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
                    // Both From and To use Restrict: two cascading keys from Inventories into the
                    // same table would be two cascade paths, which SQL Server refuses. So an
                    // inventory that any movement leaves from or arrives at cannot be deleted.
                    b.HasOne("IxdaLor.ERP.Core.Domains.Inventory", "FromInventory")
                        .WithMany("FromInventoryMovements")
                        .HasForeignKey("FromInventoryId")
                        .OnDelete(DeleteBehavior.Restrict);

                    // Same rule as FromInventory: any movement into an inventory blocks deleting
                    // it.
                    b.HasOne("IxdaLor.ERP.Core.Domains.Inventory", "ToInventory")
                        .WithMany("ToInventoryMovements")
                        .HasForeignKey("ToInventoryId")
                        .OnDelete(DeleteBehavior.Restrict);

                    // Deleting a User deletes the inventory movements it recorded, together with
                    // their detail lines.
                    b.HasOne("IxdaLor.ERP.Core.Domains.User", "User")
                        .WithMany("InventoryMovements")
                        .HasForeignKey("UserId")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.ItemComponent.Category", b =>
                {
                    // Same optional self-reference and default delete rule as AccountsTree.Parent.
                    b.HasOne("IxdaLor.ERP.Core.Domains.ItemComponent.Category", "Parent")
                        .WithMany("categories")
                        .HasForeignKey("ParentId");
                });

            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.ItemComponent.Item", b =>
                {
                    // Deleting a Category deletes its items, and by cascade their measure units,
                    // lots, movement details and damage details. The delete fails if any
                    // restricted sales location or purchase-line lot is reached along the way.
                    b.HasOne("IxdaLor.ERP.Core.Domains.ItemComponent.Category", "Category")
                        .WithMany("Items")
                        .HasForeignKey("CategoryId")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.ItemComponent.ItemMeasureUnit", b =>
                {
                    // Deleting an Item removes its item-and-unit pairs, and through them the
                    // purchase, sale and return lines and item movements that use them.
                    b.HasOne("IxdaLor.ERP.Core.Domains.ItemComponent.Item", "Item")
                        .WithMany("ItemMeasureUnits")
                        .HasForeignKey("ItemId")
                        .OnDelete(DeleteBehavior.Cascade);

                    // Deleting a MeasureUnit also removes every item-and-unit pair that uses it,
                    // with the same cascade onward.
                    b.HasOne("IxdaLor.ERP.Core.Domains.ItemComponent.MeasureUnit", "MeasureUnit")
                        .WithMany("ItemMeasureUnits")
                        .HasForeignKey("MeasureUnitId")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.ItemComponent.ItemMovements.ItemMovement", b =>
                {
                    // Deleting an item-and-unit pair removes its item movements.
                    b.HasOne("IxdaLor.ERP.Core.Domains.ItemComponent.ItemMeasureUnit", "ItemMeasureUnit")
                        .WithMany("ItemMovements")
                        .HasForeignKey("ItemMeasureUnitId")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.ItemDamageDetails.ItemDamageDetail", b =>
                {
                    // All three links cascade, so deleting the inventory, the damage header or the
                    // item removes the matching damage detail lines.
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
                    // Deleting a User deletes the damage headers it recorded and, by cascade,
                    // their details.
                    b.HasOne("IxdaLor.ERP.Core.Domains.User", "User")
                        .WithMany("ItemDamages")
                        .HasForeignKey("UserId")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.Marketers.Marketer", b =>
                {
                    // Deleting a Customer deletes its Marketer row.
                    b.HasOne("IxdaLor.ERP.Core.Domains.Customers.Customer", "Customer")
                        .WithOne("Marketer")
                        .HasForeignKey("IxdaLor.ERP.Core.Domains.Marketers.Marketer", "CustomerId")
                        .OnDelete(DeleteBehavior.Cascade);

                    // Restrict, because MarketingArea and Street both point into Places, and two
                    // cascading links would give SQL Server two cascade paths. A place used as any
                    // marketer's marketing area cannot be deleted.
                    b.HasOne("IxdaLor.ERP.Core.Domains.Places.Place", "MarketingArea")
                        .WithMany("MarketingAreas")
                        .HasForeignKey("MarketingAreaId")
                        .OnDelete(DeleteBehavior.Restrict);

                    // Deleting a place that is a marketer's street deletes that Marketer row.
                    b.HasOne("IxdaLor.ERP.Core.Domains.Places.Place", "Street")
                        .WithMany("MarketerStreets")
                        .HasForeignKey("StreetId")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.Markets.Market", b =>
                {
                    // Deleting a Customer deletes its Market row, and deleting its street place
                    // does the same.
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
                    // Deleting either the Account or the Bank removes the payment methods that use
                    // it.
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
                    // Same optional self-reference and default delete rule as the other trees, so
                    // child places block a database-side delete of their parent.
                    b.HasOne("IxdaLor.ERP.Core.Domains.Places.Place", "Parent")
                        .WithMany("Childrens")
                        .HasForeignKey("ParentId");
                });

            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.PurchaseExpenses.PurchaseExpense", b =>
                {
                    // Restrict: an Expense still charged on a purchase cannot be deleted. Cascade
                    // would reach these rows from Accounts both through Expense and through
                    // PurchaseInvoice.TargetAccount, which SQL Server refuses.
                    b.HasOne("IxdaLor.ERP.Core.Domains.Expenses.Expense", "Expense")
                        .WithMany("PurchaseExpenses")
                        .HasForeignKey("ExpenseId")
                        .OnDelete(DeleteBehavior.Restrict);

                    // Deleting a PurchaseInvoice removes its expense charges.
                    b.HasOne("IxdaLor.ERP.Core.Domains.PurchaseInvoices.PurchaseInvoice", "PurchaseInvoice")
                        .WithMany("PurchaseExpenses")
                        .HasForeignKey("PurchaseInvoiceId")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.PurchaseInvoices.PurchaseInvoice", b =>
                {
                    // Deleting a Currency or the receiving Inventory deletes the purchase invoices
                    // that use it, and those invoices' cascades follow.
                    b.HasOne("IxdaLor.ERP.Core.Domains.Currency", "Currency")
                        .WithMany("PurchaseInvoice")
                        .HasForeignKey("CurrencyId")
                        .OnDelete(DeleteBehavior.Cascade);

                    b.HasOne("IxdaLor.ERP.Core.Domains.Inventory", "Inventory")
                        .WithMany("PurchaseInvoice")
                        .HasForeignKey("InventoryId")
                        .OnDelete(DeleteBehavior.Cascade);

                    // Restrict on PaymentAccount and Cascade on TargetAccount, because two
                    // cascading keys from Accounts into this table would be two cascade paths. An
                    // account used as any purchase's payment account cannot be deleted.
                    b.HasOne("IxdaLor.ERP.Core.Domains.AccountingComponent.BonodAccount.Account", "PaymentAccount")
                        .WithMany("PaymentAccountPurchases")
                        .HasForeignKey("PaymentAccountId")
                        .OnDelete(DeleteBehavior.Restrict);

                    // Deleting the target account deletes its purchase invoices with their lines,
                    // expenses and returns. A line that has produced stock lots still blocks the
                    // delete.
                    b.HasOne("IxdaLor.ERP.Core.Domains.AccountingComponent.BonodAccount.Account", "TargetAccount")
                        .WithMany("TargetAccountPurchases")
                        .HasForeignKey("TargetAccountId")
                        .OnDelete(DeleteBehavior.Cascade);

                    // Deleting a User deletes the purchase invoices it recorded, subject to the
                    // same blocking rules.
                    b.HasOne("IxdaLor.ERP.Core.Domains.User", "User")
                        .WithMany("PurchaseInvoice")
                        .HasForeignKey("UserId")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.PurchaseInvoices.PurchaseInvoicedetail", b =>
                {
                    // Deleting an item-and-unit pair removes the purchase lines that use it.
                    b.HasOne("IxdaLor.ERP.Core.Domains.ItemComponent.ItemMeasureUnit", "ItemMeasureUnit")
                        .WithMany("PurchaseInvoicedetail")
                        .HasForeignKey("ItemMeasureUnitId")
                        .OnDelete(DeleteBehavior.Cascade);

                    // Deleting an invoice removes its lines, unless a line is held by a stock lot
                    // through the Restrict link on InventoryDetail.
                    b.HasOne("IxdaLor.ERP.Core.Domains.PurchaseInvoices.PurchaseInvoice", "PurchaseInvoice")
                        .WithMany("PurchaseInvoicedetails")
                        .HasForeignKey("PurchaseInvoiceId")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.RecoveredPurchaseDetails.RecoveredPurchaseDetail", b =>
                {
                    // Both links cascade, so deleting the item-and-unit pair or the return header
                    // removes these detail lines.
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
                    // Deleting a PurchaseInvoice deletes its returns and their detail lines.
                    b.HasOne("IxdaLor.ERP.Core.Domains.PurchaseInvoices.PurchaseInvoice", "PurchaseInvoice")
                        .WithMany("RecoveredPurchases")
                        .HasForeignKey("PurchaseInvoiceId")
                        .OnDelete(DeleteBehavior.Cascade);

                    // Restrict, because cascades from Users already reach returns through
                    // PurchaseInvoice.User. A user with recorded returns cannot be deleted.
                    b.HasOne("IxdaLor.ERP.Core.Domains.User", "User")
                        .WithMany("RecoveredPurchases")
                        .HasForeignKey("UserId")
                        .OnDelete(DeleteBehavior.Restrict);
                });

            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.RecoveredSales.RecoveredSale", b =>
                {
                    // Deleting a SalesInvoice deletes its returns and their detail lines.
                    b.HasOne("IxdaLor.ERP.Core.Domains.SalesInvoices.SalesInvoice", "SalesInvoice")
                        .WithMany("RecoveredSales")
                        .HasForeignKey("SalesInvoiceId")
                        .OnDelete(DeleteBehavior.Cascade);

                    // Restrict for the same two-path reason through SalesInvoice.User, so a user
                    // with recorded sales returns cannot be deleted.
                    b.HasOne("IxdaLor.ERP.Core.Domains.User", "User")
                        .WithMany("RecoveredSales")
                        .HasForeignKey("UserId")
                        .OnDelete(DeleteBehavior.Restrict);
                });

            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.RecoveredSales.RecoveredSaleDetail", b =>
                {
                    // Both links cascade, as with the purchase-return details.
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
                    // Deleting a stock lot removes the sales locations that drew on it.
                    b.HasOne("IxdaLor.ERP.Core.Domains.InventoryDetails.InventoryDetail", "InventoryDetail")
                        .WithMany("SalesDetailLocations")
                        .HasForeignKey("InventoryDetailId")
                        .OnDelete(DeleteBehavior.Cascade);

                    // Restrict: a sales line that has drawn on any lot cannot be deleted, so
                    // deleting its SalesInvoice fails as well. Cascade would reach these rows from
                    // Items both through lots and through item-and-unit pairs and sales lines.
                    b.HasOne("IxdaLor.ERP.Core.Domains.SalesInvoices.SalesInvoiceDetail", "SalesDetail")
                        .WithMany("SalesDetailLocations")
                        .HasForeignKey("SalesDetailId")
                        .OnDelete(DeleteBehavior.Restrict);
                });

            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.SalesInvoices.SalesInvoice", b =>
                {
                    // Restrict, because MarketerAccount, PaymentAccount and TargetAccount all
                    // point at Accounts, and only one of them may cascade. An account used as a
                    // marketer on any sale cannot be deleted.
                    b.HasOne("IxdaLor.ERP.Core.Domains.AccountingComponent.BonodAccount.Account", "MarketerAccount")
                        .WithMany("MarketerAccountSales")
                        .HasForeignKey("MarketerAccountId")
                        .OnDelete(DeleteBehavior.Restrict);

                    // Same rule: an account used as the payment account of any sale cannot be
                    // deleted.
                    b.HasOne("IxdaLor.ERP.Core.Domains.AccountingComponent.BonodAccount.Account", "PaymentAccount")
                        .WithMany("PaymentAccountSales")
                        .HasForeignKey("PaymentAccountId")
                        .OnDelete(DeleteBehavior.Restrict);

                    // TargetAccount is the one account link that cascades. Deleting it deletes its
                    // sales invoices with their lines, commissions and returns, subject to the
                    // Restrict on sales locations.
                    b.HasOne("IxdaLor.ERP.Core.Domains.AccountingComponent.BonodAccount.Account", "TargetAccount")
                        .WithMany("TargetAccountSales")
                        .HasForeignKey("TargetAccountId")
                        .OnDelete(DeleteBehavior.Cascade);

                    // Deleting a User deletes the sales invoices it recorded.
                    b.HasOne("IxdaLor.ERP.Core.Domains.User", "User")
                        .WithMany("SalesInvoices")
                        .HasForeignKey("UserId")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.SalesInvoices.SalesInvoiceDetail", b =>
                {
                    // Deleting an item-and-unit pair removes the sales lines that use it, unless a
                    // sales location holds them.
                    b.HasOne("IxdaLor.ERP.Core.Domains.ItemComponent.ItemMeasureUnit", "ItemMeasureUnit")
                        .WithMany("SalesInvoiceDetails")
                        .HasForeignKey("ItemMeasureUnitId")
                        .OnDelete(DeleteBehavior.Cascade);

                    // Deleting a SalesInvoice removes its lines, subject to the same
                    // sales-location Restrict.
                    b.HasOne("IxdaLor.ERP.Core.Domains.SalesInvoices.SalesInvoice", "SalesInvoice")
                        .WithMany("SalesInvoiceDetails")
                        .HasForeignKey("SalesInvoiceId")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.Supplier", b =>
                {
                    // Naming Supplier in HasForeignKey puts the key on the supplier side of the
                    // one-to-one, so deleting the Account deletes the Supplier.
                    b.HasOne("IxdaLor.ERP.Core.Domains.AccountingComponent.BonodAccount.Account", "Account")
                        .WithOne("Supplier")
                        .HasForeignKey("IxdaLor.ERP.Core.Domains.Supplier", "AccountId")
                        .OnDelete(DeleteBehavior.Cascade);

                    // The navigation is named Place, but the key is StreetId. Deleting that place
                    // deletes the suppliers on it.
                    b.HasOne("IxdaLor.ERP.Core.Domains.Places.Place", "Place")
                        .WithMany("Suppliers")
                        .HasForeignKey("StreetId")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.Treasuries.Treasury", b =>
                {
                    // Deleting the Account deletes its Treasury.
                    b.HasOne("IxdaLor.ERP.Core.Domains.AccountingComponent.BonodAccount.Account", "Account")
                        .WithOne("Treasury")
                        .HasForeignKey("IxdaLor.ERP.Core.Domains.Treasuries.Treasury", "AccountId")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.User", b =>
                {
                    // Deleting a Group deletes its users, and through them their invoices,
                    // vouchers, movements and damages. The delete fails if any of those users has
                    // recorded a return, because of the Restrict links.
                    b.HasOne("IxdaLor.ERP.Core.Domains.Group", "Group")
                        .WithMany("Users")
                        .HasForeignKey("GroupId")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("IxdaLor.ERP.Core.Domains.Vouchers.Voucher", b =>
                {
                    // Optional bank link with no OnDelete, so EF Core's default for optional
                    // relationships applies and the database does not delete vouchers when their
                    // bank is deleted.
                    b.HasOne("IxdaLor.ERP.Core.Domains.Bank", "Bank")
                        .WithMany("Vouchers")
                        .HasForeignKey("BankId");

                    // Restrict alongside the cascading TargetAccount, for the same two-path reason
                    // as the invoices. An account that paid any voucher cannot be deleted.
                    b.HasOne("IxdaLor.ERP.Core.Domains.AccountingComponent.BonodAccount.Account", "PaymentAccount")
                        .WithMany("PaymentAccountVouchers")
                        .HasForeignKey("PaymentAccountId")
                        .OnDelete(DeleteBehavior.Restrict);

                    // Deleting the target account deletes its vouchers.
                    b.HasOne("IxdaLor.ERP.Core.Domains.AccountingComponent.BonodAccount.Account", "TargetAccount")
                        .WithMany("TargetAccountVouchers")
                        .HasForeignKey("TargetAccountId")
                        .OnDelete(DeleteBehavior.Cascade);

                    // Deleting a User deletes the vouchers it recorded.
                    b.HasOne("IxdaLor.ERP.Core.Domains.User", "User")
                        .WithMany("Vouchers")
                        .HasForeignKey("UserId")
                        .OnDelete(DeleteBehavior.Cascade);
                });
#pragma warning restore 612, 618
        }
    }
}
