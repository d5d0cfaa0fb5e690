/*
 * Maps users to a full output model and to a key-value pair of id and name, plus a filter that
 * drops users whose IsDelete flag is set.
 */
using IxdaLor.ERP.Core.Entities;
using IxdaLor.ERP.Core.Models.User;
using IxdaLor.ERP.Core.Shared;
using System.Linq.Expressions;

namespace IxdaLor.ERP.Core.Extensions;
public static class AsUser
{
    #region To Model
    public static Expression<Func<User, OutputModel>> Model
    => u => new OutputModel()
    {
        Id = u.Id,
        Name = u.Name,
        Number = u.Number,
        GroupName = u.Group.Name,
        GroupId = u.Group.Id,
        DepartmentName = u.Department.Name,
        DepartmentId = u.Department.Id,
        Email = u.Email
    };
    public static OutputModel ToModel(this User user)
        => Model.Compile()(user);

    #endregion

    #region To KeyValue Pair Model
    public static Expression<Func<User, KeyValuePair>> KeyValuePairModel
    => u => new() { Key = u.Id, Value = u.Name };
    public static KeyValuePair ToKeyValuePairModel(this User user)
        => KeyValuePairModel.Compile()(user);
    #endregion

    #region Where Deleted

    public static Expression<Func<User, bool>> IgnoreDeleted => user => !user.IsDelete;
    #endregion
}
