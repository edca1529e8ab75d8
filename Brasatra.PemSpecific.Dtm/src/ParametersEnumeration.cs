/*
 * Supplies fixed lookup tables that pair an integer code with a label for each enumerated device
 * parameter, from pipe nominal diameters through Modbus settings and output modes to calibration
 * status. Every table is a static property initialized once when the class is first used, so all
 * callers share the same list instances. In each table the codes run consecutively from 0 in list
 * order, so code n sits at index n. A code is only meaningful within its own table, not across
 * tables. No code here checks codes, so a code past the end of a table simply has no entry.
 */
using SydaRio.DtmManager.Parameter.Types;
using System.Collections.Generic;
using static PemSpecific.Dtm.ExtensionBase;

namespace Brasatra.PemSpecific.Dtm
{
    /// <summary>
    /// Holds no instance state: every table is static and is reached through the type name.
    /// </summary>
    public class ParametersEnumeration
    {
        /// <summary>
        /// The constructor body is empty and there are no instance members for it to set up.
        /// </summary>
        public ParametersEnumeration() { }

        /// <summary>
        /// Twenty-seven metric diameters with codes 0 to 26. The property is get-only, but the List
        /// behind it is mutable, so code that adds or removes entries changes the table for every
        /// other user; only replacing the list itself is prevented.
        /// </summary>
        public static List<EnumerationEntry> FiPipeEntriesOld { get; } = new List<EnumerationEntry>()
         {
             new EnumerationEntry(0, C("DN2.5")),
             new EnumerationEntry(1, C("DN4")),
             new EnumerationEntry(2, C("DN6")),
             new EnumerationEntry(3, C("DN10")),
             new EnumerationEntry(4, C("DN15")),
             new EnumerationEntry(5, C("DN20")),
             new EnumerationEntry(6, C("DN25")),
             new EnumerationEntry(7, C("DN32")),
             new EnumerationEntry(8, C("DN40")),
             new EnumerationEntry(9, C("DN50")),
             new EnumerationEntry(10, C("DN65")),
             new EnumerationEntry(11, C("DN80")),
             new EnumerationEntry(12, C("DN100")),
             new EnumerationEntry(13, C("DN125")),
             new EnumerationEntry(14, C("DN150")),
             new EnumerationEntry(15, C("DN200")),
             new EnumerationEntry(16, C("DN250")),
             new EnumerationEntry(17, C("DN300")),
             new EnumerationEntry(18, C("DN350")),
             new EnumerationEntry(19, C("DN400")),
             new EnumerationEntry(20, C("DN450")),
             new EnumerationEntry(21, C("DN500")),
             new EnumerationEntry(22, C("DN600")),
             new EnumerationEntry(23, C("DN700")),
             new EnumerationEntry(24, C("DN800")),
             new EnumerationEntry(25, C("DN900")),
             new EnumerationEntry(26, C("DN1000"))
         };

        /// <summary>
        /// Repeats the 27 entries of FiPipeEntriesOld with the same codes and labels, then appends
        /// 26 inch-sized entries with codes 27 to 52, for 53 entries in all. A code stored against
        /// the older table therefore resolves to the same label here. For example, code 9 is DN50
        /// in both tables, while code 30 (DN 1/2 [in]) exists only in this one.
        /// </summary>
        public static List<EnumerationEntry> FiPipeEntriesNew { get; } = new List<EnumerationEntry>()
         {
             new EnumerationEntry(0, C("DN2.5")),
             new EnumerationEntry(1, C("DN4")),
             new EnumerationEntry(2, C("DN6")),
             new EnumerationEntry(3, C("DN10")),
             new EnumerationEntry(4, C("DN15")),
             new EnumerationEntry(5, C("DN20")),
             new EnumerationEntry(6, C("DN25")),
             new EnumerationEntry(7, C("DN32")),
             new EnumerationEntry(8, C("DN40")),
             new EnumerationEntry(9, C("DN50")),
             new EnumerationEntry(10, C("DN65")),
             new EnumerationEntry(11, C("DN80")),
             new EnumerationEntry(12, C("DN100")),
             new EnumerationEntry(13, C("DN125")),
             new EnumerationEntry(14, C("DN150")),
             new EnumerationEntry(15, C("DN200")),
             new EnumerationEntry(16, C("DN250")),
             new EnumerationEntry(17, C("DN300")),
             new EnumerationEntry(18, C("DN350")),
             new EnumerationEntry(19, C("DN400")),
             new EnumerationEntry(20, C("DN450")),
             new EnumerationEntry(21, C("DN500")),
             new EnumerationEntry(22, C("DN600")),
             new EnumerationEntry(23, C("DN700")),
             new EnumerationEntry(24, C("DN800")),
             new EnumerationEntry(25, C("DN900")),
             new EnumerationEntry(26, C("DN1000")),

             //New Nominal Diameters
             new EnumerationEntry(27, C("DN 1/8 [in]")),
             new EnumerationEntry(28, C("DN 1/4 [in]")),
             new EnumerationEntry(29, C("DN 3/8 [in]")),
             new EnumerationEntry(30, C("DN 1/2 [in]")),
             new EnumerationEntry(31, C("DN 3/4 [in]")),
             new EnumerationEntry(32, C("DN 1 [in]")),
             new EnumerationEntry(33, C("DN 1 1/4 [in]")),
             new EnumerationEntry(34, C("DN 1 1/2 [in]")),
             new EnumerationEntry(35, C("DN 2 [in]")),
             new EnumerationEntry(36, C("DN 2 1/2 [in]")),
             new EnumerationEntry(37, C("DN 3 [in]")),
             new EnumerationEntry(38, C("DN 4 [in]")),
             new EnumerationEntry(39, C("DN 5 [in]")),
             new EnumerationEntry(40, C("DN 6 [in]")),
             new EnumerationEntry(41, C("DN 8 [in]")),
             new EnumerationEntry(42, C("DN 10 [in]")),
             new EnumerationEntry(43, C("DN 12 [in]")),
             new EnumerationEntry(44, C("DN 14 [in]")),
             new EnumerationEntry(45, C("DN 16 [in]")),
             new EnumerationEntry(46, C("DN 18 [in]")),
             new EnumerationEntry(47, C("DN 20 [in]")),
             new EnumerationEntry(48, C("DN 24 [in]")),
             new EnumerationEntry(49, C("DN 26 [in]")),
             new EnumerationEntry(50, C("DN 28 [in]")),
             new EnumerationEntry(51, C("DN 32 [in]")),
             new EnumerationEntry(52, C("DN 40 [in]"))
         };

