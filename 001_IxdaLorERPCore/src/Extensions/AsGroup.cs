/*
 * Maps Group entities to output models and key/value pairs, and supplies three deletion filters:
 * not deleted, deleted only, and a predicate that is true for every group. The output model
 * flattens the group's permission links into the names of the permissions they point to.
 */
using IxdaLor.ERP.Core.Entities;
using IxdaLor.ERP.Core.Models.Group;
using IxdaLor.ERP.Core.Shared;
using System.Linq.Expressions;

namespace IxdaLor.ERP.Core.Extensions;

public static class AsGroup
{
    public static Expression<Func<Group, OutputModel>> Model
    {
        get
        {
            return (g) => new OutputModel
            {
                Id = g.Id,
                Name = g.Name,
                PermissionNames = g.Permissions.Select(p => p.Permission.Name).ToList()
            };
        }
    }

    public static OutputModel ToModel(this Group group)
    {
        // Run in memory, this needs Permissions and each link's Permission to be non-null, or
        // building PermissionNames throws.
        return Model.Compile()(group);
    }

    public static Expression<Func<Group, KeyValuePair>> KeyValuePair
    {
        get
        {
            return (g) => new KeyValuePair
            {
                Key = g.Id,
                Value = g.Name
            };
        }
    }

    public static KeyValuePair ToKeyValuePair(this Group group)
    {
        return KeyValuePair.Compile()(group);
    }

    public static Expression<Func<Group, bool>> IgnoreDeleted
    {
        get
        {
            return g => !g.IsDeleted;
        }
    }

    public static Expression<Func<Group, bool>> OnlyDeleted
    {
        get
        {
            return g => g.IsDeleted;
        }
    }

    public static Expression<Func<Group, bool>> GetAll
    {
        get
        {
            // True for any row, for callers that must pass a filter but want no deletion
            // filtering.
            return g => g.IsDeleted || !g.IsDeleted;
        }
    }
}
