using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Infrastructure;
using IxdaLor.ERP.Infrastructure.Data;

#nullable disable

namespace IxdaLor.ERP.Infrastructure.Migrations
{
    /// <summary>
    /// Migration to add Barcode entity and SalesInvoiceStatus field
    /// </summary>
    [DbContext(typeof(ERPDbContext))]
    [Migration("20251225155853_Add_Barcode_Entity_SalesInvoiceStatus")]
    public partial class Add_Barcode_Entity_SalesInvoiceStatus : Migration
    {
    }
}
