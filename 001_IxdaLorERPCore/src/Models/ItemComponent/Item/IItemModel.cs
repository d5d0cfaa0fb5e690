using IxdaLor.ERP.Core.Models.Enum;

namespace IxdaLor.ERP.Core.Models.ItemComponent.Item
{
    /// <summary>
    /// Weightbox is a float while other amounts use decimal, and CategoryId, LockerId and
    /// OrigenNumberId are all required Guids with no nullable option.
    /// </summary>
    public interface IItemModel
    {
        //التسلسل
        string Name { get; set; }

        //بلد المصدر
        string Country { get; set; }

        //وزن العلبة
        float Weightbox { get; set; }

        //عدد العلب ك
        int Boxescontainer20 { get; set; }

        //عدد العلب ض
        int Boxescontainer40 { get; set; }

        //صورة
        byte[] Image { get; set; }

        //تعريفه
        string Tariff { get; set; }

        //الحد الأدنى
        int MinimumQuantity { get; set; }

        //عدد العلب بالبلتية
        int BoxesBalaita { get; set; }

        //المستوى الرئيسي 
        SizeLevel Sizelevel { get; set; }

        //ربط كل محتوبات هذا الكلاس لمجموعة واحدة تسمى هذه المجموعة 
        //Categories(الأصناف)
        //Child(أبناء)
        Guid CategoryId { get; set; }

        //الرقم
        int ItemNumber { get; set; }

        //التنبيه في المبيعات
        bool AlertInSales { get; set; }

        //التنبيه في المشتريات
        bool AlertInPurchase { get; set; }

        //التفصيل
        bool IsSizing { get; set; }

        //خزنة
        Guid LockerId { get; set; }

        //ارقام انتاج
        Guid OrigenNumberId { get; set; }
    }
}
