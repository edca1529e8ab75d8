// Stand-in placeholders for framework namespaces the product only imports.
namespace SydaRio.DtmManager.Parameter.DataInformation
{
    /// <summary>Placeholder of an imported namespace.</summary>
    public static class NamespaceDoc { }
}

namespace SydaRio.DtmManager.Parameter.Utilities
{
    /// <summary>Placeholder of an imported namespace.</summary>
    public static class NamespaceDoc { }
}
