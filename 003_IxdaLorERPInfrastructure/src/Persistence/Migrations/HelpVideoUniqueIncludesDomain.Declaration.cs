using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace IxdaLor.ERP.Infrastructure.Persistence.Migrations;

public partial class HelpVideoUniqueIncludesDomain : Migration
{
}
