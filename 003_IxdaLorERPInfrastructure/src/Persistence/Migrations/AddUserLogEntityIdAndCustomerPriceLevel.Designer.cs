using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using IxdaLor.ERP.Infrastructure.Persistence;

#nullable disable

namespace IxdaLor.ERP.Infrastructure.Persistence.Migrations
{
    public partial class AddUserLogEntityIdAndCustomerPriceLevel : Migration
    {
    }
}
