/*
 * Declares a class with no members and no base type beyond object.
 */
namespace IxdaLor.ERP.Core.Models.Shortcomings
{
    public class ExtendOutputModel 
    {

    }
}
