/*
 * Holds a port's name and its English name, both required.
 */
namespace IxdaLor.ERP.Core.Models.Ports
{
    public class InputModel
    {
        public string Name { get; set; } = null!;
        public string EnglishName { get; set; } = null!;
    }
}
