/*
 * Adds optional wallet references to the document tables of a SQL Server schema, row-version
 * columns to three detail tables, and an optional currency reference on accounts. Up runs in three
 * passes over the wallet columns: add nullable uniqueidentifier columns, index them, then tie each
 * one to Wallets.Id with a restricting foreign key. Down reverses this in mirror order: foreign
 * keys first, then indexes, then columns, since SQL Server will not drop a column that an index or
 * constraint still uses. Both methods name indexes and constraints with identical strings, so
 * those names must change together.
 */
using System;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace IxdaLor.ERP.Infrastructure.Persistence.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(ERPDbContext))]
    [Migration("20260711222054_AddWalletsAndDocumentWalletRefs")]
    public partial class AddWalletsAndDocumentWalletRefs : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Wallet columns are added as nullable so existing voucher rows receive NULL and need
            // no backfill; a NULL foreign key value is not checked against Wallets, so old rows
            // stay valid after the constraint is added below.
            migrationBuilder.AddColumn<Guid>(
                name: "PaymentWalletId",
                table: "Vouchers",
                type: "uniqueidentifier",
                nullable: true);

            // Vouchers gets two separate wallet columns, one for the paying side and one for the
            // receiving side, each indexed and constrained independently further down.
            migrationBuilder.AddColumn<Guid>(
                name: "TargetWalletId",
                table: "Vouchers",
                type: "uniqueidentifier",
                nullable: true);

            // TransferVouchers follows the same two-column pattern as Vouchers, with its own index
            // and foreign key pair created later in Up.
            migrationBuilder.AddColumn<Guid>(
                name: "PaymentWalletId",
                table: "TransferVouchers",
                type: "uniqueidentifier",
                nullable: true);

            migrationBuilder.AddColumn<Guid>(
                name: "TargetWalletId",
                table: "TransferVouchers",
                type: "uniqueidentifier",
                nullable: true);

            // SessionDetails receives only a payment-side wallet column; there is no
            // TargetWalletId on this table, so Down drops just one column here.
            migrationBuilder.AddColumn<Guid>(
                name: "PaymentWalletId",
                table: "SessionDetails",
                type: "uniqueidentifier",
                nullable: true);

            // SalesInvoices takes both the payment and target wallet columns, matching the pair
            // given to PurchaseInvoices and ManufacturingExpenses.
            migrationBuilder.AddColumn<Guid>(
                name: "PaymentWalletId",
                table: "SalesInvoices",
                type: "uniqueidentifier",
                nullable: true);

            migrationBuilder.AddColumn<Guid>(
                name: "TargetWalletId",
                table: "SalesInvoices",
                type: "uniqueidentifier",
                nullable: true);

            // SalesInvoicePayments gets a payment wallet column of its own, separate from the
            // invoice-level columns on SalesInvoices.
            migrationBuilder.AddColumn<Guid>(
                name: "PaymentWalletId",
                table: "SalesInvoicePayments",
                type: "uniqueidentifier",
                nullable: true);

            // Unlike the wallet columns, this row-version column is non-nullable and gets neither
            // an index nor a foreign key. SQL Server fills rowversion values itself for existing
            // and new rows and changes them on every update, which lets EF Core detect concurrent
            // edits when the model marks it as a concurrency token.
            migrationBuilder.AddColumn<byte[]>(
                name: "RowVersion",
                table: "SalesDetailLocation",
                type: "rowversion",
                rowVersion: true,
                nullable: false,
                defaultValue: new byte[0]);

            // RecoveredSales and RecoveredPurchases each receive a single payment-side wallet
            // column and no target-side column.
            migrationBuilder.AddColumn<Guid>(
                name: "PaymentWalletId",
                table: "RecoveredSales",
                type: "uniqueidentifier",
                nullable: true);

            migrationBuilder.AddColumn<Guid>(
                name: "PaymentWalletId",
                table: "RecoveredPurchases",
                type: "uniqueidentifier",
                nullable: true);

            // PurchaseInvoices gets both wallet columns; the pair is indexed and constrained in
            // the same way as on SalesInvoices.
            migrationBuilder.AddColumn<Guid>(
                name: "PaymentWalletId",
                table: "PurchaseInvoices",
                type: "uniqueidentifier",
                nullable: true);

            migrationBuilder.AddColumn<Guid>(
                name: "TargetWalletId",
                table: "PurchaseInvoices",
                type: "uniqueidentifier",
                nullable: true);

            // ManufacturingExpenses also receives a payment and a target wallet column,
            // constrained to Wallets below.
            migrationBuilder.AddColumn<Guid>(
                name: "PaymentWalletId",
                table: "ManufacturingExpenses",
                type: "uniqueidentifier",
                nullable: true);

            migrationBuilder.AddColumn<Guid>(
                name: "TargetWalletId",
                table: "ManufacturingExpenses",
                type: "uniqueidentifier",
                nullable: true);

            // Second of the three row-version additions; Down drops it with the other columns and
            // has no index or constraint to remove first.
            migrationBuilder.AddColumn<byte[]>(
                name: "RowVersion",
                table: "InventoryDetails",
                type: "rowversion",
                rowVersion: true,
                nullable: false,
                defaultValue: new byte[0]);

            // Third row-version column, added to CustomerCommissions on the same terms as the two
            // before it.
            migrationBuilder.AddColumn<byte[]>(
                name: "RowVersion",
                table: "CustomerCommissions",
                type: "rowversion",
                rowVersion: true,
                nullable: false,
                defaultValue: new byte[0]);

            // AccountTransfers uses credit and debit naming instead of payment and target, so one
            // transfer row can point at two different wallets, one per side.
            migrationBuilder.AddColumn<Guid>(
                name: "CreditWalletId",
                table: "AccountTransfers",
                type: "uniqueidentifier",
                nullable: true);

            migrationBuilder.AddColumn<Guid>(
                name: "DebitWalletId",
                table: "AccountTransfers",
                type: "uniqueidentifier",
                nullable: true);

            // BaseCurrencyId is added as a bare nullable column: this migration creates no index
            // and no foreign key for it, so nothing in the database checks that its values refer
            // to an existing row.
            migrationBuilder.AddColumn<Guid>(
                name: "BaseCurrencyId",
                table: "Accounts",
                type: "uniqueidentifier",
                nullable: true);

            // Every wallet column added above gets a non-unique index named IX_Table_Column; many
            // rows may share a wallet. These indexes also support the foreign key lookups made
            // when a wallet row is deleted.
            migrationBuilder.CreateIndex(
                name: "IX_Vouchers_PaymentWalletId",
                table: "Vouchers",
                column: "PaymentWalletId");

            // The target wallet column is indexed separately from the payment column rather than
            // in a composite index, so lookups on either column alone can use an index.
            migrationBuilder.CreateIndex(
                name: "IX_Vouchers_TargetWalletId",
                table: "Vouchers",
                column: "TargetWalletId");

            migrationBuilder.CreateIndex(
                name: "IX_TransferVouchers_PaymentWalletId",
                table: "TransferVouchers",
                column: "PaymentWalletId");

            migrationBuilder.CreateIndex(
                name: "IX_TransferVouchers_TargetWalletId",
                table: "TransferVouchers",
                column: "TargetWalletId");

            // SessionDetails gets only the payment wallet index because it has no target wallet
            // column.
            migrationBuilder.CreateIndex(
                name: "IX_SessionDetails_PaymentWalletId",
                table: "SessionDetails",
                column: "PaymentWalletId");

            migrationBuilder.CreateIndex(
                name: "IX_SalesInvoices_PaymentWalletId",
                table: "SalesInvoices",
                column: "PaymentWalletId");

            migrationBuilder.CreateIndex(
                name: "IX_SalesInvoices_TargetWalletId",
                table: "SalesInvoices",
                column: "TargetWalletId");

            migrationBuilder.CreateIndex(
                name: "IX_SalesInvoicePayments_PaymentWalletId",
                table: "SalesInvoicePayments",
                column: "PaymentWalletId");

            migrationBuilder.CreateIndex(
                name: "IX_RecoveredSales_PaymentWalletId",
                table: "RecoveredSales",
                column: "PaymentWalletId");

            migrationBuilder.CreateIndex(
                name: "IX_RecoveredPurchases_PaymentWalletId",
                table: "RecoveredPurchases",
                column: "PaymentWalletId");

            migrationBuilder.CreateIndex(
                name: "IX_PurchaseInvoices_PaymentWalletId",
                table: "PurchaseInvoices",
                column: "PaymentWalletId");

            migrationBuilder.CreateIndex(
                name: "IX_PurchaseInvoices_TargetWalletId",
                table: "PurchaseInvoices",
                column: "TargetWalletId");

            migrationBuilder.CreateIndex(
                name: "IX_ManufacturingExpenses_PaymentWalletId",
                table: "ManufacturingExpenses",
                column: "PaymentWalletId");

            migrationBuilder.CreateIndex(
                name: "IX_ManufacturingExpenses_TargetWalletId",
                table: "ManufacturingExpenses",
                column: "TargetWalletId");

            // Both AccountTransfers wallet columns are indexed individually, mirroring the credit
            // and debit foreign keys added next.
            migrationBuilder.CreateIndex(
                name: "IX_AccountTransfers_CreditWalletId",
                table: "AccountTransfers",
                column: "CreditWalletId");

            migrationBuilder.CreateIndex(
                name: "IX_AccountTransfers_DebitWalletId",
                table: "AccountTransfers",
                column: "DebitWalletId");

            // Foreign keys are added only after the columns and indexes exist. The Wallets table
            // must already exist with an Id key when this runs, or the constraint creation fails.
            // Restrict means a wallet row cannot be deleted while any of these columns still
            // points to it; the delete is rejected rather than cascading or setting the column to
            // NULL.
            migrationBuilder.AddForeignKey(
                name: "FK_AccountTransfers_Wallets_CreditWalletId",
                table: "AccountTransfers",
                column: "CreditWalletId",
                principalTable: "Wallets",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            // The debit side carries the same restricting rule as the credit side, so a wallet
            // used on either side of a transfer is protected from deletion.
            migrationBuilder.AddForeignKey(
                name: "FK_AccountTransfers_Wallets_DebitWalletId",
                table: "AccountTransfers",
                column: "DebitWalletId",
                principalTable: "Wallets",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            // ManufacturingExpenses is constrained on both wallet columns; a wallet named as
            // either payment or target blocks its own deletion.
            migrationBuilder.AddForeignKey(
                name: "FK_ManufacturingExpenses_Wallets_PaymentWalletId",
                table: "ManufacturingExpenses",
                column: "PaymentWalletId",
                principalTable: "Wallets",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            migrationBuilder.AddForeignKey(
                name: "FK_ManufacturingExpenses_Wallets_TargetWalletId",
                table: "ManufacturingExpenses",
                column: "TargetWalletId",
                principalTable: "Wallets",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            migrationBuilder.AddForeignKey(
                name: "FK_PurchaseInvoices_Wallets_PaymentWalletId",
                table: "PurchaseInvoices",
                column: "PaymentWalletId",
                principalTable: "Wallets",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            migrationBuilder.AddForeignKey(
                name: "FK_PurchaseInvoices_Wallets_TargetWalletId",
                table: "PurchaseInvoices",
                column: "TargetWalletId",
                principalTable: "Wallets",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            migrationBuilder.AddForeignKey(
                name: "FK_RecoveredPurchases_Wallets_PaymentWalletId",
                table: "RecoveredPurchases",
                column: "PaymentWalletId",
                principalTable: "Wallets",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            migrationBuilder.AddForeignKey(
                name: "FK_RecoveredSales_Wallets_PaymentWalletId",
                table: "RecoveredSales",
                column: "PaymentWalletId",
                principalTable: "Wallets",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            // Payment rows under SalesInvoicePayments are constrained independently of the
            // invoice-level wallet constraints on SalesInvoices.
            migrationBuilder.AddForeignKey(
                name: "FK_SalesInvoicePayments_Wallets_PaymentWalletId",
                table: "SalesInvoicePayments",
                column: "PaymentWalletId",
                principalTable: "Wallets",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            migrationBuilder.AddForeignKey(
                name: "FK_SalesInvoices_Wallets_PaymentWalletId",
                table: "SalesInvoices",
                column: "PaymentWalletId",
                principalTable: "Wallets",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            migrationBuilder.AddForeignKey(
                name: "FK_SalesInvoices_Wallets_TargetWalletId",
                table: "SalesInvoices",
                column: "TargetWalletId",
                principalTable: "Wallets",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            // The single SessionDetails wallet constraint; there is no target-side constraint to
            // pair with it.
            migrationBuilder.AddForeignKey(
                name: "FK_SessionDetails_Wallets_PaymentWalletId",
                table: "SessionDetails",
                column: "PaymentWalletId",
                principalTable: "Wallets",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            migrationBuilder.AddForeignKey(
                name: "FK_TransferVouchers_Wallets_PaymentWalletId",
                table: "TransferVouchers",
                column: "PaymentWalletId",
                principalTable: "Wallets",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            migrationBuilder.AddForeignKey(
                name: "FK_TransferVouchers_Wallets_TargetWalletId",
                table: "TransferVouchers",
                column: "TargetWalletId",
                principalTable: "Wallets",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            // The Vouchers pair closes Up. With the constraints in place, any non-NULL wallet
            // value written to these columns must match an existing Wallets.Id, otherwise the
            // insert or update is refused.
            migrationBuilder.AddForeignKey(
                name: "FK_Vouchers_Wallets_PaymentWalletId",
                table: "Vouchers",
                column: "PaymentWalletId",
                principalTable: "Wallets",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            migrationBuilder.AddForeignKey(
                name: "FK_Vouchers_Wallets_TargetWalletId",
                table: "Vouchers",
                column: "TargetWalletId",
                principalTable: "Wallets",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Foreign keys are dropped before anything else because SQL Server refuses to drop an
            // index or column that a constraint still depends on. The names must match the strings
            // used in Up exactly, or the drop fails.
            migrationBuilder.DropForeignKey(
                name: "FK_AccountTransfers_Wallets_CreditWalletId",
                table: "AccountTransfers");

            migrationBuilder.DropForeignKey(
                name: "FK_AccountTransfers_Wallets_DebitWalletId",
                table: "AccountTransfers");

            migrationBuilder.DropForeignKey(
                name: "FK_ManufacturingExpenses_Wallets_PaymentWalletId",
                table: "ManufacturingExpenses");

            migrationBuilder.DropForeignKey(
                name: "FK_ManufacturingExpenses_Wallets_TargetWalletId",
                table: "ManufacturingExpenses");

            migrationBuilder.DropForeignKey(
                name: "FK_PurchaseInvoices_Wallets_PaymentWalletId",
                table: "PurchaseInvoices");

            migrationBuilder.DropForeignKey(
                name: "FK_PurchaseInvoices_Wallets_TargetWalletId",
                table: "PurchaseInvoices");

            migrationBuilder.DropForeignKey(
                name: "FK_RecoveredPurchases_Wallets_PaymentWalletId",
                table: "RecoveredPurchases");

            migrationBuilder.DropForeignKey(
                name: "FK_RecoveredSales_Wallets_PaymentWalletId",
                table: "RecoveredSales");

            migrationBuilder.DropForeignKey(
                name: "FK_SalesInvoicePayments_Wallets_PaymentWalletId",
                table: "SalesInvoicePayments");

            migrationBuilder.DropForeignKey(
                name: "FK_SalesInvoices_Wallets_PaymentWalletId",
                table: "SalesInvoices");

            migrationBuilder.DropForeignKey(
                name: "FK_SalesInvoices_Wallets_TargetWalletId",
                table: "SalesInvoices");

            migrationBuilder.DropForeignKey(
                name: "FK_SessionDetails_Wallets_PaymentWalletId",
                table: "SessionDetails");

            migrationBuilder.DropForeignKey(
                name: "FK_TransferVouchers_Wallets_PaymentWalletId",
                table: "TransferVouchers");

            migrationBuilder.DropForeignKey(
                name: "FK_TransferVouchers_Wallets_TargetWalletId",
                table: "TransferVouchers");

            migrationBuilder.DropForeignKey(
                name: "FK_Vouchers_Wallets_PaymentWalletId",
                table: "Vouchers");

            // This is the last constraint removed; after it, no foreign key from this migration
            // remains, so the indexes can go.
            migrationBuilder.DropForeignKey(
                name: "FK_Vouchers_Wallets_TargetWalletId",
                table: "Vouchers");

            // Indexes are dropped before their columns for the same dependency reason; dropping a
            // column that is still indexed raises an error in SQL Server.
            migrationBuilder.DropIndex(
                name: "IX_Vouchers_PaymentWalletId",
                table: "Vouchers");

            migrationBuilder.DropIndex(
                name: "IX_Vouchers_TargetWalletId",
                table: "Vouchers");

            migrationBuilder.DropIndex(
                name: "IX_TransferVouchers_PaymentWalletId",
                table: "TransferVouchers");

            migrationBuilder.DropIndex(
                name: "IX_TransferVouchers_TargetWalletId",
                table: "TransferVouchers");

            migrationBuilder.DropIndex(
                name: "IX_SessionDetails_PaymentWalletId",
                table: "SessionDetails");

            migrationBuilder.DropIndex(
                name: "IX_SalesInvoices_PaymentWalletId",
                table: "SalesInvoices");

            migrationBuilder.DropIndex(
                name: "IX_SalesInvoices_TargetWalletId",
                table: "SalesInvoices");

            migrationBuilder.DropIndex(
                name: "IX_SalesInvoicePayments_PaymentWalletId",
                table: "SalesInvoicePayments");

            migrationBuilder.DropIndex(
                name: "IX_RecoveredSales_PaymentWalletId",
                table: "RecoveredSales");

            migrationBuilder.DropIndex(
                name: "IX_RecoveredPurchases_PaymentWalletId",
                table: "RecoveredPurchases");

            migrationBuilder.DropIndex(
                name: "IX_PurchaseInvoices_PaymentWalletId",
                table: "PurchaseInvoices");

            migrationBuilder.DropIndex(
                name: "IX_PurchaseInvoices_TargetWalletId",
                table: "PurchaseInvoices");

            migrationBuilder.DropIndex(
                name: "IX_ManufacturingExpenses_PaymentWalletId",
                table: "ManufacturingExpenses");

            migrationBuilder.DropIndex(
                name: "IX_ManufacturingExpenses_TargetWalletId",
                table: "ManufacturingExpenses");

            // The final index drops cover AccountTransfers; after these, every wallet column is
            // free of dependent objects.
            migrationBuilder.DropIndex(
                name: "IX_AccountTransfers_CreditWalletId",
                table: "AccountTransfers");

            migrationBuilder.DropIndex(
                name: "IX_AccountTransfers_DebitWalletId",
                table: "AccountTransfers");

            // Dropping the wallet columns discards any wallet assignments stored since Up ran;
            // Down cannot restore them.
            migrationBuilder.DropColumn(
                name: "PaymentWalletId",
                table: "Vouchers");

            migrationBuilder.DropColumn(
                name: "TargetWalletId",
                table: "Vouchers");

            migrationBuilder.DropColumn(
                name: "PaymentWalletId",
                table: "TransferVouchers");

            migrationBuilder.DropColumn(
                name: "TargetWalletId",
                table: "TransferVouchers");

            migrationBuilder.DropColumn(
                name: "PaymentWalletId",
                table: "SessionDetails");

            migrationBuilder.DropColumn(
                name: "PaymentWalletId",
                table: "SalesInvoices");

            migrationBuilder.DropColumn(
                name: "TargetWalletId",
                table: "SalesInvoices");

            migrationBuilder.DropColumn(
                name: "PaymentWalletId",
                table: "SalesInvoicePayments");

            // Row-version columns have no index or constraint from this migration, so they are
            // dropped directly alongside the wallet columns.
            migrationBuilder.DropColumn(
                name: "RowVersion",
                table: "SalesDetailLocation");

            migrationBuilder.DropColumn(
                name: "PaymentWalletId",
                table: "RecoveredSales");

            migrationBuilder.DropColumn(
                name: "PaymentWalletId",
                table: "RecoveredPurchases");

            migrationBuilder.DropColumn(
                name: "PaymentWalletId",
                table: "PurchaseInvoices");

            migrationBuilder.DropColumn(
                name: "TargetWalletId",
                table: "PurchaseInvoices");

            migrationBuilder.DropColumn(
                name: "PaymentWalletId",
                table: "ManufacturingExpenses");

            migrationBuilder.DropColumn(
                name: "TargetWalletId",
                table: "ManufacturingExpenses");

            // Dropping this row-version column removes the database-side change tracking for
            // InventoryDetails rows.
            migrationBuilder.DropColumn(
                name: "RowVersion",
                table: "InventoryDetails");

            migrationBuilder.DropColumn(
                name: "RowVersion",
                table: "CustomerCommissions");

            // AccountTransfers loses both wallet columns here, after their constraints and indexes
            // were removed earlier in Down.
            migrationBuilder.DropColumn(
                name: "CreditWalletId",
                table: "AccountTransfers");

            migrationBuilder.DropColumn(
                name: "DebitWalletId",
                table: "AccountTransfers");

            // BaseCurrencyId is the only column added by Up that has no dependent index or
            // constraint of any kind, so its removal needs no earlier step.
            migrationBuilder.DropColumn(
                name: "BaseCurrencyId",
                table: "Accounts");
        }
    }
}
