#nullable disable

namespace IxdaLor.ERP.Infrastructure.Persistence.Migrations
{
    public partial class AddAttestationPinningToSystemActivations : Microsoft.EntityFrameworkCore.Migrations.Migration
    {
    }
}
