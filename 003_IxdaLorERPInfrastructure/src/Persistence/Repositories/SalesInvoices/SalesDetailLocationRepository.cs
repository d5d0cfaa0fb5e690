/*
 * Registers sales detail locations with the generic repository over the ERP database context, and
 * adds no queries or behaviour of its own.
 */
using Microsoft.EntityFrameworkCore;
using IxdaLor.ERP.Application.Contracts.IRepositories.SalesInvoices;
using IxdaLor.ERP.Core.Entities;
using IxdaLor.ERP.Core.Entities.SalesInvoices;

namespace IxdaLor.ERP.Infrastructure.Persistence.Repositories.SalesInvoices
{
    public class SalesDetailLocationRepository : Repository<SalesDetailLocation>, ISalesDetailLocationRepository
    {
        public SalesDetailLocationRepository(ERPDbContext context) : base(context)
        {
        }
    }
}
