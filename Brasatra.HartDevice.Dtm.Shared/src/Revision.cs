/*
 * Represents a revision as major.minor with an optional release part, parses it from dotted text
 * and formats it back. Equality, hashing, CompareTo, EquelOrHiger and all operators look only at
 * major and minor, so release affects only parsing and ToString. A release of zero is treated as
 * absent when printing.
 */
using System;
using System.Runtime.Serialization;


namespace Brasatra.HartDevice.Dtm.Shared
{
    /// <summary>
    /// Revision Type
    /// </summary>
    [DataContract]
    public class Revision : IComparable<Revision>
    {
        private uint major;
        private uint minor;
        private uint release;

        /// <summary>
        /// Release keeps its default 0 here, which ToString treats as absent.
        /// </summary>
        public Revision(uint major, uint minor)
        {
            this.major = major;
            this.minor = minor;
        }

        public Revision(uint major, uint minor, uint release)
        {
            this.major = major;
            this.minor = minor;
            this.release = release;
        }

        public Revision()
        {
            major = 0;
            minor = 0;
            release = 0;
        }

        [DataMember]
        public uint Major
        {
            get { return (major); }
            set { }
        }

        [DataMember]
        public uint Minor
        {
            get { return (minor); }
            set { }
        }

        [DataMember]
        public uint Release
        {
            get { return (release); }
            set { }
        }
        
        /// <summary>
        /// This method creates a revision instance from a formatted string.
        /// </summary>
        /// <param name="value"> A string formatted representation of a 
        /// revision e.g. 1.2.1 .</param>
        public static Revision Parse(string value)
        {
            // A null value throws from Contains before any parsing, and a string without a dot,
            // such as "12", is rejected here.
            if (!value.Contains(".")) { throw new ArgumentException("InvalidRevisionFormatExpectedFormatIsXXX"); }

            string[] revisonArray = value.Split('.');
            
            // Two parts go through Byte.Parse, so each must be 0..255: "1.2" gives 1.2, "1.300"
            // throws OverflowException, and an empty part as in "1." throws FormatException.
            if (revisonArray.Length == 2)
            {
                Byte major = Byte.Parse(revisonArray[0]);
                Byte minor = Byte.Parse(revisonArray[1]);
                return new Revision(major, minor);
            }
            

            // Three parts accept the full uint range, while four or more parts fall through to the
            // throw below.
            if (revisonArray.Length == 3)
            {
                uint major = Convert.ToUInt32(revisonArray[0]);
                uint minor = Convert.ToUInt32(revisonArray[1]);
                uint release = Convert.ToUInt32(revisonArray[2]);
                return new Revision(major, minor, release);
            }
            throw new ArgumentException("InvalidRevisionFormatExpectedFormatIsXXX");
        }

        internal uint[] GetBytes()
        {
            // The order is minor, then major, and release is left out.
            return new uint[2] { minor, major };
        }

        public override string ToString()
        {
            // A zero release is omitted, so parsing "1.2.0" and printing it again gives "1.2".
            if (this.Release == 0)
                return string.Format("{0}.{1}", major, minor);
            else
                return string.Format("{0}.{1}.{2}", major, minor, release);
        }

        public override bool Equals(object obj)
        {
            if (obj is Revision)
            {
                var castObj = obj as Revision;
                // Release is not compared, so 1.2.1 equals 1.2.5, which matches CompareTo and
                // GetHashCode.
                return (this.major == castObj.major && this.minor == castObj.minor);
            }
            return false;
        }

        /// <summary>
        /// Method that check if revision is equal or higher than in parametr
        /// </summary>
        /// <param name="revision">Reference revision</param>
        /// <returns>True if actual revision is equal or higher to seted as parametr revision</returns>
        public bool EquelOrHiger(Revision revision)
        {
            // This gives the same answer as CompareTo(revision) >= 0. Release is ignored, and a
            // null revision throws when its Major is read.
            if (this.Major < revision.Major) { return false; }
            if (this.Major > revision.Major) { return true; }
            if (this.Minor < revision.Minor) { return false; }
            return true;
        }

        public int CompareTo(Revision other)
        {
            // Major decides unless it is equal, and then minor decides. For example, 2.0 against
            // 1.9 gives 1 from major alone, and 1.3 against 1.5 gives -1 from minor.
            return this.major == other.major
                ? this.minor.CompareTo(other.minor)
                : this.major.CompareTo(other.major);
        }

        public override int GetHashCode()
        {
            int hash = -212777248;
            // Only major and minor are mixed in, so revisions that are equal by Equals also share
            // a hash.
            hash = (hash * -1521134295) + this.major.GetHashCode();
            return (hash * -1521134295) + this.minor.GetHashCode();
        }

        public static bool operator ==(Revision a, Revision b)
        {
            // A null operand equals only another null; otherwise CompareTo decides.
            if (ReferenceEquals(a, b)) { return true; }
            if (ReferenceEquals(a, null) || ReferenceEquals(b, null)) { return false; }
            return a.CompareTo(b) == 0;
        }

        public static bool operator !=(Revision a, Revision b)
        {
            return !(a == b);
        }

        /// <summary>
        /// These four operators call CompareTo on a directly, so a null left operand throws
        /// NullReferenceException instead of being ordered.
        /// </summary>
        public static bool operator <=(Revision a, Revision b)
        {
            return a.CompareTo(b) <= 0;
        }

        public static bool operator >=(Revision a, Revision b)
        {
            return a.CompareTo(b) >= 0;
        }

        public static bool operator <(Revision a, Revision b)
        {
            return a.CompareTo(b) < 0;
        }

        public static bool operator >(Revision a, Revision b)
        {
            return a.CompareTo(b) > 0;
        }
    }
}
