/*
 * Route prefix and API-explorer group names shared by controller routing attributes.
 */
namespace IxdaLor.ERP.Api.Controllers;

public class RouteConstants
{
    public const string ClientVersionV1Group = "client-v1.0";
    public const string ClientVersionV1 = "api/client/v1/[controller]";


    public const string TajirVersionV1Group = "tajir-v1.0";
    

}
