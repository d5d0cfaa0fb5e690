/*
 * User input implementing IUserModel: name, number, password, email, and Guids for the group and
 * department.
 */
using System;

namespace IxdaLor.ERP.Core.Models.User
{
    public class InputModel : IUserModel
    {
        public string Name { get; set; }

        public int Number { get; set; }

        public string Password { get; set; }

        public string Email { get; set; }

        public Guid GroupId { get; set; }

        public Guid DepartmentId { get; set; }
    }
}
