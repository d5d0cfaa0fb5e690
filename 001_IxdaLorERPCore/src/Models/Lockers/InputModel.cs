/*
 * Carries only the name used to create a locker.
 */
namespace IxdaLor.ERP.Core.Models.Lockers;
public class InputModel : ILocker
{
    public string Name { get; set; }
}
