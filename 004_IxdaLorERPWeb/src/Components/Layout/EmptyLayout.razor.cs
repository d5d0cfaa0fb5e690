using Microsoft.AspNetCore.Components;

namespace IxdaLor.ERP.Web.Components.Layout;

public partial class EmptyLayout : LayoutComponentBase
{
}
