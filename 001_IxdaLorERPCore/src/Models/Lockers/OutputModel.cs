/*
 * Returns a locker's id and name.
 */
namespace IxdaLor.ERP.Core.Models.Lockers;
public class OutputModel :ILocker
{
    public Guid Id { get; set; }
    public string Name { get; set; }
}
