/*
 * StartDate and EndDate have no defaults, so they start as DateTime.MinValue; DepartmentId is
 * optional, with a sub-department flag.
 */
using System;

namespace IxdaLor.ERP.Core.Models.TransferVouchers;

public class FilterModel
{
    public DateTime StartDate { get; set; }

    public DateTime EndDate { get; set; }

    public Guid? DepartmentId { get; set; }

    public bool IncludeSubDepartments { get; set; }
}
