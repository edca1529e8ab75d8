// Stand-in for DTM framework communication namespaces the product only imports with `using`: one empty marker type each.

namespace SydaRio.DtmManager.Communication.Modbus.ClientServer
{
    /// <summary>
    /// Marks the namespace; the product imports it but uses none of its types.
    /// </summary>
    public static class NamespaceDoc
    {
    }
}
