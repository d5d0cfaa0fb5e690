using IxdaLor.ERP.Core.Entities.OrigenNumbers;

namespace IxdaLor.ERP.Application.Dtos.Send.OrigenNumbers.V1
{
    //  Extension Methods
    public static class OrigenNumberDtoExtensions
    {
        //  Created
        public static OrigenNumberCreatedDto ToCreatedDto(this OrigenNumber o)
            => new OrigenNumberCreatedDto
            {
                OrigenNumberId = o.Id,
                Name = o.Name ?? string.Empty,
                CreatedBy = o.CreatedBy,
                CreatedAt = o.CreatedAt
            };

        //  Updated
        public static OrigenNumberUpdatedDto ToUpdatedDto(this OrigenNumber o, string oldName)
            => new OrigenNumberUpdatedDto
            {
                OrigenNumberId = o.Id,
                Name = o.Name ?? string.Empty,
                OldName = oldName,              //  string - من Query مباشرة
                CreatedBy = o.CreatedBy,
                CreatedAt = o.CreatedAt,
                UpdatedBy = o.UpdatedBy,
                UpdatedAt = o.UpdatedAt
            };

        //  Deleted
        public static OrigenNumberDeletedDto ToDeletedDto(this OrigenNumber o)
            => new OrigenNumberDeletedDto
            {
                OrigenNumberId = o.Id,
                Name = o.Name ?? string.Empty,
            };
    }
}
