namespace IxdaLor.ERP.Wpf.Helpers
{
    /// <summary>The application's service provider, set by App at start-up.</summary>
    public static class ServiceProviderHelper
    {
        public static IServiceProvider ServiceProvider { get; set; }
    }
}
