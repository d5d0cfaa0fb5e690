#pragma warning disable CA1505
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using IxdaLor.ERP.Infrastructure;

#nullable disable

namespace IxdaLor.ERP.Infrastructure.Migrations
{
    public partial class AddManufacturing : Migration
    {
    }
}
