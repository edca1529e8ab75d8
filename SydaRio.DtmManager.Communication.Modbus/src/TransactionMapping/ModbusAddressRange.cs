namespace SydaRio.DtmManager.Communication.Modbus.TransactionMapping
{
using System;

/// <summary>
/// Define modbus address range.
/// </summary>
internal class ModbusAddressRange
{
    /// <summary>
    /// Initializes a new instance of the ModbusAddressRange class.
    /// </summary>
    /// <param name="startAddress">The start address of the modbus address range.</param>
    /// <param name="endAddress">The end address of the modbus address range.</param>
    public ModbusAddressRange(ushort startAddress, ushort endAddress)
    {
        // A one-register range has equal start and end; a reversed range throws before any
        // property is set.
        if (startAddress > endAddress)
        {
            throw new ArgumentException(
                "startAddress can't be greater than endAddress.");
        }
        this.StartAddress = startAddress;
        this.EndAddress = endAddress;
    }

    /// <summary>
    /// Gets start address of the modbus address range.
    /// </summary>
    public ushort StartAddress
    {
        get;
        // The range is fixed once constructed, so the check above cannot be bypassed later.
        private set;
    }

    /// <summary>
    /// Gets end address of the modbus address range.
    /// </summary>
    public ushort EndAddress
    {
        get;
        private set;
    }
}
}
