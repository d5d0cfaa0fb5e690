/*
 * Base attribute that builds a ResourceManager from a given type. Subclasses supply the Display
 * text that DisplayName returns.
 */
using System.Resources;

namespace IxdaLor.ERP.Wpf.Helpers.HelperEnum;

public abstract class ResourceBasedAttribute : Attribute
{
    protected ResourceBasedAttribute(Type type)
    {
        ResourceType = new ResourceManager(type);
    }

    protected ResourceManager ResourceType { get; }
    public abstract string Display { get; }
}
