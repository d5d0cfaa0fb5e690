/*
 * Projects port entities to output models with id, name and English name, and provides a filter
 * that drops deleted ports. ToModel compiles the projection expression to map a single port in
 * memory.
 */
using IxdaLor.ERP.Core.Domains.Ports;
using IxdaLor.ERP.Core.Models.Ports;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace IxdaLor.ERP.Core.Extensions;
public static class AsPort
{
    #region To Model
    public static Expression<Func<Port, OutputModel>> Model
    => p => new OutputModel()
    {
        Id = p.Id,
        Name = p.Name,
        EnglishName = p.EnglishName
    };
    public static OutputModel ToModel(this Port port)
        => Model.Compile()(port);
    public static ICollection<OutputModel> ToModels(this IEnumerable<Port> ports)
        => ports.Select(p => p.ToModel()).ToList();


    #endregion

    #region Where Deleted

    public static Expression<Func<Port, bool>> IgnoreDeleted => p => !p.IsDeleted;
    #endregion
}
