namespace IxdaLor.ERP.Core.Shared
{
    /// <summary>
    /// Valid is zero, so a default value means success; new members go at the end to keep existing
    /// numbers.
    /// </summary>
    public enum ResponseState
    {
		Valid=0, //سليم
        BadRequest, //البيانات غير صحيحة
        NotFound,   //لا أثر
        Forbidden,  //ليس لديه الحق
        Unauthorized,   //ليس مصرح في النظام
        Unavailable,    //خدمة غير متوفرة
        Unacceptable,   //دخول غير مقبول
        Conflict,       //هناك تعارض بين البيانات
        NoState,        //لا حالة: نتيجة لم تحمل حالة
        RequestConflict,
        MustBeDifferent,
        Failed,
        Invalid,
        ValidationError,
    }
}
