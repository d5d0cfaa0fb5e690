/*
 * Fills an about panel with the running version, a build time taken from the assembly file's
 * last-write time and, once the panel is loaded, the highest version found in the LastBootVersion
 * column of DeviceActivations. The database read runs on a thread-pool thread in its own service
 * scope. The text boxes are set back on the UI thread after the await. A status line is coloured
 * by whether the running version is older than that highest version, and any failure shows a dash
 * instead.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Linq;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using IxdaLor.ERP.Infrastructure;
using IxdaLor.ERP.Wpf.Helpers;
using IxdaLor.ERP.Wpf.Localization;

namespace IxdaLor.ERP.Wpf.View.Settings
{
    /// <summary>Болосон үеийн боть (.exe) огноо + хувилбар.</summary>
    public partial class AboutPanel : UserControl
    {
        public AboutPanel()
        {
            InitializeComponent();

            TxtVersion.Text = IxdaLor.ERP.Core.Helpers.AppVersion.Display;
            // The build time needs no database, so it is filled in synchronously in the
            // constructor.
            TxtBuildDate.Text = ReadBuildDate();
            // The network lookup waits until Loaded so the constructor stays fast; the handler
            // runs again each time Loaded fires.
            Loaded += async (_, _) => await ShowNewestOnNetworkAsync();
        }

        private static string ReadBuildDate()
        {
            try
            {
                // Location is empty when the assembly has no file on disk, for example inside a
                // single-file bundle, hence the dash.
                string? path = Assembly.GetExecutingAssembly().Location;
                return string.IsNullOrEmpty(path)
                    ? "—"
                    : System.IO.File.GetLastWriteTime(path).ToString("yyyy-MM-dd HH:mm");
            }
            catch { return "—"; }
        }

        /// <summary>
        /// Сүүлд батлагдаж ирсэн хувилбар (DeviceActivation.LastBootVersion-ийн хамгийн өндөр)
        /// болон одоогийн хувилбартай харьцуулна.
        /// </summary>
        private async System.Threading.Tasks.Task ShowNewestOnNetworkAsync()
        {
            try
            {
                string? newest = null;
                // The query runs off the UI thread; newest is written inside the lambda and read
                // only after the await has completed.
                await System.Threading.Tasks.Task.Run(() =>
                {
                    // A fresh scope per lookup ensures the DbContext is disposed as soon as the
                    // query finishes.
                    using var scope = ServiceProviderHelper.ServiceProvider.CreateScope();
                    var db = scope.ServiceProvider.GetRequiredService<ERPDbContext>();
                    // ToList pulls every string into memory because Version.TryParse cannot be
                    // translated to SQL. Null or unparsable values are dropped, and ordering is
                    // numeric: "1.10.0" ranks above "1.9.0", where string order would rank it
                    // lower.
                    newest = db.DeviceActivations.Select(d => d.LastBootVersion)
                        .ToList()
                        .Where(v => Version.TryParse(v, out _))
                        .OrderByDescending(v => Version.Parse(v))
                        .FirstOrDefault();
                });

                // The value is parsed again here only to obtain latest; newest is null when no row
                // holds a parseable version.
                if (newest is null || !Version.TryParse(newest, out var latest))
                {
                    TxtNewest.Text = "—";
                    return;
                }
                TxtNewest.Text = newest;
                // Behind only if the running version parses and is strictly lower. For example,
                // 1.2.0 against 1.3.0 gives behind, while an unparsable display string counts as
                // up to date.
                bool behind = Version.TryParse(IxdaLor.ERP.Core.Helpers.AppVersion.Display,
                    out var current) && current < latest;
                TxtStatus.Text = TranslationSource.Instance[behind ? "AboutBehind" : "AboutUpToDate"];
                TxtStatus.Foreground = behind
                    ? System.Windows.Media.Brushes.OrangeRed
                    : System.Windows.Media.Brushes.SeaGreen;
            }
            catch { TxtNewest.Text = "—"; }
        }
    }
}
