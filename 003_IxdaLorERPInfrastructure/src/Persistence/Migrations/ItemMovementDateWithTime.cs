/*
 * Registers an EF Core migration for ERPDbContext whose Up and Down bodies are empty, so applying
 * or reverting it issues no schema operations.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace IxdaLor.ERP.Infrastructure.Persistence.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(ERPDbContext))]
    [Migration("20260705170217_ItemMovementDateWithTime")]
    public partial class ItemMovementDateWithTime : Migration
    {
        /// <summary>
        /// Public parameterless constructor lets EF Core create the migration when it finds the
        /// class by its Migration attribute.
        /// </summary>
        public ItemMovementDateWithTime()
        {
        }

        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
        }
    }
}
