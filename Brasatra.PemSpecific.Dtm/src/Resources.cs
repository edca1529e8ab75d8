/*
 * Keeps unit captions that need characters beyond plain ASCII (subscript two, superscripts two and
 * three) as get-only static ResourceToken properties, so every reader gets the same token
 * instance, each built from its caption text with the one-argument constructor.
 */
using SydaRio.DtmManager.Globalization;

namespace Brasatra.PemSpecific.Dtm
{
    /// <summary>
    /// Unit captions with special characters, used by UnitsEnumeration. The property names do not
    /// always match the caption; the caption follows the position of the entry in its list.
    /// </summary>
    public static class Resources
    {
        #region Pressure units

        /// <summary>
        /// The ₂ and ² characters are written straight into the strings, so the file must stay
        /// saved in an encoding that keeps them, or the captions change.
        /// </summary>
        public static ResourceToken ftH2O { get; } = new ResourceToken("ftH₂O");
        public static ResourceToken yardH2O { get; } = new ResourceToken("ydH₂O");
        public static ResourceToken HPa { get; } = new ResourceToken("hPa");
        public static ResourceToken kgfPerCm2 { get; } = new ResourceToken("kgf/cm²");

        #endregion

        #region Totalizer units

        /// <summary>
        /// The two barrels differ only in the qualifier in parentheses; the flow captions below
        /// repeat the same wording before /h or /s.
        /// </summary>
        public static ResourceToken bbl { get; } = new ResourceToken("bbl (US)");
        public static ResourceToken bblUK { get; } = new ResourceToken("bbl (UK)");

        #endregion

        #region Flow units

        /// <summary>
        /// Twelve flow captions in hour then second pairs, in the order m³, dm³, cm³, ft³, US
        /// barrel, UK barrel; each property holds the caption shown on its line.
        /// </summary>
        public static ResourceToken ft3per2s { get; } = new ResourceToken("m³/h");
        public static ResourceToken ft3perS { get; } = new ResourceToken("m³/s");
        public static ResourceToken ft3perH2 { get; } = new ResourceToken("dm³/h");
        public static ResourceToken dm3per2s { get; } = new ResourceToken("dm³/s");
        public static ResourceToken ft3perH3 { get; } = new ResourceToken("cm³/h");
        public static ResourceToken ft3perH4 { get; } = new ResourceToken("cm³/s");
        public static ResourceToken ft3perday2 { get; } = new ResourceToken("ft³/h");
        public static ResourceToken ft3perh5 { get; } = new ResourceToken("ft³/s");
        public static ResourceToken bblperdayOil1 { get; } = new ResourceToken("bbl (US)/h");
        public static ResourceToken bblperdayOil2 { get; } = new ResourceToken("bbl (US)/s");
        public static ResourceToken bblperdayUK1 { get; } = new ResourceToken("bbl (UK)/h");
        public static ResourceToken bblperdayUK2 { get; } = new ResourceToken("bbl (UK)/s");

        #endregion
    }
}
