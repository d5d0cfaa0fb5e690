/*
 * One log entry: user name, date and description text.
 */
using System;

namespace IxdaLor.ERP.Core.Models.UserLogs
{
    public class OutputModel
    {
        public string UserName { get; set; }

        public DateTime Date { get; set; }

        public string Description { get; set; }
    }
}
