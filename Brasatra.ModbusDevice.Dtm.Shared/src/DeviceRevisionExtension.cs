/*
 * Compares revision strings of the form "vA.B.C" by splitting them into integer parts and checking
 * the parts in order, with IsLowerThan as the negation of IsHigherOrEqual.
 */
using System.Linq;

namespace Brasatra.ModbusDevice.Dtm.Shared
{
    public static class DeviceRevisionExtension
    {
        public static bool IsHigherOrEqual(this string thisRevision, string otherRevision)
        {
            var thisParts = thisRevision.GetRevisionParts();
            var otherParts = otherRevision.GetRevisionParts();
            // The first differing part decides; for example "v1.25.7" against "v1.3.0" compares 1
            // with 1, then 25 with 3, so the result is true.
            for (int i = 0; i < 3; i++)
            {
                if (thisParts[i] > otherParts[i]) { return true; }
                if (thisParts[i] < otherParts[i]) { return false; }
            }
            // All three parts equal counts as higher or equal.
            return true;
        }

        public static bool IsLowerThan(this string thisRevision, string otherRevision)
        {
            return !thisRevision.IsHigherOrEqual(otherRevision);
        }

        private static int[] GetRevisionParts(this string revision)
        {
            int[] result;
            if (revision.StartsWith("v"))
            {
                try
                {
                    result = revision.Substring(1).Split('.').Select(int.Parse).ToArray();
                }
                catch
                {
                    // fail to parse 
                    result = new int[] { 0, 0, 0 };
                }
            }
            else
            {
                // Strings without the leading v, like unparseable ones, become 0.0.0.
                return new int[] { 0, 0, 0 };
            }
            return result; ;
        }
    }
}
