/*
 * Declares an EF Core migration for ERPDbContext, identified by its Migration attribute id, which
 * EF sorts by and records once applied.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using IxdaLor.ERP.Infrastructure.Persistence;

#nullable disable

namespace IxdaLor.ERP.Infrastructure.Persistence.Migrations
{
    [DbContext(typeof(ERPDbContext))]
    [Migration("20260515132937_ShrinkLicensingHashColumns")]
    public partial class ShrinkLicensingHashColumns : Migration
    {
        /// <summary>
        /// EF creates migrations through a public parameterless constructor.
        /// </summary>
        public ShrinkLicensingHashColumns()
        {
        }
    }
}
