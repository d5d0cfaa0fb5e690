using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Metadata;
using IxdaLor.ERP.Infrastructure.Database;

#nullable disable

namespace IxdaLor.ERP.Infrastructure.Migrations
{
    [DbContext(typeof(ERPDbContext))]
    [Migration("20260508180642_AddAccountDetail_AccountId_Date_Index")]
    partial class AddAccountDetail_AccountId_Date_Index
    {
    }
}
