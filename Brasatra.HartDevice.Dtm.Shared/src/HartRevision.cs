using System.Globalization;
using System.Runtime.Serialization;

namespace Brasatra.HartDevice.Dtm.Shared
{
    /// <summary>
    /// The hart revision class
    /// </summary>
    [DataContract]
    public class HartRevision
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="HartRevision"/> class.
        /// </summary>
        /// <param name="revision">The revision.</param>
        public HartRevision(int revision)
        {
            Revision = revision;
            // The CPU revisions start at 0.0. GetDeviceLabel treats 0.0 as meaning no CPU revision
            // is known.
            DeviceCpuSoftRevision = new Revision(0,0);
            DeviceCpuHardRevision = new Revision(0, 0);
        }

        /// <summary>
        /// Gets or sets the revision.
        /// </summary>
        /// <value>
        /// The revision.
        /// </value>
        [DataMember]
        public int Revision { get; set; }

        /// <summary>
        /// Gets or sets the device cpu soft revision.
        /// </summary>
        /// <value>
        /// The device cpu soft revision.
        /// </value>
        [DataMember]
        public Revision DeviceCpuSoftRevision { get; set; }

        /// <summary>
        /// Gets or sets the device cpu hard revision.
        /// </summary>
        /// <value>
        /// The device cpu hard revision.
        /// </value>
        [DataMember]
        public Revision DeviceCpuHardRevision { get; set; }

        /// <summary>
        /// Gets or sets the device hard revision.
        /// </summary>
        /// <value>
        /// The device hard revision.
        /// </value>
        [DataMember]
        public uint DeviceHardRevision { get; set; }

        /// <summary>
        /// Gets or sets the device soft revision.
        /// </summary>
        /// <value>
        /// The device soft revision.
        /// </value>
        [DataMember]
        public uint DeviceSoftRevision { get; set; }

        /// <summary>
        /// Determines whether this instance is hart7.
        /// </summary>
        /// <returns>
        /// true if this instance is hart7; otherwise, false.
        /// </returns>
        public bool IsHart7()
        {
            return Revision == Constants.Hart7;
        }

        /// <summary>
        /// Gets the device label.
        /// </summary>
        /// <returns>The device label</returns>
        public string GetDeviceLabel()
        {
            // The hardware revision is formatted with one decimal place using the default thread
            // UI culture, so the separator depends on that culture; for example, 3 gives "H:3.0 |
            // S:5".
            string label = string.Format(
                "H:{0} | S:{1}",
                this.DeviceHardRevision.ToString("F1", CultureInfo.DefaultThreadCurrentUICulture),
                this.DeviceSoftRevision);

            // The CPU part is added only when the CPU software revision differs from 0.0.
            if (this.DeviceCpuSoftRevision != new Revision(0,0))
            {
                label +=string.Format(
                    " | CPU:{0}",
                    this.DeviceCpuSoftRevision.ToString());
            }

            return label;
        }

        /// <summary>
        /// Determines whether [is switchable hart7].
        /// </summary>
        /// <returns>true if [ is switchable hart7]; otherwise, false.</returns>
        public bool IsSwitchableHart7()
        {
            // The first rule requires CPU hardware of at least 3.0 and CPU software of at least
            // 3.7.
            Revision requiredHardwareRevision = new Revision(3, 0);
            Revision requiredSoftwareRevision = new Revision(3, 7);

            bool teoSoftRevision = this.DeviceCpuSoftRevision.EquelOrHiger(requiredSoftwareRevision);
            bool teoHardRevision = this.DeviceCpuHardRevision.EquelOrHiger(requiredHardwareRevision);

            bool b1 = teoSoftRevision & teoHardRevision;

            // The second rule requires hardware of at least 2.1 and software of at least 2.3.
            // Meeting either rule is enough; the !b1 does not change the result of the final OR.
            Revision requiredHardwareRevision2 = new Revision(2, 1);
            Revision requiredSoftwareRevision2 = new Revision(2, 3);

            bool teoSoftRevision2 = this.DeviceCpuSoftRevision.EquelOrHiger(requiredSoftwareRevision2);
            bool teoHardRevision2 = this.DeviceCpuHardRevision.EquelOrHiger(requiredHardwareRevision2);

            bool b2 = teoSoftRevision2 & teoHardRevision2 & (!b1);
            return (b2 | b1);
        }
    }
}
