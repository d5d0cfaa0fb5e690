/*
 * Recovered-line input extended with the Id of an existing recovered line.
 */
namespace IxdaLor.ERP.Core.Models.RecoveredSalesDetails;

public class EditModel: InputModel
{
    public Guid Id { get; set; }
}
