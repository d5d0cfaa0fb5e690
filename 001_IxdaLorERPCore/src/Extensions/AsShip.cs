/*
 * Projects ship entities to output models with id, name, number, owner name and reference number,
 * and offers a filter that excludes deleted ships.
 */
using IxdaLor.ERP.Core.Domains.Ships;
using IxdaLor.ERP.Core.Models.Ships;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace IxdaLor.ERP.Core.Extensions;
public static class AsShip
{
    #region To Model
    public static Expression<Func<Ship, OutputModel>> Model
    => s => new OutputModel()
    {
        Id = s.Id,
        Name = s.Name,
        Number = s.Number,
        OwnerName = s.OwnerName,
        ReferenceNumber = s.ReferenceNumber
    };
    public static OutputModel ToModel(this Ship ship)
        => Model.Compile()(ship);
    public static ICollection<OutputModel> ToModels(this IEnumerable<Ship> ships)
        => ships.Select(s => s.ToModel()).ToList();


    #endregion

    #region Where Deleted

    public static Expression<Func<Ship, bool>> IgnoreDeleted => s => !s.IsDeleted;

    #endregion
}
