// Stand-in placeholders for the framework namespaces SydaRio.DtmManager and SydaRio.DtmManager.Reporting, which the product only imports.
namespace SydaRio.DtmManager.Reporting
{
    /// <summary>Marks the namespace; the product imports it but uses none of its types.</summary>
    public static class NamespaceDoc
    {
    }
}

namespace SydaRio.DtmManager
{
    /// <summary>Marks the framework's root namespace, which the product imports.</summary>
    public static class NamespaceDoc
    {
    }
}
