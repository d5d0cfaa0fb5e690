/*
 * A plain string key and value pair, both publicly settable.
 */
namespace IxdaLor.ERP.Core.Entities.CompanyInfos;

public class Info
{

    public string Id { get; set; }


    public string Value { get; set; }
}
