namespace IxdaLor.ERP.Wpf.IxdaLorApp
{
    /// <summary>A view whose input controls ERPServices clears and validates.</summary>
    public interface IWindow
    {
        List<object> GetControles();
    }
}
