using IxdaLor.ERP.Core.Entities.ItemComponent.ItemMovements;
using IxdaLor.ERP.Core.Entities.PurchaseInvoices;
using IxdaLor.ERP.Core.Entities.RecoveredPurchaseDetails;
using IxdaLor.ERP.Core.Entities.RecoveredSales;
using IxdaLor.ERP.Core.Entities.SalesInvoices;
using System.Linq;
using System.Text.Json.Serialization;

namespace IxdaLor.ERP.Core.Entities.ItemComponent
{
    /// <summary>
    /// One selling unit of an item. It holds how many pieces the unit contains (Quantity), three
    /// price tiers, the last purchase price and the unit's barcodes.
    /// </summary>
    public class ItemMeasureUnit
    {
        /// <summary>
        /// Single barcode string. The constructors and Modify methods here never write it; they
        /// work on BarcodesV2.
        /// </summary>
        public string Barcode { get; private set; } = string.Empty;

        public ICollection<Barcode> BarcodesV2 { get; private set; } = new HashSet<Barcode>();

        /// <summary>
        /// قائمة الباركودات (للتوافق مع الكود القديم - للقراءة والكتابة)
        /// </summary>
        [JsonIgnore]
        public List<BarcodeModel> Barcodes { get; set; } = new List<BarcodeModel>();
        public ICollection<PurchaseInvoicedetail> PurchaseInvoicedetail { get; private set; } = new HashSet<PurchaseInvoicedetail>();
        public ICollection<RecoveredPurchaseDetail> RecoveredPurchaseDetalis { get; private set; } = new HashSet<RecoveredPurchaseDetail>();
        public ICollection<SalesInvoiceDetail> SalesInvoiceDetails { get; private set; } = new HashSet<SalesInvoiceDetail>();
        public ICollection<ItemMovement> ItemMovements { get; private set; } = new HashSet<ItemMovement>();

        public ICollection<RecoveredSaleDetail> RecoveredSaleDetails { get; private set; } =
            new HashSet<RecoveredSaleDetail>();

        private ItemMeasureUnit()
        {
        }

        /// <summary>
        /// Constructor قديم: يقبل باركود واحد (للتوافق مع الكود القديم)
        /// ⚠️ متروك للتوافق - استخدم النسخة الجديدة مع List&lt;BarcodeModel&gt;
        /// </summary>
        public ItemMeasureUnit(int quantity, decimal price, decimal secondPrice, decimal thirdPrice,
            MeasureUnit measureUnit, string barcode, bool isDefault = true, decimal lastPurchasePrice = 0)
        {
            Quantity = quantity;
            Price = price;
            SecondPrice = secondPrice;
            ThirdPrice = thirdPrice;
            MeasureUnit = measureUnit;
            // The isDefault parameter is not used, and this barcode is always added as default. Id
            // is still Guid.Empty at this point, unlike in the list constructor.
            BarcodesV2.Add(new Barcode(Id, barcode,true));
            LastPurchasePrice = lastPurchasePrice;
            // الباركود الافتراضي يتم تحديده من خلال IsDefault في Barcode

        }

        /// <summary>
        /// Constructor جديد: يقبل قائمة باركودات (الطريقة الموصى بها)
        /// </summary>
        public ItemMeasureUnit(int quantity, decimal price, decimal secondPrice, decimal thirdPrice,
            MeasureUnit measureUnit, List<BarcodeModel> barcodeModels, bool isDefault = true, decimal lastPurchasePrice = 0)
        {
            Quantity = quantity;
            Price = price;
            SecondPrice = secondPrice;
            ThirdPrice = thirdPrice;
            MeasureUnit = measureUnit;
            // Id is assigned before the loop so that every new Barcode receives this unit's Id.
            Id = Guid.NewGuid();

            // An empty list gives a unit with no barcodes. IsDefault values are copied as given,
            // so the result can have zero or several defaults.
            foreach (var barcodeModel in barcodeModels)
            {
                BarcodesV2.Add(new Barcode(Id, barcodeModel.Value, barcodeModel.IsDefault));
            }

            LastPurchasePrice = lastPurchasePrice;
            // الباركود الافتراضي يتم تحديده من خلال IsDefault في Barcode
        }

        public Guid Id { get; private set; }
        public Guid ItemId { get; private set; }
        public Item Item { get; private set; }
        public Guid MeasureUnitId { get; private set; }
        public MeasureUnit MeasureUnit { get; private set; }
        public int Quantity { get; private set; }
        public decimal Price { get; private set; }
        public decimal SecondPrice { get; private set; }
        public decimal ThirdPrice { get; private set; }
        public decimal LastPurchasePrice { get; private set; }

        /// <summary>
        /// تعديل باركود واحد (للتوافق مع الكود القديم)
        /// </summary>
        public void Modify(string barcode, decimal price, decimal secondPrice, decimal thirdPrice)
        {
            // Prices are updated before the barcode check, so a blank barcode still changes the
            // prices.
            Price = price;
            SecondPrice = secondPrice;
            ThirdPrice = thirdPrice;

            if (string.IsNullOrWhiteSpace(barcode))
            {
                return; // If no barcode provided, just update prices
            }

            // Find existing barcode or create new one
            var barcodeObj = BarcodesV2.FirstOrDefault(b => b.Value == barcode);

            // Set all barcodes to non-default first
            foreach (var barcodeV2 in BarcodesV2)
            {
                // Every flag is cleared first, so after this method exactly one barcode is
                // default: either the matched one or the newly added one.
                barcodeV2.SetDefault(false);
            }

            if (barcodeObj != null)
            {
                // Update existing barcode to default
                barcodeObj.SetDefault(true);
            }
            else
            {
                // Add new barcode as default
                BarcodesV2.Add(new Barcode(Id, barcode, true));
            }
        }

        /// <summary>
        /// تعديل الباركودات (الطريقة الجديدة)
        /// </summary>
        public void Modify(string barcode, bool isDefault = true)
        {
            // Adds the barcode only when its value is not present yet. Other defaults are cleared
            // only when this barcode becomes the default.
            var existing = BarcodesV2.FirstOrDefault(b => b.Value == barcode);
            if (isDefault)
            {
                foreach (var b in BarcodesV2)
                {
                    b.SetDefault(false); // Set all to non-default
                }
            }
            if (existing != null)
            {
                if (isDefault)
                {
                    existing.SetDefault(true);
                }
            }
            else
            {
                BarcodesV2.Add(new Barcode(Id, barcode, isDefault));
            }
            
        }

        public void ModifyLastPurchasePrice(decimal lastPurchasePrice)
        {
            LastPurchasePrice = lastPurchasePrice;
        }
        public void ModifyPrice(decimal price, decimal secondPrice, decimal thirdPrice)
        {
            Price = price;
            SecondPrice = secondPrice;
            ThirdPrice = thirdPrice;
        }
    }
}
