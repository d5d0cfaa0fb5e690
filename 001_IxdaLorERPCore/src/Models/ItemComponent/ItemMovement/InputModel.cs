/*
 * An empty class with no members.
 */
using IxdaLor.ERP.Core.Models.Enum.ItemMovements;

namespace IxdaLor.ERP.Core.Models.ItemComponent.ItemMovement
{
    public class InputModel
    {
    }
}
