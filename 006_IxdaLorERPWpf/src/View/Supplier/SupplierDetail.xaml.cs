/*
 * Read-only detail window that copies one supplier grid row into its text boxes once, at
 * construction.
 */
using IxdaLor.ERP.Wpf.ViewModel.Supplier;
using System.Windows;

namespace IxdaLor.ERP.Wpf.View.Supplier
{
    public partial class SupplierDetail : Window
    {
        public SupplierDetail(SupplierGridRow supplier)
        {
            InitializeComponent();
            FillData(supplier);
        }

        /// <summary>
        /// The supplier must not be null. Values that are already formatted, such as StrStartDate
        /// and StrIsActive, are copied as they are, and Number is turned into text.
        /// </summary>
        private void FillData(SupplierGridRow supplier)
        {
            TxtNumber.Text= supplier.Number.ToString();
            TxtName.Text = supplier.Name;
            TxtEnglishName.Text= supplier.EnglishName;
            TxtOwnarName.Text= supplier.OwnarName;
            TxtCountry.Text=supplier.CountryName;
            TxtCity.Text = supplier.CityName;
            TxtLocation.Text= supplier.LocationName;
            TxtStreet.Text= supplier.StreetName;
            TxtEmail.Text= supplier.Email;
            TxtStartDate.Text= supplier.StrStartDate;
            TxtState.Text= supplier.StrIsActive;
            TxtNote.Text= supplier.Note;
            TxtPhoneNumber.Text= supplier.PhoneNumber;
            TxtSecondPhoneNumber.Text= supplier.SecondPhoneNumber;
        }
    }
}
