/*
 * Looks up an item by scanned barcode and shows its name with piece and box prices. SearchAsync
 * queries the barcode service, then empties Barcode and raises SearchItemCompleted before showing
 * the result. A missing item zeroes the prices and shows a not-found name. A found item shows the
 * unit with quantity 1 as the piece price and the first unit with a larger quantity as the box
 * price.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using IxdaLor.ERP.Wpf.Localization;
using TalroNex.MVVM.ViewModel;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Core.Models.BarcodeReaders;
using IxdaLor.ERP.Wpf.IxdaLorApp;

namespace IxdaLor.ERP.Wpf.ViewModel.BarcodeReader
{
    public class IndexViewModel : NotifyPropertyChanged
    {
        readonly ERPServices _services;

        /// <summary>
        /// Starts with an empty delegate, so Invoke works even when nothing has subscribed.
        /// </summary>
        public event EventHandler SearchItemCompleted = delegate { };
        private string _barcode;
        private string _itemName;
        private int _boxQuantity;
        private bool _hasBoxUnit;

        /// <summary>
        /// Each title starts as the prefix alone; after a lookup, the matching unit's name is
        /// appended to it.
        /// </summary>
        private string _picePriceTitel = TranslationSource.Instance["SellingPriceLabelPrefix"];
        private decimal _picePrice = 0.000M;

        private string _boxPriceTitel = TranslationSource.Instance["SellingPriceLabelPrefix"];
        private decimal _boxPrice = 0.000M;

        public IndexViewModel()
        {
            _services = new ERPServices();
        }

        public string Barcode
        {
            get { return _barcode; }
            set { _barcode = value; OnPropertyChange(); }
        }
        public string CompanyName
        {
            get { return ERPSettingProperty.CompanyName; }
        }

        public string ItemName
        {
            get { return _itemName; }
            set { _itemName = value; OnPropertyChange(); }
        }
        public string PicePriceTitel
        {
            get { return _picePriceTitel; }
            set { _picePriceTitel = value; OnPropertyChange(); }
        }
        public decimal PicePrice
        {
            get { return _picePrice; }
            set { _picePrice = value; OnPropertyChange(); }
        }
        public string BoxPriceTitel
        {
            get { return _boxPriceTitel; }
            set { _boxPriceTitel = value; OnPropertyChange(); }
        }
        public decimal BoxPrice
        {
            get { return _boxPrice; }
            set { _boxPrice = value; OnPropertyChange(); }
        }

        public int BoxQuantity
        {
            get { return _boxQuantity; }
            set { _boxQuantity = value; OnPropertyChange(); }
        }

        public bool HasBoxUnit
        {
            get { return _hasBoxUnit; }
            set { _hasBoxUnit = value; OnPropertyChange(); }
        }

        public async Task SearchAsync()
        {
            try
            {
                Response<BarcodeReaderModel> response;
                using (var app = await _services.InitializeAsync(disableTracking: false))
                {
                    response = await app.BarcodeReader.GetItemByBarCodeAsync(Barcode);
                }
                // Runs for both found and missing items, so the field is ready for the next scan;
                // it does not run if the lookup throws.
                ResetBarcode();
                // A null model means no item has this barcode.
                if (response.Model == null)
                {
                    Clear();
                    HandelNotFoundItem();
                    return;
                }
                ItemName = response.Model.Item.Value;

                // The piece unit is the one with a quantity of 1; if no unit has quantity 1 this
                // is null and the piece price is shown as zero.
                var firstUnit = response.Model.MeasureUnites.FirstOrDefault(mu => mu.PiceQuantity == 1);
                PicePriceTitel = TranslationSource.Instance["SellingPriceLabelPrefix"] + firstUnit?.Name;
                PicePrice = firstUnit?.Price ?? 0.000M;

                // The box is the first unit with a quantity above 1. If there is none, the box
                // fields keep the values from the previous search, since Clear runs only for
                // missing items.
                var boxUnit = response.Model.MeasureUnites.FirstOrDefault(mu => mu.PiceQuantity > 1);
                if (boxUnit != null)
                {
                    BoxPriceTitel = TranslationSource.Instance["SellingPriceLabelPrefix"] + boxUnit.Name;
                    BoxPrice = boxUnit.Price;
                    BoxQuantity = boxUnit.PiceQuantity;
                }
                // True whenever the item has more than one unit; a piece unit plus a box unit
                // gives true.
                HasBoxUnit = response.Model.MeasureUnites.Count() > 1;
            }
            catch (Exception ex)
            {
                _services.LogError("BarcodeReader / IndexViewModel / SearchAsync", Barcode, ex);
            }
        }

        private void ResetBarcode()
        {
            Barcode = string.Empty;
            // The event is raised with null arguments.
            SearchItemCompleted.Invoke(this, null!);
        }

        private void HandelNotFoundItem()
        {
            ItemName = TranslationSource.Instance["ItemNotFoundShort"];
        }

        /// <summary>
        /// Resets only the numbers; the titles, item name and HasBoxUnit are left as they were.
        /// </summary>
        private void Clear()
        {
            PicePrice = 0.000M;
            BoxPrice = 0.000M;
            BoxQuantity = 0;
        }
    }
}
