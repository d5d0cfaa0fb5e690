/*
 * Represents a user group with members, permission links and a soft-delete flag. The constructor
 * and both Modify overloads assign the caller's permission collection itself, not a copy, so later
 * changes to that collection show through the group.
 */
using System;
using System.Collections.Generic;

namespace IxdaLor.ERP.Core.Entities
{
    public class Group : AggregateRoot
    {
        public ICollection<User> Users { get; private set; } = new HashSet<User>();
        public ICollection<GroupPermission> Permissions { get; private set; } = new HashSet<GroupPermission>();

        public Group(string name, ICollection<GroupPermission> permissions)
        {
            Id = Guid.NewGuid();
            Name = name;
            Permissions = permissions;
            IsDeleted = false;
        }

        private Group()
        {
        }

        public Guid Id { get; private set; }
        public string Name { get; private set; }
        public bool IsDeleted { get; private set; }

        public void Modify(string name, ICollection<GroupPermission> permissions)
        {
            Name = name;
            Permissions = permissions;
        }
        /// <summary>
        /// This overload keeps the current Name; the other replaces name and permissions together.
        /// </summary>
        public void Modify(ICollection<GroupPermission> permissions)
        {
            Permissions = permissions;
        }

        /// <summary>
        /// Remove only sets the flag, with no repeat-call check and no deleter stamp.
        /// </summary>
        public void Remove()
        {
            IsDeleted = true;
        }
    }
}
