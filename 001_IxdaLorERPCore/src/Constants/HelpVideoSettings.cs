/*
 * Holds the settings key and default root folder for help videos, and builds each video's path
 * relative to that root.
 */
using IxdaLor.ERP.Core.Models.Enum;

namespace IxdaLor.ERP.Core.Constants
{
    public static class HelpVideoSettings
    {
        public const string RootPathKey = "HelpVideo.RootPath";

        public const string DefaultRootPath = @"D:\HelpVideos";

        public const string LoginScreenKey = "Login";

        /// <summary>
        /// Path.Combine skips empty segments, so a null screenKey and a null fileName collapse the
        /// result to just the domain name.
        /// </summary>
        public static string BuildRelativePath(ActivityDomain domain, string screenKey, string fileName)
            => Path.Combine(domain.ToString(), screenKey ?? string.Empty, fileName ?? string.Empty);
    }
}
