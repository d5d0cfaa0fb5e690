/*
 * User log actions stored as a byte and numbered explicitly from 1 to 7.
 */
using IxdaLor.ERP.Core.Models.Enum;

namespace IxdaLor.ERP.Core.Models.Enums.UserLogs
{
    public enum LogProcessType : byte
    {
        [Title("Add")]
        Add = 1,

        /// <summary>
        /// This title key is Edite, which differs from the member name Edit.
        /// </summary>
        [Title("Edite")]
        Edit = 2,

        [Title("Delete")]
        Delete = 3,

        [Title("Login")]
        Login = 4,

        /// <summary>
        /// This title key is ExchangeForLogProccess rather than the member name.
        /// </summary>
        [Title("ExchangeForLogProccess")]
        Exchange = 5,

        [Title("Cancel")]
        Cancel = 6,

        [Title("Certified")]
        Certified = 7
    }
}
