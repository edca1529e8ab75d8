using SydaRio.DtmManager.Globalization;
using SydaRio.DtmManager.Parameter.Types;
using System;

namespace Brasatra.PemSpecific.Dtm
{
    using ModbusDevice.Dtm.Shared;
    using System.Linq;

    namespace Flags
    {
        [Flags]
        public enum BehaviourTags : byte
        {
            NonLegalOpUp = 1,
            NonLegalOpDown = 2,
            SensorFailure = 4,
            PropertyFailure = 8,
            ConfigurationFailure = 16,
            ActualValueMonitoring = 128
        }

        // Another version's PwmOutputModes; the parameter entries and VersionDifferences use the
        // one in Flags/Flags.cs, so this copy stays out of the build.
#if PWM_OUTPUT_MODES_OF_OTHER_VERSION
        [Flags]
        public enum PwmOutputModes : ushort
        {
            NoPwmOutput = 0,
            PwmOutputWithoutR = 1,
            PwmOutputWithR = 2,
            FrequencyOutput = 3,
            PwmOutputWithoutR_without_RPTS = 4,
            PwmOutputWithR_without_RPTS = 5,
            FrequencyOutput_without_RPTS = 6
        }
#endif
    }

    public static class VersionDifferences
    {
        public static Boolean IsParameterAvailable(DeviceRevision deviceRevision, String parameterId)
        {
            if (parameterId.Equals(ParameterIds.FiPipeNewId))
            {
                return deviceRevision.Revision.IsHigherOrEqual("v2.8.825");
            }
            else if (parameterId.Equals(ParameterIds.PwmFrequencyId) ||
                parameterId.Equals(ParameterIds.PwmFillId) ||
                parameterId.Equals(ParameterIds.FiPipeOldId))
            {
                return deviceRevision.Revision.IsLowerThan("v2.8.825");
            }

            else if (parameterId.Equals(ParameterIds.BinaryInputStateId) ||
                parameterId.Equals(ParameterIds.BinaryOutputStateId) ||
                parameterId.Equals(ParameterIds.CurrentLoopValueId))
            {
                return deviceRevision.Revision.IsHigherOrEqual("v2.07.0790");
            }
            else if (parameterId.Equals(ParameterIds.PrefiltrationId))
            {
                return deviceRevision.Revision.IsHigherOrEqual("v3.00.0855");
            }
            else if (parameterId.Equals(ParameterIds.ThresholdEmptyPipeId) ||
                     parameterId.Equals(ParameterIds.BasisEmptyPipeId) ||
                     parameterId.Equals(ParameterIds.QuickEmptyPipeInProgressId) ||
                     parameterId.Equals(ParameterIds.QuickEmptyPipeStateId))
            {
                return deviceRevision.Revision.IsHigherOrEqual("v3.00.0888");
            }
            else if (parameterId.Equals(ParameterIds.PwmFillTestId))
            {
                return deviceRevision.Revision.IsHigherOrEqual("v2.8.802");
            }
            else if (parameterId.Equals(ParameterIds.DeviceLanguageId))
            {
                return deviceRevision.Revision.IsHigherOrEqual("v2.09.0842");
            }
            else if (parameterId.Equals(ParameterIds.AggressiveMeasuringInProgressId) ||
                     parameterId.Equals(ParameterIds.AggressiveMeasuringStateId))
            {
                return deviceRevision.Revision.IsHigherOrEqual("v3.00.0905");
            }

            return true;
        }

        public static EnumerationEntry[] GetPwmOutputModes(DeviceRevision deviceRevision)
        {
            if (!deviceRevision.Revision.IsLowerThan("v2.08.0825"))
            {

                return Enum.GetValues(typeof(Flags.PwmOutputModes))
                        .OfType<Flags.PwmOutputModes>()
                        .Skip(2)
                        .Select(e =>
                            new EnumerationEntry((Int32)e,
                                new ResourceToken("", Enum.GetName(typeof(Flags.PwmOutputModes), (Int32)e))))
                        .ToArray();
            }
            else
            {
                return Enum.GetValues(typeof(Flags.PwmOutputModes))
                        .OfType<Flags.PwmOutputModes>()
                        .Take(2)
                        .Select(e =>
                            new EnumerationEntry((Int32)e,
                                new ResourceToken("", Enum.GetName(typeof(Flags.PwmOutputModes), (Int32)e))))
                        .ToArray();
            }
        }
    }
}
