/*
 * Filters damage records by state and by one department or a set of department ids, optionally
 * including sub-departments.
 */
using IxdaLor.ERP.Core.Models.Enums.ItemDamages;
using System;
using System.Collections.Generic;

namespace IxdaLor.ERP.Core.Models.ItemDamages;

public class FilterModel
{
    public DamageState DamageState { get; set; }
    public Guid? DepartmentId { get; set; }
    public bool IncludeSubDepartments { get; set; }
    public IReadOnlyCollection<Guid> DepartmentIds { get; set; }
}
