/*
 * Declares an Entity Framework Core migration tied to ERPDbContext through its DbContext and
 * Migration attributes, which let the migrations tooling find it and order it by identifier.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using IxdaLor.ERP.Infrastructure.Persistence;

#nullable disable

namespace IxdaLor.ERP.Infrastructure.Persistence.Migrations;

[DbContext(typeof(ERPDbContext))]
[Migration("20260526044113_Add_Restrict_OnDelete_For_Bank_FKs")]
public partial class Add_Restrict_OnDelete_For_Bank_FKs : Migration
{
    /// <summary>
    /// Does nothing beyond calling the base Migration constructor.
    /// </summary>
    public Add_Restrict_OnDelete_For_Bank_FKs()
            : base()
    {
    }
}
