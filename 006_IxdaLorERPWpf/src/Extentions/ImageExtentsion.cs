using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace IxdaLor.ERP.Wpf.Extentions
{
    /// <summary>Pictures shipped with the application (Image folder).</summary>
    public static class ImageExtentsion
    {
        public static ImageSource GetImageSource(this string name) =>
            new BitmapImage(new Uri("pack://application:,,,/Image/" + name));
    }
}
