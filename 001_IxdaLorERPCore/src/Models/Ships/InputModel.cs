/*
 * Input fields for a ship, all plain strings: name, number, owner and reference.
 */
namespace IxdaLor.ERP.Core.Models.Ships;

public class InputModel
{
    public string Name { get; set; }

    public string Number { get; set; }

    public string OwnerName { get; set; }

    public string ReferenceNumber { get; set; }

}
