/*
 * Report header with user name, initial value and string start and end dates; PaymentAccounts
 * starts as an empty list of report lines.
 */
using System.Collections.Generic;

namespace IxdaLor.ERP.Core.Models
{
    public class SessionDetailReportModel
    {
        public string UserName { get; set; }

        public decimal InitialValue { get; set; }

        public IEnumerable<SessionDetailBaseReportModel> PaymentAccounts { get; set; } = new List<SessionDetailBaseReportModel>();

        public string StartDate { get; set; }

        public string EndDate { get; set; }
    }
}
