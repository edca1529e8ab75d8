// Stand-in for the FDT 2.0 frame audit-trail type ParameterDescription, written from the product's calls.
using System.Runtime.Serialization;

namespace Fdt.Frame.AuditTrail
{
    /// <summary>
    /// Describes a changed parameter for the audit trail of the frame.
    /// </summary>
    [DataContract]
    public class ParameterDescription
    {
        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        /// <param name="identifier">The parameter id.</param>
        /// <param name="value">The value as text.</param>
        /// <param name="unit">The unit.</param>
        public ParameterDescription(string identifier, string value, string unit)
        {
            Identifier = identifier;
            Value = value;
            Unit = unit;
        }

        /// <summary>Gets or sets the parameter id.</summary>
        [DataMember]
        public string Identifier { get; set; }

        /// <summary>Gets or sets the value as text.</summary>
        [DataMember]
        public string Value { get; set; }

        /// <summary>Gets or sets the unit.</summary>
        [DataMember]
        public string Unit { get; set; }

        /// <summary>Gets or sets the descriptor (label).</summary>
        [DataMember]
        public string Descriptor { get; set; }
    }
}
