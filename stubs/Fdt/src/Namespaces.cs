// Stand-in for FDT 2.0 namespaces the product only imports with `using`: one empty marker type each.

namespace FDT.Datatypes.Modbus
{
    /// <summary>
    /// Marks the namespace; the product imports it but uses none of its types.
    /// </summary>
    public static class NamespaceDoc
    {
    }
}

namespace FDT.Datatypes.Modbus.Serial
{
    /// <summary>
    /// Marks the namespace; the product imports it but uses none of its types.
    /// </summary>
    public static class NamespaceDoc
    {
    }
}

namespace FDT.Datatypes.Modbus.TCP
{
    /// <summary>
    /// Marks the namespace; the product imports it but uses none of its types.
    /// </summary>
    public static class NamespaceDoc
    {
    }
}

namespace Fdt.ApplicationFrame.CommunicationComponent
{
    /// <summary>
    /// Marks the namespace; the product imports it but uses none of its types.
    /// </summary>
    public static class NamespaceDoc
    {
    }
}

namespace Fdt.Communication.Interfaces
{
    /// <summary>
    /// Marks the namespace; the product imports it but uses none of its types.
    /// </summary>
    public static class NamespaceDoc
    {
    }
}

namespace Fdt.Communication.Modbus.Serial
{
    /// <summary>
    /// Marks the namespace; the product imports it but uses none of its types.
    /// </summary>
    public static class NamespaceDoc
    {
    }
}

namespace Fdt.Communication.Modbus.TCP
{
    /// <summary>
    /// Marks the namespace; the product imports it but uses none of its types.
    /// </summary>
    public static class NamespaceDoc
    {
    }
}

namespace Fdt.Datatypes
{
    /// <summary>
    /// Marks the namespace; the product imports it but uses none of its types.
    /// </summary>
    public static class NamespaceDoc
    {
    }
}

namespace Fdt.Datatypes.AutoIdentification
{
    /// <summary>
    /// Marks the namespace; the product imports it but uses none of its types.
    /// </summary>
    public static class NamespaceDoc
    {
    }
}

namespace Fdt.Deployment
{
    /// <summary>
    /// Marks the namespace; the product imports it but uses none of its types.
    /// </summary>
    public static class NamespaceDoc
    {
    }
}

namespace Fdt.Diagnostics
{
    /// <summary>
    /// Marks the namespace; the product imports it but uses none of its types.
    /// </summary>
    public static class NamespaceDoc
    {
    }
}

namespace Fdt.Dtm.CommonComponent.Contract
{
    /// <summary>
    /// Marks the namespace; the product imports it but uses none of its types.
    /// </summary>
    public static class NamespaceDoc
    {
    }
}

namespace Fdt.Dtm.ExtensionMethods.Modbus
{
    /// <summary>
    /// Marks the namespace; the product imports it but uses none of its types.
    /// </summary>
    public static class NamespaceDoc
    {
    }
}

namespace Fdt.Dtm.Gui
{
    /// <summary>
    /// Marks the namespace; the product imports it but uses none of its types.
    /// </summary>
    public static class NamespaceDoc
    {
    }
}

namespace Fdt.Dtm.Modbus
{
    /// <summary>
    /// Marks the namespace; the product imports it but uses none of its types.
    /// </summary>
    public static class NamespaceDoc
    {
    }
}

namespace Fdt.Dtm.Reporting
{
    /// <summary>
    /// Marks the namespace; the product imports it but uses none of its types.
    /// </summary>
    public static class NamespaceDoc
    {
    }
}

namespace Fdt.DtmConfig.Configuration
{
    /// <summary>
    /// Marks the namespace; the product imports it but uses none of its types.
    /// </summary>
    public static class NamespaceDoc
    {
    }
}

namespace Fdt.Exceptions
{
    /// <summary>
    /// Marks the namespace; the product imports it but uses none of its types.
    /// </summary>
    public static class NamespaceDoc
    {
    }
}

namespace Fdt.Frame.Error
{
    /// <summary>
    /// Marks the namespace; the product imports it but uses none of its types.
    /// </summary>
    public static class NamespaceDoc
    {
    }
}

namespace Fdt.Frame.Types
{
    /// <summary>
    /// Marks the namespace; the product imports it but uses none of its types.
    /// </summary>
    public static class NamespaceDoc
    {
    }
}

namespace Fdt.Types
{
    /// <summary>
    /// Marks the namespace; the product imports it but uses none of its types.
    /// </summary>
    public static class NamespaceDoc
    {
    }
}
