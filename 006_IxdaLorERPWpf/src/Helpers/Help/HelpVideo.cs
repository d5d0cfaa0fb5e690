namespace IxdaLor.ERP.Wpf.Helpers.Help
{
    /// <summary>A help video found for a screen: its title and the file to play.</summary>
    public record HelpVideo(string Title, string Path);
}
