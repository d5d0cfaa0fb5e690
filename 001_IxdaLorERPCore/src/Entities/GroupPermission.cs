/*
 * Links a Group to a Permission; the one-argument constructor leaves Group null and sets only the
 * Permission end.
 */
using System;

namespace IxdaLor.ERP.Core.Entities
{
    public class GroupPermission
    {
        public GroupPermission(Group group, Permission permission)
        {
            Group = group;
            Permission = permission;
        }

        public GroupPermission(Permission permission)
        {
            Permission = permission;
        }

        private GroupPermission() { }

        public System.Guid Id { get; private set; }
        /// <summary>
        /// GroupId and PermissionId are never assigned in this class; only the navigation
        /// references are set.
        /// </summary>
        public System.Guid GroupId { get; private set; }
        public Group Group { get; private set; }
        public System.Guid PermissionId { get; private set; }
        public Permission Permission { get; private set; }

        public void Modify(Group group, Permission permission)
        {
            Group = group;
            Permission = permission;
        }
    }
}
