/*
 * Unit tests pin down how PEM firmware revision strings compare and which device features each
 * revision enables. Comparisons are checked on plain strings and on revisions built from numeric
 * version fields. Parameter availability and the offered PWM output modes are checked through
 * VersionDifferences, which takes a DeviceRevision.
 */
using System.Linq;
using Brasatra.ModbusDevice.Dtm.Shared;
using Brasatra.PemSpecific.Dtm;
using Xunit;

namespace Brasatra.Dtm.Tests
{
    /// <summary>
    /// PEM firmware revisions: comparison rules and the parameters that depend on them.
    /// </summary>
    public class VersionTests
    {
        /// <summary>
        /// Parts compare as numbers, so leading zeros are ignored ("v2.8.825" equals "v2.08.0825")
        /// and "v2.10.0" outranks "v2.9.999". The last two rows fix the results for a string
        /// without the leading "v" and for non-numeric parts.
        /// </summary>
        [Theory]
        [InlineData("v2.8.825", "v2.08.0825", true)]
        [InlineData("v2.8.824", "v2.8.825", false)]
        [InlineData("v2.10.0", "v2.9.999", true)]
        [InlineData("v3.0.1", "v2.99.999", true)]
        [InlineData("v2.9.0", "v3.0.0", false)]
        [InlineData("2.8.825", "v0.0.1", false)]
        [InlineData("vX.Y", "v0.0.0", true)]
        public void RevisionsCompareNumericallyPartByPart(string revision, string other, bool higherOrEqual)
        {
            Assert.Equal(higherOrEqual, revision.IsHigherOrEqual(other));
            // IsLowerThan must be the exact negation of IsHigherOrEqual for every row.
            Assert.Equal(!higherOrEqual, revision.IsLowerThan(other));
        }

        /// <summary>
        /// Version 3.0f with revision 905 must equal "v3.00.0905" and so is not lower, while 2.08f
        /// with 825 must be lower than "v2.09.0842".
        /// </summary>
        [Theory]
        [InlineData(3.0f, 905, "v3.00.0905", false)]
        [InlineData(3.0f, 904, "v3.00.0905", true)]
        [InlineData(2.08f, 825, "v2.09.0842", true)]
        [InlineData(2.07f, 790, "v2.8.825", true)]
        public void RevisionFromTheDeviceVersionNumbersComparesWithTheThresholds(float softwareVersion, int softwareRevision, string threshold, bool lower)
        {
            var revision = new DeviceRevision(2.1f, softwareVersion, softwareRevision, "PEM-1000");

            Assert.Equal(lower, revision.Revision.IsLowerThan(threshold));
        }

        /// <summary>
        /// A null unavailable revision skips the negative check, as for "Q". The FiPipeOld,
        /// PwmFrequency and PwmFill rows cover parameters that disappear in later revisions.
        /// </summary>
        [Theory]
        [InlineData("FiPipeNew", "v2.8.825", "v2.8.824")]
        [InlineData("BinaryInputState", "v2.07.0790", "v2.07.0789")]
        [InlineData("CurrentLoopValue", "v2.07.0790", "v2.06.0999")]
        [InlineData("Prefiltration", "v3.00.0855", "v3.00.0854")]
        [InlineData("ThresholdEmptyPipe", "v3.00.0888", "v3.00.0887")]
        [InlineData("QuickEmptyPipeState", "v3.00.0888", "v2.99.0999")]
        [InlineData("PwmFillTest", "v2.8.802", "v2.8.801")]
        [InlineData("DeviceLanguage", "v2.09.0842", "v2.09.0841")]
        [InlineData("AggressiveMeasuringInProgress", "v3.00.0905", "v3.00.0904")]
        [InlineData("AggressiveMeasuringState", "v3.00.0905", "v3.00.0904")]
        [InlineData("FiPipeOld", "v2.8.824", "v2.8.825")]
        [InlineData("PwmFrequency", "v1.0.0", "v2.8.825")]
        [InlineData("PwmFill", "v2.8.824", "v3.0.0")]
        [InlineData("Q", "v0.0.0", null)]
        public void ParameterIsAvailableOnlyOnTheRevisionsThatHaveIt(string parameterId, string available, string unavailable)
        {
            Assert.True(VersionDifferences.IsParameterAvailable(new DeviceRevision(available, "PEM-1000"), parameterId));
            if (unavailable != null)
            {
                Assert.False(VersionDifferences.IsParameterAvailable(new DeviceRevision(unavailable, "PEM-1000"), parameterId));
            }
        }

        /// <summary>
        /// The mode set switches between v2.08.0824 and v2.08.0825.
        /// </summary>
        [Theory]
        [InlineData("v2.08.0825", "Positive Negative Modulo")]
        [InlineData("v3.00.0905", "Positive Negative Modulo")]
        [InlineData("v2.08.0824", "Frequency Percent")]
        public void PwmOutputModesDependOnTheRevision(string revision, string modes)
        {
            var entries = VersionDifferences.GetPwmOutputModes(new DeviceRevision(revision, "PEM-1000"));

            // Names are joined in the returned order, so entry order is checked as well as
            // membership.
            Assert.Equal(modes, string.Join(" ", entries.Select(e => ((Brasatra.PemSpecific.Dtm.Flags.PwmOutputModes)e.Value).ToString())));
        }
    }
}
