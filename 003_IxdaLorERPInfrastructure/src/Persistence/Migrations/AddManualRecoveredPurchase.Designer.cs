#pragma warning disable 1591

namespace IxdaLor.ERP.Infrastructure.Persistence.Migrations
{
    [global::Microsoft.EntityFrameworkCore.Infrastructure.DbContext(typeof(global::IxdaLor.ERP.Infrastructure.ERPDbContext))]
    [global::Microsoft.EntityFrameworkCore.Migrations.Migration("20260802111849_AddManualRecoveredPurchase")]
    public partial class AddManualRecoveredPurchase : global::Microsoft.EntityFrameworkCore.Migrations.Migration
    {
        /// <inheritdoc />
        protected override void Up(global::Microsoft.EntityFrameworkCore.Migrations.MigrationBuilder migrationBuilder)
        {
            migrationBuilder.CreateTable(
                name: "ManualRecoveredPurchases",
                columns: table => new
                {
                    Id = table.Column<global::System.Guid>(type: "uniqueidentifier", nullable: false),
                    Number = table.Column<int>(type: "int", nullable: false),
                    Amount = table.Column<decimal>(type: "decimal(18,3)", nullable: false),
                    Tax = table.Column<decimal>(type: "decimal(18,3)", nullable: false),
                    Date = table.Column<global::System.DateTime>(type: "datetime", nullable: false),
                    UserId = table.Column<global::System.Guid>(type: "uniqueidentifier", nullable: false),
                    DepartmentId = table.Column<global::System.Guid>(type: "uniqueidentifier", nullable: true),
                    InventoryId = table.Column<global::System.Guid>(type: "uniqueidentifier", nullable: false),
                    PaymentAccountId = table.Column<global::System.Guid>(type: "uniqueidentifier", nullable: false),
                    PaymentWalletId = table.Column<global::System.Guid>(type: "uniqueidentifier", nullable: true),
                    TargetAccountId = table.Column<global::System.Guid>(type: "uniqueidentifier", nullable: true),
                    RowVersion = table.Column<long>(type: "bigint", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ManualRecoveredPurchases", x => x.Id);
                    table.ForeignKey(
                        name: "FK_ManualRecoveredPurchases_Accounts_PaymentAccountId",
                        column: x => x.PaymentAccountId,
                        principalTable: "Accounts",
                        principalColumn: "Id",
                        onDelete: global::Microsoft.EntityFrameworkCore.Migrations.ReferentialAction.NoAction);
                    table.ForeignKey(
                        name: "FK_ManualRecoveredPurchases_Accounts_TargetAccountId",
                        column: x => x.TargetAccountId,
                        principalTable: "Accounts",
                        principalColumn: "Id",
                        onDelete: global::Microsoft.EntityFrameworkCore.Migrations.ReferentialAction.Restrict);
                    table.ForeignKey(
                        name: "FK_ManualRecoveredPurchases_Departments_DepartmentId",
                        column: x => x.DepartmentId,
                        principalTable: "Departments",
                        principalColumn: "Id",
                        onDelete: global::Microsoft.EntityFrameworkCore.Migrations.ReferentialAction.Restrict);
                    table.ForeignKey(
                        name: "FK_ManualRecoveredPurchases_Inventories_InventoryId",
                        column: x => x.InventoryId,
                        principalTable: "Inventories",
                        principalColumn: "Id",
                        onDelete: global::Microsoft.EntityFrameworkCore.Migrations.ReferentialAction.Restrict);
                    table.ForeignKey(
                        name: "FK_ManualRecoveredPurchases_Users_UserId",
                        column: x => x.UserId,
                        principalTable: "Users",
                        principalColumn: "Id",
                        onDelete: global::Microsoft.EntityFrameworkCore.Migrations.ReferentialAction.Restrict);
                    table.ForeignKey(
                        name: "FK_ManualRecoveredPurchases_Wallets_PaymentWalletId",
                        column: x => x.PaymentWalletId,
                        principalTable: "Wallets",
                        principalColumn: "Id",
                        onDelete: global::Microsoft.EntityFrameworkCore.Migrations.ReferentialAction.Restrict);
                });

            migrationBuilder.CreateTable(
                name: "ManualRecoveredPurchaseDetails",
                columns: table => new
                {
                    Id = table.Column<global::System.Guid>(type: "uniqueidentifier", nullable: false),
                    ManualRecoveredPurchaseId = table.Column<global::System.Guid>(type: "uniqueidentifier", nullable: false),
                    ItemMeasureUnitId = table.Column<global::System.Guid>(type: "uniqueidentifier", nullable: false),
                    Quantity = table.Column<decimal>(type: "decimal(18,9)", nullable: false),
                    Price = table.Column<decimal>(type: "decimal(18,3)", nullable: false),
                    Tax = table.Column<decimal>(type: "decimal(18,3)", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ManualRecoveredPurchaseDetails", x => x.Id);
                    table.ForeignKey(
                        name: "FK_ManualRecoveredPurchaseDetails_ItemMeasureUnits_ItemMeasureUnitId",
                        column: x => x.ItemMeasureUnitId,
                        principalTable: "ItemMeasureUnits",
                        principalColumn: "Id",
                        onDelete: global::Microsoft.EntityFrameworkCore.Migrations.ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_ManualRecoveredPurchaseDetails_ManualRecoveredPurchases_ManualRecoveredPurchaseId",
                        column: x => x.ManualRecoveredPurchaseId,
                        principalTable: "ManualRecoveredPurchases",
                        principalColumn: "Id",
                        onDelete: global::Microsoft.EntityFrameworkCore.Migrations.ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "ManualRecoveredPurchaseDetailLocations",
                columns: table => new
                {
                    Id = table.Column<global::System.Guid>(type: "uniqueidentifier", nullable: false),
                    ManualRecoveredPurchaseDetailId = table.Column<global::System.Guid>(type: "uniqueidentifier", nullable: false),
                    InventoryDetailId = table.Column<global::System.Guid>(type: "uniqueidentifier", nullable: false),
                    Quantity = table.Column<decimal>(type: "decimal(18,9)", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ManualRecoveredPurchaseDetailLocations", x => x.Id);
                    table.ForeignKey(
                        name: "FK_ManualRecoveredPurchaseDetailLocations_InventoryDetails_InventoryDetailId",
                        column: x => x.InventoryDetailId,
                        principalTable: "InventoryDetails",
                        principalColumn: "Id",
                        onDelete: global::Microsoft.EntityFrameworkCore.Migrations.ReferentialAction.Restrict);
                    table.ForeignKey(
                        name: "FK_ManualRecoveredPurchaseDetailLocations_ManualRecoveredPurchaseDetails_ManualRecoveredPurchaseDetailId",
                        column: x => x.ManualRecoveredPurchaseDetailId,
                        principalTable: "ManualRecoveredPurchaseDetails",
                        principalColumn: "Id",
                        onDelete: global::Microsoft.EntityFrameworkCore.Migrations.ReferentialAction.Cascade);
                });

            migrationBuilder.CreateIndex(
                name: "IX_ManualRecoveredPurchaseDetailLocations_InventoryDetailId",
                table: "ManualRecoveredPurchaseDetailLocations",
                column: "InventoryDetailId");

            migrationBuilder.CreateIndex(
                name: "IX_ManualRecoveredPurchaseDetailLocations_ManualRecoveredPurchaseDetailId",
                table: "ManualRecoveredPurchaseDetailLocations",
                column: "ManualRecoveredPurchaseDetailId");

            migrationBuilder.CreateIndex(
                name: "IX_ManualRecoveredPurchaseDetails_ItemMeasureUnitId",
                table: "ManualRecoveredPurchaseDetails",
                column: "ItemMeasureUnitId");

            migrationBuilder.CreateIndex(
                name: "IX_ManualRecoveredPurchaseDetails_ManualRecoveredPurchaseId",
                table: "ManualRecoveredPurchaseDetails",
                column: "ManualRecoveredPurchaseId");

            migrationBuilder.CreateIndex(
                name: "IX_ManualRecoveredPurchases_Date",
                table: "ManualRecoveredPurchases",
                column: "Date");

            migrationBuilder.CreateIndex(
                name: "IX_ManualRecoveredPurchases_DepartmentId",
                table: "ManualRecoveredPurchases",
                column: "DepartmentId");

            migrationBuilder.CreateIndex(
                name: "IX_ManualRecoveredPurchases_InventoryId",
                table: "ManualRecoveredPurchases",
                column: "InventoryId");

            migrationBuilder.CreateIndex(
                name: "IX_ManualRecoveredPurchases_Number_DepartmentId",
                table: "ManualRecoveredPurchases",
                columns: new[] { "Number", "DepartmentId" },
                unique: true,
                filter: "[DepartmentId] IS NOT NULL");

            migrationBuilder.CreateIndex(
                name: "IX_ManualRecoveredPurchases_PaymentAccountId",
                table: "ManualRecoveredPurchases",
                column: "PaymentAccountId");

            migrationBuilder.CreateIndex(
                name: "IX_ManualRecoveredPurchases_PaymentWalletId",
                table: "ManualRecoveredPurchases",
                column: "PaymentWalletId");

            migrationBuilder.CreateIndex(
                name: "IX_ManualRecoveredPurchases_TargetAccountId",
                table: "ManualRecoveredPurchases",
                column: "TargetAccountId");

            migrationBuilder.CreateIndex(
                name: "IX_ManualRecoveredPurchases_UserId",
                table: "ManualRecoveredPurchases",
                column: "UserId");
        }
    }
}

#pragma warning restore 1591
