/*
 * Loads background.png from the application's Image folder into a brush that fills the area,
 * cropping the picture rather than stretching it.
 */
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace IxdaLor.ERP.Wpf.Helpers.Background
{
    /// <summary>The background picture of the application's windows.</summary>
    public static class BackgroundHelper
    {
        public static ImageBrush GetImageBrush() =>
            new ImageBrush(new BitmapImage(new Uri("pack://application:,,,/Image/background.png"))) { Stretch = Stretch.UniformToFill };
    }
}
