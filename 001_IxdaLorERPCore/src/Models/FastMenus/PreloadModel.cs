/*
 * Fast menu screen preload whose FastMenus list starts empty.
 */
namespace IxdaLor.ERP.Core.Models.FastMenus;

public class PreloadModel
{
    public List<OutputModel> FastMenus { get; set; } = new();
}
