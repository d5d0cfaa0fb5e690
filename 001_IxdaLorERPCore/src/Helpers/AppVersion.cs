using System.Reflection;
namespace IxdaLor.ERP.Core.Helpers
{
    public static class AppVersion
    {
        public static Version Current { get; } =
            typeof(AppVersion).Assembly.GetName().Version ?? new Version(0, 0, 0, 0);

        public static string Display { get; } = $"{Current.Major}.{Current.Minor}.{Current.Build}";
    }
}