        /// <summary>
        /// Uses the same two codes as FilterModes, but code 0 is labelled Averaging rather than
        /// Average. The two tables therefore give different results wherever labels are compared as
        /// text.
        /// </summary>
        public static List<EnumerationEntry> FilterModeForQEntries { get; } = new List<EnumerationEntry>()
         {
             new EnumerationEntry(0, T("Averaging")),
             new EnumerationEntry(1, T("Damping")) 
         };

        /// <summary>
        /// Code 0 is Disabled and 1 is Enabled, so a flag stored as 0 or 1 maps straight onto this
        /// table.
        /// </summary>
        public static List<EnumerationEntry> EnableDisableEntries { get; } = new List<EnumerationEntry>()
         {
             new EnumerationEntry(0, T("Disabled")),
             new EnumerationEntry(1, T("Enabled"))
         };

        public static List<EnumerationEntry> DisplayFormatEntries { get; } = new List<EnumerationEntry>()
         {
             new EnumerationEntry(0, T("Floating")),
             new EnumerationEntry(1, T("Scientific"))
         };

        public static List<EnumerationEntry> DeviceLanguage { get; } = new List<EnumerationEntry>()
         {
             new EnumerationEntry(0, T("English")),
             new EnumerationEntry(1, T("Polish"))
         };

        /// <summary>
        /// Each of the three labels carries its own code in its text; for example, code 1 is
        /// labelled Main_Screens_1. That match holds only while entries keep their current codes.
        /// </summary>
        public static List<EnumerationEntry> MainScreens { get; } = new List<EnumerationEntry>()
         {
             new EnumerationEntry(0, T("Main_Screens_0")),
             new EnumerationEntry(1, T("Main_Screens_1")),
             new EnumerationEntry(2, T("Main_Screens_2"))
         };

        public static List<EnumerationEntry> SensorTypes { get; } = new List<EnumerationEntry>()
         {
             new EnumerationEntry(0, T("active_2_electrodes")),
             new EnumerationEntry(1, T("active_3_electrodes"))
         };

        public static List<EnumerationEntry> CurrentLoopModes { get; } = new List<EnumerationEntry>()
         {
             new EnumerationEntry(0, T("Normal")),
             new EnumerationEntry(1, T("Inverted")),
             new EnumerationEntry(2, T("Abs"))
         };

        /// <summary>
        /// There are four alarm choices with codes 0 to 3, and the highest code, 3, is labelled
        /// LastValue.
        /// </summary>
        public static List<EnumerationEntry> CurrentLoopAlarms { get; } = new List<EnumerationEntry>()
         {
             new EnumerationEntry(0, T("Low")),
             new EnumerationEntry(1, T("Hi")),
             new EnumerationEntry(2, T("User")),
             new EnumerationEntry(3, T("LastValue"))
         };

        public static List<EnumerationEntry> InputModes { get; } = new List<EnumerationEntry>()
         {
             new EnumerationEntry(0, T("Reset")),
             new EnumerationEntry(1, T("Dosing"))
         };

        /// <summary>
        /// The code is the position in this list, not the number shown in the label. Code 2 selects
        /// the entry labelled 19200 and code 5 the one labelled 115200. Because codes are written
        /// out explicitly, adding a rate anywhere but the end would break the rule that code equals
        /// list index unless later entries were renumbered.
        /// </summary>
        public static List<EnumerationEntry> ModbusBaudRates { get; } = new List<EnumerationEntry>()
         {
             new EnumerationEntry(0, C("4800")),
             new EnumerationEntry(1, C("9600")),
             new EnumerationEntry(2, C("19200")),
             new EnumerationEntry(3, C("38400")),
             new EnumerationEntry(4, C("57600")),
             new EnumerationEntry(5, C("115200"))
         };

