using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace IxdaLor.ERP.Infrastructure.Persistence.Migrations;

public partial class AddWalletAndAccountDetailWalletId : Migration
{
}
