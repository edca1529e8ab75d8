/*
 * Contract for revision-specific device data. An implementer is given the software, hardware and
 * device type codes and the CPU revision. It then returns enum types for each flag group and the
 * status flag name at a byte and bit position. It also exposes a revision name and a read-write
 * bit inversion setting.
 */
using System;

namespace Brasatra.HartDevice.Dtm.Shared
{
    public interface IDeviceRevision
    {
        void Initialize(uint softwareRevision, uint hardwareRevision, uint manufacturerDeviceTypeCode, Revision cpuSoftwareRevision);

        Type GetSSmodFlagsEnumArray();

        Type GetAIBFlagsEnumArray();

        Type GetPBFlagsEnumArray();

        Type GetSBFlagsEnumArray();

        Type GetTBFlagsEnumArray();

        Type GetBlockMemoryFlagsEnumArray();

        Type GetAlarmConfigFlagsEnumArray();

        /// <summary>
        /// Looks up a flag by byte position and bit position within that byte, and returns its name
        /// as a string.
        /// </summary>
        string GetStatusFlag(int bytePosition, int bitPosition);

        string GetRevisionName();

        bool IsBitInversion { get; set; }
    }
}
