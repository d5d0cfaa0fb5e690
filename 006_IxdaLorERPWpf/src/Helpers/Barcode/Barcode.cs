using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using IxdaLor.ERP.Core.Models.ItemComponent.Item;
using ZXing;
using ZXing.OneD;

namespace IxdaLor.ERP.Wpf.Helpers.Barcode
{
    /// <summary>
    /// Code 128 barcode images for the report windows, encoded by ZXing.Net and drawn into
    /// System.Drawing bitmaps that the windows save as JPEG into the report data sets.
    /// </summary>
    public static class Barcode
    {
        /// <summary>The text as Code 128 in the named code set ("a", "b" or "c").</summary>
        public static Image Code128(string text, string codeSet)
        {
            var set = codeSet?.ToUpperInvariant() switch
            {
                "A" => Code128EncodingOptions.Codesets.A,
                "B" => Code128EncodingOptions.Codesets.B,
                "C" => Code128EncodingOptions.Codesets.C,
                _ => Code128EncodingOptions.Codesets.None,
            };
            return Draw(text, 300, 60, set);
        }

        /// <summary>A cell of the barcode sheet: the barcode with the texts the model asks for.</summary>
        public static Image Code128V2(BarcodeReportModel item) => Labelled(item, 300, 150);

        /// <summary>A label of the label printer: the same layout on a larger image.</summary>
        public static Image Code128VLable(BarcodeReportModel item) => Labelled(item, 400, 200);

        private static Image Labelled(BarcodeReportModel item, int width, int height)
        {
            var image = new Bitmap(width, height);
            using var graphics = Graphics.FromImage(image);
            using var font = new Font("Arial", height / 14f);
            graphics.Clear(Color.White);
            float y = 2;
            void Line(bool show, string text)
            {
                if (!show || string.IsNullOrEmpty(text))
                    return;
                graphics.DrawString(text, font, Brushes.Black, new RectangleF(0, y, width, font.Height),
                    new StringFormat { Alignment = StringAlignment.Center });
                y += font.Height;
            }
            Line(item.IsMarketName, item.TextMarketName);
            Line(item.IsName, item.TextName);
            float below = (item.IsPrice && !string.IsNullOrEmpty(item.Textprice) ? font.Height : 0) + font.Height;
            using (var code = Draw(item.TextBarcode, width, (int)Math.Max(20, height - y - below), Code128EncodingOptions.Codesets.None))
                graphics.DrawImage(code, 0, y);
            y = height - below;
            Line(true, item.TextBarcode);
            Line(item.IsPrice, item.Textprice);
            return image;
        }

        private static Bitmap Draw(string text, int width, int height, Code128EncodingOptions.Codesets set)
        {
            var writer = new BarcodeWriterPixelData
            {
                Format = BarcodeFormat.CODE_128,
                Options = new Code128EncodingOptions { Width = width, Height = height, Margin = 2, ForceCodeset = set },
            };
            var pixels = writer.Write(text ?? string.Empty);
            var bitmap = new Bitmap(pixels.Width, pixels.Height, PixelFormat.Format32bppRgb);
            var data = bitmap.LockBits(new Rectangle(0, 0, pixels.Width, pixels.Height), ImageLockMode.WriteOnly, PixelFormat.Format32bppRgb);
            try
            {
                Marshal.Copy(pixels.Pixels, 0, data.Scan0, pixels.Pixels.Length);
            }
            finally
            {
                bitmap.UnlockBits(data);
            }
            return bitmap;
        }
    }
}
