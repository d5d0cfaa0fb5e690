using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using IxdaLor.ERP.Infrastructure.Persistence;

#nullable disable

namespace IxdaLor.ERP.Infrastructure.Migrations
{
    [DbContext(typeof(ERPDbContext))]
    internal partial class ERPDbContextModelSnapshot : ModelSnapshot
    {
    }
}
