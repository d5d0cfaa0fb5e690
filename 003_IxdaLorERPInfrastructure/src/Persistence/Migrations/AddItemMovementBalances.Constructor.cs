/*
 * Gives the AddItemMovementBalances EF Core migration an explicit public parameterless
 * constructor.
 */
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace IxdaLor.ERP.Infrastructure.Persistence.Migrations
{
    /// <inheritdoc />
    public partial class AddItemMovementBalances : Migration
    {
        /// <summary>
        /// The body is empty, so construction does nothing beyond the base Migration constructor.
        /// </summary>
        public AddItemMovementBalances()
        {
        }
    }
}
