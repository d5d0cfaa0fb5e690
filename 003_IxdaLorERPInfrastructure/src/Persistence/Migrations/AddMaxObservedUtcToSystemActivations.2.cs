using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace IxdaLor.ERP.Infrastructure.Persistence.Migrations
{
    /// <inheritdoc />
    public partial class AddMaxObservedUtcToSystemActivations : Migration
    {
    }
}
