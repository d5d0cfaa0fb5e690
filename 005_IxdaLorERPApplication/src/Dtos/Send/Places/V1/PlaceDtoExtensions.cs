using IxdaLor.ERP.Core.Entities.Places;

namespace IxdaLor.ERP.Application.Dtos.Send.Places.V1
{
    //  Places Command
    public static class PlaceDtoExtensions
    {
        //  Created
        public static PlaceCreatedDto ToCreatedDto(this Place p)
            => new PlaceCreatedDto
            {
                PlaceId = p.Id,
                Name = p.Name,
                PlaceType = p.PlaceType.ToString(),  //  "Country" / "City" (string)
                ParentId = p.ParentId
            };

        //  Updated
        public static PlaceUpdatedDto ToUpdatedDto(this Place p, string oldName)
            => new PlaceUpdatedDto
            {
                PlaceId = p.Id,
                Name = p.Name,
                PlaceType = p.PlaceType.ToString(),  //  "Country" / "City" (string)
                ParentId = p.ParentId,
                OldName = oldName                   //  string - من Query مباشرة
            };

        //  Deleted
        public static PlaceDeletedDto ToDeletedDto(this Place p)
            => new PlaceDeletedDto
            {
                PlaceId = p.Id,
                Name = p.Name,
                PlaceType = p.PlaceType.ToString()   //  "Country" / "City" (string)
            };
    }
}
