/*
 * Maps user output models into user grid rows, carrying group and department as both id and name.
 */
using IxdaLor.ERP.Core.Models.User;
using IxdaLor.ERP.Wpf.ViewModel.User;

namespace IxdaLor.ERP.Wpf.Extentions.User;

public static class UserExtentions
{
    /// <summary>
    /// The model's Id and Name land in differently named row properties, UserId and UserName; the
    /// other fields keep their names.
    /// </summary>
    public static UserGridRow ToGridRow(this OutputModel model)
    {
        return new UserGridRow
        {
            UserId = model.Id,
            UserName = model.Name,
            Number = model.Number,
            GroupId = model.GroupId,
            GroupName = model.GroupName,
            DepartmentId = model.DepartmentId,
            DepartmentName = model.DepartmentName,
            Email = model.Email,
        };
    }

    /// <summary>
    /// Deferred: rows are built lazily on each enumeration.
    /// </summary>
    public static IEnumerable<UserGridRow> ToGridRows(this IEnumerable<OutputModel> items)
    {
        return items.Select(i => i.ToGridRow());
    }
}