        /// <summary>
        /// Three framing choices, codes 0 to 2, with NoparTwoStop at code 2.
        /// </summary>
        public static List<EnumerationEntry> ModbusModes { get; } = new List<EnumerationEntry>()
         {
             new EnumerationEntry(0, T("EvenOneStop")),
             new EnumerationEntry(1, T("OddOneStop")),
             new EnumerationEntry(2, T("NoparTwoStop"))
         };

        public static List<EnumerationEntry> ModbusDataFormats { get; } = new List<EnumerationEntry>()
         {
             new EnumerationEntry(0, C("")),
             new EnumerationEntry(1, C("")),
             new EnumerationEntry(2, C("")),
             new EnumerationEntry(3, C(""))
         };

        public static List<EnumerationEntry> PulseOutputModes { get; } = new List<EnumerationEntry>()
         {
             new EnumerationEntry(0, T("Pulse")),
             new EnumerationEntry(1, T("Pwm"))
         };

        /// <summary>
        /// Here Negative is code 0 and Positive is code 1, while PwmOutputModes uses the same two
        /// labels with codes 3 and 2. A label must therefore be looked up in the table that belongs
        /// to the parameter in question.
        /// </summary>
        public static List<EnumerationEntry> Polarity { get; } = new List<EnumerationEntry>()
         {
             new EnumerationEntry(0, T("Negative")),
             new EnumerationEntry(1, T("Positive"))
         };

        /// <summary>
        /// Five modes with codes 0 to 4. Positive (2) and Negative (3) reuse the Polarity labels
        /// under different codes.
        /// </summary>
        public static List<EnumerationEntry> PwmOutputModes { get; } = new List<EnumerationEntry>()
         {
             new EnumerationEntry(0, T("Frequency")),
             new EnumerationEntry(1, T("Percent")),
             new EnumerationEntry(2, T("Positive")),
             new EnumerationEntry(3, T("Negative")),
             new EnumerationEntry(4, T("Modulo"))
         };

        /// <summary>
        /// Thirteen entries with codes 0 to 12. Keeping each code equal to its index, and leaving
        /// stored codes pointing at the same labels, means a new entry goes at the end with code
        /// 13.
        /// </summary>
        public static List<EnumerationEntry> BinaryOutputModes { get; } = new List<EnumerationEntry>()
         {
            new EnumerationEntry(0, T("EmptyPipe")),
             new EnumerationEntry(1, T("LowFlow")),
             new EnumerationEntry(2, T("UnfillPipe")),
             new EnumerationEntry(3, T("AllErrors")),
             new EnumerationEntry(4, T("CoilError")),
             new EnumerationEntry(5, T("CurrentLoopSaturated")),
             new EnumerationEntry(6, T("FlowDirection")),
             new EnumerationEntry(7, T("FlowHigherThan")),
             new EnumerationEntry(8, T("FlowLowerThan")),
             new EnumerationEntry(9, T("TotalizerPExceeded")),
             new EnumerationEntry(10, T("TotalizerMExceeded")),
             new EnumerationEntry(11, T("Dosing")),
             new EnumerationEntry(12, T("PulseDir"))
         };

        /// <summary>
        /// Code 0 is Average and 1 is Damping; FilterModeForQEntries holds the same codes with
        /// different text for code 0.
        /// </summary>
        public static List<EnumerationEntry> FilterModes { get; } = new List<EnumerationEntry>()
         {
             new EnumerationEntry(0, T("Average")),
             new EnumerationEntry(1, T("Damping"))
         };

        /// <summary>
        /// Two modes, 0 Independent and 1 Dependent. The table after it holds three control modes
        /// with codes 0 to 2, ending with Modbus at code 2.
        /// </summary>
        public static List<EnumerationEntry> DosageWorkModes { get; } = new List<EnumerationEntry>()
         {
             new EnumerationEntry(0, T("Independent")),
             new EnumerationEntry(1, T("Dependent"))
         };

        public static List<EnumerationEntry> DosageControlModes { get; } = new List<EnumerationEntry>()
         {
             new EnumerationEntry(0, T("Input")),
             new EnumerationEntry(1, T("Button")),
             new EnumerationEntry(2, T("Modbus"))
         };

        /// <summary>
        /// The labels repeat the codes themselves, so code 0 is shown as 0 and code 1 as 1.
        /// </summary>
        public static List<EnumerationEntry> BinaryStates { get; } = new List<EnumerationEntry>()
         {
             new EnumerationEntry(0, C("0")),
             new EnumerationEntry(1, C("1"))
         };

        /// <summary>
        /// Code 0 is labelled Missing and 1 Done, so a stored value of zero reads as Missing.
        /// </summary>
        public static List<EnumerationEntry> CalibrationStatuses { get; } = new List<EnumerationEntry>()
         {
             new EnumerationEntry(0, T("Missing")),
             new EnumerationEntry(1, T("Done"))
         };
    }
}
