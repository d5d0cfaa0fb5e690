/*
 * Holds one item's naming, packing, tariff and image data as plain settable properties with no
 * logic of its own, so callers fill and read every value.
 */
using System;
using System.Drawing;

namespace IxdaLor.ERP.Wpf.ReportDatasets
{
    public class ItemBarcode
    {
        public Guid ItemId { get; set; }
        public string Name { get; set; }
        public string Country { get; set; }
        public float Weightbox { get; set; }
        public int Boxescontainer20 { get; set; }
        public int Boxescontainer40 { get; set; }
        public string Imagepath { get; set; }
        /// <summary>
        /// Bitmap derives from Image, so both properties can hold a bitmap, and nothing here loads
        /// them from Imagepath or keeps them in step.
        /// </summary>
        public Bitmap MyProperty { get; set; }
        public Image MyProperty1 { get; set; }
        public string Tariff { get; set; }
        public int MinimumQuantity { get; set; }
        public int BoxesBalaita { get; set; }
        public string Sizelevel { get; set; }
        public string CategoryName { get; set; }
        public int ItemNumber { get; set; }
        /// <summary>
        /// The byte-array properties start as null until set, unlike Col2, which is a single byte
        /// defaulting to zero.
        /// </summary>
        public byte[] Col { get; set; }
        public byte Col2 { get; set; }
        public byte[] Col4 { get; set; }
        public byte[] Col3 { get; set; }
    }
}
