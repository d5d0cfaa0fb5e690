/*
 * Holds one row of item data as plain properties, each backed by a private field that its getter
 * returns and its setter overwrites with no checks or conversion. Text, whole-number,
 * single-precision and true/false values sit side by side. Nothing here computes one property from
 * another, so every value is exactly what the code filling the row assigned.
 */
namespace IxdaLor.ERP.Wpf.ReportDatasets
{
    public class ItemReport
    {
        private string _name;
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }
        private string _country;
        public string Country
        {
            get { return _country; }
            set { _country = value; }
        }
        /// <summary>
        /// Single-precision float: fractional weights keep roughly seven significant digits, unlike
        /// the decimal quantity in the near-finish row.
        /// </summary>
        private float _weightbox;
        public float Weightbox
        {
            get { return _weightbox; }
            set { _weightbox = value; }
        }
        private int _boxescontainer20;
        public int Boxescontainer20
        {
            get { return _boxescontainer20; }
            set { _boxescontainer20 = value; }
        }
        private int _boxescontainer40;
        public int Boxescontainer40
        {
            get { return _boxescontainer40; }
            set { _boxescontainer40 = value; }
        }
        private string _tariff;
        public string Tariff
        {
            get { return _tariff; }
            set { _tariff = value; }
        }
        /// <summary>
        /// No range is enforced, so zero or negative values are stored as given.
        /// </summary>
        private int _minimumQuantity;
        public int MinimumQuantity
        {
            get { return _minimumQuantity; }
            set { _minimumQuantity = value; }
        }
        private int _boxesBalaita;
        public int BoxesBalaita
        {
            get { return _boxesBalaita; }
            set { _boxesBalaita = value; }
        }
        private string _sizelevel;
        public string Sizelevel
        {
            get { return _sizelevel; }
            set { _sizelevel = value; }
        }
        private string _categoryName;
        public string CategoryName
        {
            get { return _categoryName; }
            set { _categoryName = value; }
        }
        /// <summary>
        /// Reads 0 until assigned.
        /// </summary>
        private int _itemNumber;
        public int ItemNumber
        {
            get { return _itemNumber; }
            set { _itemNumber = value; }
        }
        /// <summary>
        /// Like every unassigned bool field, these three flags read false until a caller sets them.
        /// </summary>
        private bool alertInPurchase;
        public bool AlertInPurchase
        {
            get { return alertInPurchase; }
            set { alertInPurchase = value; }
        }
        private bool alertInSales;
        public bool AlertInSales
        {
            get { return alertInSales; }
            set { alertInSales = value; }
        }
        private bool isSizing;
        public bool IsSizing
        {
            get { return isSizing; }
            set { isSizing = value; }
        }
    }

}
