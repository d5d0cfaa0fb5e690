/*
 * Widens help-video uniqueness from screen key plus file name to domain, screen key and file name,
 * so one pair may repeat across domains, and Down restores the narrower rule.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace IxdaLor.ERP.Infrastructure.Persistence.Migrations
{
    [DbContext(typeof(ERPDbContext))]
    [Migration("20260801091038_HelpVideoUniqueIncludesDomain")]
    public partial class HelpVideoUniqueIncludesDomain : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The old index must go first, or it would still reject the same pair in two domains.
            migrationBuilder.DropIndex(
                name: "IX_HelpVideos_ScreenKey_FileName",
                table: "HelpVideos");

            // The filter applies uniqueness only to rows with IsDeleted 0, so soft-deleted rows
            // never block a new video.
            migrationBuilder.CreateIndex(
                name: "IX_HelpVideos_Domain_ScreenKey_FileName",
                table: "HelpVideos",
                columns: new[] { "Domain", "ScreenKey", "FileName" },
                unique: true,
                filter: "[IsDeleted] = 0");
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropIndex(
                name: "IX_HelpVideos_Domain_ScreenKey_FileName",
                table: "HelpVideos");

            // Creating this index cannot succeed while two live rows differ only by Domain.
            migrationBuilder.CreateIndex(
                name: "IX_HelpVideos_ScreenKey_FileName",
                table: "HelpVideos",
                columns: new[] { "ScreenKey", "FileName" },
                unique: true,
                filter: "[IsDeleted] = 0");
        }
    }
}
