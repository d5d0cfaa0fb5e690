/*
 * Highest number plus groups, users and departments, each a public field rather than a property
 * and each starting as an empty list.
 */
using IxdaLor.ERP.Core.Shared;
using System.Collections.Generic;

namespace IxdaLor.ERP.Core.Models.User
{
    public class PreloadModel
    {
        public int MaxNumber { get; set; }

        public List<KeyValuePair> Groups = new();

        public IEnumerable<OutputModel> Users = new List<OutputModel>();

        public List<KeyValuePair> Departments = new();
    }
}
