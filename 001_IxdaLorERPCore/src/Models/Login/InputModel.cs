/*
 * Carries the name and password entered at login.
 */
namespace IxdaLor.ERP.Core.Models.Login
{
    public class InputModel
    {
        public string Name { get; set; }

        public string Password { get; set; }
    }
}
