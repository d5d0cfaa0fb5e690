using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using Microsoft.Extensions.DependencyInjection;
using IxdaLor.ERP.Core.Constants;
using IxdaLor.ERP.Wpf.Localization;
using IxdaLor.ERP.Wpf.IxdaLorApp;

namespace IxdaLor.ERP.Wpf.Helpers.Help
{
    /// <summary>
    /// Resolves the applicable help video(s) for a window and opens them with the default
    /// media player.
    ///
    /// Database (primary): <see cref="OpenAsync"/> asks the server for the active HelpVideos
    /// mapped to the screen's key, builds each playable path as
    /// root + Domain + "/" + ScreenKey + "/" + FileName (root from the HelpVideo.RootPath
    /// setting, default "D:\HelpVideos"), and plays the file(s) from disk.
    ///
    /// Filesystem fallback (used when the database resolves nothing):
    /// 1. a screen with an extracted folder (HelpVideos\{ViewName}\): plays every .mp4 in
    ///    it from a picker,
    /// 2. else an extracted file (HelpVideos\{ViewName}.mp4): plays directly,
    /// 3. else the general fallback HelpVideos\_default.mp4, else an "unavailable" notice.
    /// </summary>
    public static class HelpVideoProvider
    {
        private const string VideosFolderName = "HelpVideos";
        private const string DefaultFileName = "_default.mp4";

        private static string VideosFolder =>
            Path.Combine(AppContext.BaseDirectory, VideosFolderName);

        /// <summary>
        /// The returned task is discarded, so callers return before the video opens, and any
        /// exception thrown outside the try blocks below goes unobserved.
        /// </summary>
        public static void Open(string viewKey) => _ = OpenAsync(viewKey);

        public static async Task OpenAsync(string viewKey)
        {
            List<HelpVideo> candidates;

            // A database failure still tries the filesystem fallback; a failure there shows the
            // "no video" notice instead of propagating.
            try
            {
                candidates = await ResolveFromDatabaseAsync(viewKey);
                // Database entries whose file is missing on disk are already filtered out, so a
                // server mapping with no local files also falls back to the filesystem.
                if (candidates.Count == 0)
                    candidates = Resolve(viewKey);           // offline / unmigrated fallback
            }
            catch
            {
                try
                {
                    candidates = Resolve(viewKey);           // offline fallback
                }
                catch
                {
                    candidates = new List<HelpVideo>();
                }
            }

            if (candidates.Count == 0)
            {
                MessageBox.Show(TranslationSource.Instance["NoHelpVideoForScreenMessage"],
                    TranslationSource.Instance["HelpVideoLabel"],
                    MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }

            // A single candidate plays at once without the picker.
            if (candidates.Count == 1)
            {
                Play(candidates[0].Path);
                return;
            }

            var chosen = HelpVideoChooser.Pick(viewKey, candidates);
            // A null pick plays nothing.
            if (chosen != null) Play(chosen.Path);
        }

        // ----- Database resolution -----

        private static async Task<List<HelpVideo>> ResolveFromDatabaseAsync(string viewKey)
        {
            // A blank key never reaches the server, and Resolve then goes straight to the general
            // fallback.
            if (string.IsNullOrWhiteSpace(viewKey))
                return new List<HelpVideo>();

            var app = await new ERPServices().InitializeAsync(false);

            // "Login" matches in any letter case.
            var response = string.Equals(viewKey, "Login", StringComparison.OrdinalIgnoreCase)
                // The login window has no loaded screen: it asks for the Login-tagged videos
                ? await app.HelpVideo.GetLoginScreenVideosAsync()
                // Per-screen: each window asks the server for its own assigned videos
                : await app.HelpVideo.GetByScreenAsync(viewKey);

            // An invalid or empty response counts as "nothing found", so the filesystem fallback
            // runs.
            if (!response.IsValid || response.Model == null || response.Model.Count == 0)
                return new List<HelpVideo>();

            var settings = ServiceProviderHelper.ServiceProvider
                .GetRequiredService<Application.Contracts.ISettingsService>();
            var root = settings.Get<string>(
                "HelpVideo.RootPath", "D:\\HelpVideos");

            // root + Domain + "/" + ScreenKey + "/" + FileName, only if it's on disk.
            return response.Model
                .Select(v => new HelpVideo(v.Title ?? string.Empty,
                    Path.Combine(root ?? string.Empty,
                        HelpVideoSettings.BuildRelativePath(v.Domain, v.ScreenKey, v.FileName))))
                .Where(v => File.Exists(v.Path))
                .ToList();
        }

        // ----- Filesystem fallback -----

        private static List<HelpVideo> Resolve(string viewKey)
        {
            // A blank key skips steps 1 and 2.
            if (!string.IsNullOrWhiteSpace(viewKey))
            {
                // 1. Screen folder with its own videos
                var folder = Path.Combine(VideosFolder, viewKey);
                if (Directory.Exists(folder))
                {
                    // Ordinal string order, so a numeric prefix sets the picker order only when
                    // zero-padded: "10-a" sorts before "2-b".
                    var files = Directory.GetFiles(folder, "*.mp4")
                        .OrderBy(p => Path.GetFileName(p), StringComparer.OrdinalIgnoreCase)
                        .Select(p => new HelpVideo(TitleFromFileName(p), p))
                        .ToList();
                    // A folder with no .mp4 files falls through to the single-file check.
                    if (files.Count > 0) return files;
                }

                // 2. Screen-specific single file
                var specific = Path.Combine(VideosFolder, viewKey + ".mp4");
                if (File.Exists(specific))
                    return new List<HelpVideo> { new HelpVideo(TitleFromFileName(specific), specific) };
            }

            // 3. General fallback
            var fallback = Path.Combine(VideosFolder, DefaultFileName);
            if (File.Exists(fallback))
                return new List<HelpVideo> { new HelpVideo(TranslationSource.Instance["GeneralHelpVideoName"], fallback) };

            return new List<HelpVideo>();
        }

        /// <summary>"01-introduction.mp4" -> "introduction" (strips the order prefix).</summary>
        private static string TitleFromFileName(string path)
        {
            var name = Path.GetFileNameWithoutExtension(path);
            // " 3 _ setup" -> "setup"; "01" stays "01" because no separator follows, and "01-"
            // becomes an empty title.
            return Regex.Replace(name, @"^\s*\d+\s*[-_.]\s*", string.Empty).Trim();
        }

        // ----- Playback -----

        public static void Play(string path)
        {
            try
            {
                // UseShellExecute must be true to open the file with its associated player;
                // otherwise the .mp4 itself would be started as a program.
                Process.Start(new ProcessStartInfo(path) { UseShellExecute = true });
            }
            catch
            {
                // Covers any start failure, such as a missing file or no associated player.
                MessageBox.Show(TranslationSource.Instance["HelpVideoPlaybackFailedMessage"],
                    TranslationSource.Instance["HelpVideoLabel"],
                    MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }
    }

}
