/*
 * Declares an Entity Framework Core migration tied to ERPDbContext by its attributes, which the
 * migrations runner reads to find and order it.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

#pragma warning disable CA1814 // Prefer jagged arrays over multidimensional

namespace IxdaLor.ERP.Infrastructure.Migrations
{
    [DbContext(typeof(ERPDbContext))]
    [Migration("20250220071850_Add_Product_Entity")]
    public partial class Add_Product_Entity : Migration
    {
        /// <summary>
        /// EF Core creates migrations through a parameterless constructor; this one does no setup.
        /// </summary>
        public Add_Product_Entity()
        {
        }
    }
}
