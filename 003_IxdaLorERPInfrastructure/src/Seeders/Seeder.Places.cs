/*
 * Seeds one fixed four-level place chain (country, city, location, street) into the Places set. It
 * checks for the street's fixed id, and only if that is absent builds the nested chain and saves
 * it in a single call.
 */
using Microsoft.EntityFrameworkCore;
using IxdaLor.ERP.Core.Entities.Places;
using IxdaLor.ERP.Core.Models.Enums.Place;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace IxdaLor.ERP.Infrastructure.Seeders
{
    public partial class Seeder
    {
        public async Task SeedPlaceAsync(ERPDbContext context)
        {
            // Only the street's id is checked, so once that row exists, reruns skip seeding.
            if (!await context.Places.AnyAsync(p => p.Id == Guid.Parse("0dc3651c-82f4-488e-692c-08d89ef28989")))
            {
                // Each Place is built with its parent inline, nesting from street up to the
                // country, whose null parent marks the root.
                var madraspredefinedState = new Place(
        id: Guid.Parse("0dc3651c-82f4-488e-692c-08d89ef28989"),
        name: "الرئيسي",
        placeType: PlaceType.Street,
        parent: new Place(
            id: Guid.Parse("0dc3881c-42f4-128e-852c-08d89ef25689"),
            name: "الغربية",
            placeType: PlaceType.Location,
            parent: new Place(
                id: Guid.Parse("0dc7841c-22f4-778e-922c-08d89ef54889"),
                name: "طرابلس",
                placeType: PlaceType.City,
                parent: new Place(
                    id: Guid.Parse("0dc3541c-11f4-488e-982c-08d89ef29329"),
                    name: "ليبيا",
                    placeType: PlaceType.Country,
                    parent: null
                )
            )
        )
    );
                // Only the street is added directly; its ancestors are reached through the nested
                // parent objects.
                await context.Places.AddAsync(madraspredefinedState);
                await context.SaveChangesAsync();
            }

        }
    }
}
