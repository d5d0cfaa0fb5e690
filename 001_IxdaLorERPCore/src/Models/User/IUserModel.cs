/*
 * User account contract: a display name, an int number, a password string and the Guid of the
 * user's group.
 */
namespace IxdaLor.ERP.Core.Models.User
{
    public interface IUserModel
    {
        ///التسلسل
        public string Name { get; set; }

        ///رقم
        public int Number { get; set; }

        //كلمة المرور
        public string Password { get; set; }

        //معرف المجموعة
        public Guid GroupId { get; set; }
    }
}
