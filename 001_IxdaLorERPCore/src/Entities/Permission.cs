/*
 * Named permission holding its GroupPermission links, a collection that starts empty; the name is
 * stored without any validation.
 */
using System;
using System.Collections.Generic;

namespace IxdaLor.ERP.Core.Entities
{
    public class Permission
    {
        public Permission(string name)
        {
            Name = name;
        }

        private Permission() { }

        public System.Guid Id { get; private set; }
        public string Name { get; private set; }
        public ICollection<GroupPermission> Permissions { get; private set; } = new HashSet<GroupPermission>();
    }
}
