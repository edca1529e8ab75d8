namespace Brasatra.ModbusDevice.Dtm.Gui.Resources {
    using System;
    
    
    /// <summary>
    ///   Klasa zasobu wyszukiwania wymienionego ci¹gu itp.
    /// </summary>
    // Ta klasa zosta³a automatycznie wygenerowana przez klasê StronglyTypedResourceBuilder
    // przy u¿yciu narzêdzia takiego jak ResGen lub Visual Studio.
    // Aby dodaæ lub usun¹æ element, nale¿y edytowaæ plik TextResources.resx i nastêpnie ponownie uruchomiæ program ResGen
    // z opcj¹ /str lub przebudowaæ projekt programu VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class TextResources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal TextResources() {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Brasatra.ModbusDevice.Dtm.Gui.Resources.TextResources", typeof(TextResources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        /// <summary>
        ///   Wyszukuje zlokalizowany ci¹g znaków podobny do Advanced Parameters.
        /// </summary>
        internal static string AdvancedParameters {
            get {
                return ResourceManager.GetString("AdvancedParameters", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ci¹g znaków podobny do Alarm List.
        /// </summary>
        internal static string AlarmList {
            get {
                return ResourceManager.GetString("AlarmList", resourceCulture);
            }
        }

        /// <summary>
        ///   Wyszukuje zlokalizowany ci¹g znaków podobny do Analog Output.
        /// </summary>
        internal static string AnalogOutput {
            get {
                return ResourceManager.GetString("AnalogOutput", resourceCulture);
            }
        }

        /// <summary>
        ///   Wyszukuje zlokalizowany ci¹g znaków podobny do Archive.
        /// </summary>
        internal static string Archive {
            get {
                return ResourceManager.GetString("Archive", resourceCulture);
            }
        }

        /// <summary>
        ///   Wyszukuje zlokalizowany ci¹g znaków podobny do Basic Parameters.
        /// </summary>
        internal static string BasicParameters {
            get {
                return ResourceManager.GetString("BasicParameters", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ci¹g znaków podobny do Basic Settings.
        /// </summary>
        internal static string BasicSettings {
            get {
                return ResourceManager.GetString("BasicSettings", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ci¹g znaków podobny do Binary InputT.
        /// </summary>
        internal static string BinaryInputTest {
            get {
                return ResourceManager.GetString("BinaryInputTest", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ci¹g znaków podobny do Binary OutputT.
        /// </summary>
        internal static string BinaryOutput {
            get {
                return ResourceManager.GetString("BinaryOutput", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ci¹g znaków podobny do Binary Output 1.
        /// </summary>
        internal static string BinaryOutput1 {
            get {
                return ResourceManager.GetString("BinaryOutput1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ci¹g znaków podobny do Binary Output 2.
        /// </summary>
        internal static string BinaryOutput2 {
            get {
                return ResourceManager.GetString("BinaryOutput2", resourceCulture);
            }
        }

        /// <summary>
        ///   Wyszukuje zlokalizowany ci¹g znaków podobny do Binary output test.
        /// </summary>
        internal static string BinaryOutputsTest {
            get {
                return ResourceManager.GetString("BinaryOutputsTest", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ci¹g znaków podobny do Calibrat.
        /// </summary>
        internal static string Calibrat {
            get {
                return ResourceManager.GetString("Calibrat", resourceCulture);
            }
        }

        /// <summary>
        ///   Wyszukuje zlokalizowany ci¹g znaków podobny do Calibration.
        /// </summary>
        internal static string Calibration {
            get {
                return ResourceManager.GetString("Calibration", resourceCulture);
            }
        }

        /// <summary>
        ///   Wyszukuje zlokalizowany ci¹g znaków podobny do Electronics Calibration.
        /// </summary>
        internal static string CalibrationOfElectronics {
            get {
                return ResourceManager.GetString("CalibrationOfElectronics", resourceCulture);
            }
        }

        /// <summary>
        ///   Wyszukuje zlokalizowany ci¹g znaków podobny do Channel 1.
        /// </summary>
        internal static string Channel1 {
            get {
                return ResourceManager.GetString("Channel1", resourceCulture);
            }
        }

        /// <summary>
        ///   Wyszukuje zlokalizowany ci¹g znaków podobny do Channel 2.
        /// </summary>
        internal static string Channel2 {
            get {
                return ResourceManager.GetString("Channel2", resourceCulture);
            }
        }

        /// <summary>
        ///   Wyszukuje zlokalizowany ci¹g znaków podobny do Chart.
        /// </summary>
        internal static string Chart {
            get {
                return ResourceManager.GetString("Chart", resourceCulture);
            }
        }

        /// <summary>
        ///   Wyszukuje zlokalizowany ci¹g znaków podobny do ChartPage.
        /// </summary>
        internal static string ChartPage {
            get {
                return ResourceManager.GetString("ChartPage", resourceCulture);
            }
        }

        /// <summary>
        ///   Wyszukuje zlokalizowany ci¹g znaków podobny do Clear Device Errors.
        /// </summary>
        internal static string ClearDeviceErrors {
            get {
                return ResourceManager.GetString("ClearDeviceErrors", resourceCulture);
            }
        }

        /// <summary>
        ///   Wyszukuje zlokalizowany ci¹g znaków podobny do Clear Device
        ///Errors.
        /// </summary>
        internal static string ClearDeviceErrors_Slide1_Line1 {
            get {
                return ResourceManager.GetString("ClearDeviceErrors_Slide1_Line1", resourceCulture);
            }
        }

        /// <summary>
        ///   Wyszukuje zlokalizowany ci¹g znaków podobny do Clear Events Archive.
        /// </summary>
        internal static string ClearEventsArchive {
            get {
                return ResourceManager.GetString("ClearEventsArchive", resourceCulture);
            }
        }

        /// <summary>
        ///   Wyszukuje zlokalizowany ci¹g znaków podobny do Clear Measurements Archive.
        /// </summary>
        internal static string ClearMeasurementsArchive {
            get {
                return ResourceManager.GetString("ClearMeasurementsArchive", resourceCulture);
            }
        }

        /// <summary>
        ///   Wyszukuje zlokalizowany ci¹g znaków podobny do Clear User Totalizers.
        /// </summary>
        internal static string ClearUserTotalizers {
            get {
                return ResourceManager.GetString("ClearUserTotalizers", resourceCulture);
            }
        }

        /// <summary>
        ///   Wyszukuje zlokalizowany ci¹g znaków podobny do Clear User
        ///Totalizers.
        /// </summary>
        internal static string ClearUserTotalizers_Slide1_Line1 {
            get {
                return ResourceManager.GetString("ClearUserTotalizers_Slide1_Line1", resourceCulture);
            }
        }

        /// <summary>
        ///   Wyszukuje zlokalizowany ci¹g znaków podobny do Clear User Work Time.
        /// </summary>
        internal static string ClearUserWorkTime {
            get {
                return ResourceManager.GetString("ClearUserWorkTime", resourceCulture);
            }
        }

        /// <summary>
        ///   Wyszukuje zlokalizowany ci¹g znaków podobny do Clear User
        ///Work Time.
        /// </summary>
        internal static string ClearUserWorkTime_Slide1_Line1 {
            get {
                return ResourceManager.GetString("ClearUserWorkTime_Slide1_Line1", resourceCulture);
            }
        }

        /// <summary>
        ///   Wyszukuje zlokalizowany ci¹g znaków podobny do Close.
        /// </summary>
        internal static string Close {
            get {
                return ResourceManager.GetString("Close", resourceCulture);
            }
        }

        /// <summary>
        ///   Wyszukuje zlokalizowany ci¹g znaków podobny do CoilErr.
        /// </summary>
        internal static string CoilErr {
            get {
                return ResourceManager.GetString("CoilErr", resourceCulture);
            }
        }

        /// <summary>
        ///   Wyszukuje zlokalizowany ci¹g znaków podobny do CoilErr.
        /// </summary>
        internal static string CoilError {
            get {
                return ResourceManager.GetString("CoilError", resourceCulture);
            }
        }

        /// <summary>
        ///   Wyszukuje zlokalizowany ci¹g znaków podobny do Current Loop Filter.
        /// </summary>
        internal static string CurrentLoopFilter {
            get {
                return ResourceManager.GetString("CurrentLoopFilter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ci¹g znaków podobny do Current Loop Test.
        /// </summary>
        internal static string CurrentLoopTest {
            get {
                return ResourceManager.GetString("CurrentLoopTest", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ci¹g znaków podobny do Dark.
        /// </summary>
        internal static string Dark {
            get {
                return ResourceManager.GetString("Dark", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ci¹g znaków podobny do Dashboard.
        /// </summary>
        internal static string Dashboard {
            get {
                return ResourceManager.GetString("Dashboard", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ci¹g znaków podobny do Default.
        /// </summary>
        internal static string Default {
            get {
                return ResourceManager.GetString("Default", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ci¹g znaków podobny do Delete Electro Calibration.
        /// </summary>
        internal static string DeleteElectroCalib {
            get {
                return ResourceManager.GetString("DeleteElectroCalib", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ci¹g znaków podobny do Device Identification.
        /// </summary>
        internal static string DeviceIdentification {
            get {
                return ResourceManager.GetString("DeviceIdentification", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ci¹g znaków podobny do Device Specific Status.
        /// </summary>
        internal static string DeviceSpecStatus {
            get {
                return ResourceManager.GetString("DeviceSpecStatus", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ci¹g znaków podobny do Device have been started!.
        /// </summary>
        internal static string DeviceStarted {
            get {
                return ResourceManager.GetString("DeviceStarted", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ci¹g znaków podobny do Device Status.
        /// </summary>
        internal static string DeviceStatus {
            get {
                return ResourceManager.GetString("DeviceStatus", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ci¹g znaków podobny do Diagnostics.
        /// </summary>
        internal static string Diagnostics {
            get {
                return ResourceManager.GetString("Diagnostics", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ci¹g znaków podobny do Do not round.
        /// </summary>
        internal static string DoNotRound {
            get {
                return ResourceManager.GetString("DoNotRound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ci¹g znaków podobny do Dosage.
        /// </summary>
        internal static string Dosage {
            get {
                return ResourceManager.GetString("Dosage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ci¹g znaków podobny do Dosage Parameters.
        /// </summary>
        internal static string DosageParamters {
            get {
                return ResourceManager.GetString("DosageParamters", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ci¹g znaków podobny do Empty.
        /// </summary>
        internal static string Empty {
            get {
                return ResourceManager.GetString("Empty", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ci¹g znaków podobny do EMPTY_PIPE_FAULT.
        /// </summary>
        internal static string EMPTY_PIPE_FAULT {
            get {
                return ResourceManager.GetString("EMPTY_PIPE_FAULT", resourceCulture);
            }
        }

        /// <summary>
        ///   Wyszukuje zlokalizowany ci¹g znaków podobny do Empty Pipe.
        /// </summary>
        internal static string EmptyPipe {
            get {
                return ResourceManager.GetString("EmptyPipe", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ci¹g znaków podobny do Empty pipe detected.
        /// </summary>
        internal static string EmptyPipeDetected {
            get {
                return ResourceManager.GetString("EmptyPipeDetected", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ci¹g znaków podobny do Enable/Disable.
        /// </summary>
        internal static string EnableDisable {
            get {
                return ResourceManager.GetString("EnableDisable", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ci¹g znaków podobny do Enable/Disable diagnostics mode.
        /// </summary>
        internal static string EnableDisableDiagnosticsMode {
            get {
                return ResourceManager.GetString("EnableDisableDiagnosticsMode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ci¹g znaków podobny do End 20mA Calibration.
        /// </summary>
        internal static string End20mACalib {
            get {
                return ResourceManager.GetString("End20mACalib", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ci¹g znaków podobny do End 20mA Measure Calibration.
        /// </summary>
        internal static string End20mAMeasureCalib {
            get {
                return ResourceManager.GetString("End20mAMeasureCalib", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ci¹g znaków podobny do End 4 mA Calibration.
        /// </summary>
        internal static string End4mACalib {
            get {
                return ResourceManager.GetString("End4mACalib", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ci¹g znaków podobny do End 4 mA Measure Calibration.
        /// </summary>
        internal static string End4mAMeasureCalib {
            get {
                return ResourceManager.GetString("End4mAMeasureCalib", resourceCulture);
            }
        }

        /// <summary>
        ///   Wyszukuje zlokalizowany ci¹g znaków podobny do End Electro Calibration.
        /// </summary>
        internal static string EndElectroCalib {
            get {
                return ResourceManager.GetString("EndElectroCalib", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ci¹g znaków podobny do End Zero Calibration.
        /// </summary>
        internal static string EndZeroCalib {
            get {
                return ResourceManager.GetString("EndZeroCalib", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ci¹g znaków podobny do English.
        /// </summary>
        internal static string English {
            get {
                return ResourceManager.GetString("English", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ci¹g znaków podobny do Front End Error.
        /// </summary>
        internal static string ErrorFe {
            get {
                return ResourceManager.GetString("ErrorFe", resourceCulture);
            }
        }

        /// <summary>
        ///   Wyszukuje zlokalizowany ci¹g znaków podobny do Memory Error.
        /// </summary>
        internal static string ErrorMem {
            get {
                return ResourceManager.GetString("ErrorMem", resourceCulture);
            }
        }

        /// <summary>
        ///   Wyszukuje zlokalizowany ci¹g znaków podobny do Sensor Error.
        /// </summary>
        internal static string ErrorSen {
            get {
                return ResourceManager.GetString("ErrorSen", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ci¹g znaków podobny do Event Archive Window.
        /// </summary>
        internal static string EventArchiveWindow {
            get {
                return ResourceManager.GetString("EventArchiveWindow", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ci¹g znaków podobny do Events Archive.
        /// </summary>
        internal static string EventsArchive {
            get {
                return ResourceManager.GetString("EventsArchive", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ci¹g znaków podobny do Execute.
        /// </summary>
        internal static string Execute {
            get {
                return ResourceManager.GetString("Execute", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ci¹g znaków podobny do ExportData.
        /// </summary>
        internal static string ExportData {
            get {
                return ResourceManager.GetString("ExportData", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ci¹g znaków podobny do Factory.
        /// </summary>
        internal static string Factory {
            get {
                return ResourceManager.GetString("Factory", resourceCulture);
            }
        }

        /// <summary>
        ///   Wyszukuje zlokalizowany ci¹g znaków podobny do Filters.
        /// </summary>
        internal static string Filters {
            get {
                return ResourceManager.GetString("Filters", resourceCulture);
            }
        }

        /// <summary>
        ///   Wyszukuje zlokalizowany ci¹g znaków podobny do FLASH_ERROR.
        /// </summary>
        internal static string FLASH_ERROR {
            get {
                return ResourceManager.GetString("FLASH_ERROR", resourceCulture);
            }
        }

        /// <summary>
        ///   Wyszukuje zlokalizowany ci¹g znaków podobny do Flash Error.
        /// </summary>
        internal static string FlashError {
            get {
                return ResourceManager.GetString("FlashError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ci¹g znaków podobny do Flow Test.
        /// </summary>
        internal static string FlowTest {
            get {
                return ResourceManager.GetString("FlowTest", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ci¹g znaków podobny do Front End Error.
        /// </summary>
        internal static string FrontEndError {
            get {
                return ResourceManager.GetString("FrontEndError", resourceCulture);
            }
        }

        /// <summary>
        ///   Wyszukuje zlokalizowany ci¹g znaków podobny do Functions.
        /// </summary>
        internal static string Functions {
            get {
                return ResourceManager.GetString("Functions", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ci¹g znaków podobny do Gauge Precision.
        /// </summary>
        internal static string GaugePrecision {
            get {
                return ResourceManager.GetString("GaugePrecision", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ci¹g znaków podobny do Historical.
        /// </summary>
        internal static string Historical {
            get {
                return ResourceManager.GetString("Historical", resourceCulture);
            }
        }

        /// <summary>
        ///   Wyszukuje zlokalizowany ci¹g znaków podobny do INCOMPLETE_FILLED_PIPE.
        /// </summary>
        internal static string INCOMPLETE_FILLED_PIPE {
            get {
                return ResourceManager.GetString("INCOMPLETE_FILLED_PIPE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ci¹g znaków podobny do Input 1.
        /// </summary>
        internal static string Input1 {
            get {
                return ResourceManager.GetString("Input1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ci¹g znaków podobny do Input Configuration.
        /// </summary>
        internal static string InputConfig {
            get {
                return ResourceManager.GetString("InputConfig", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ci¹g znaków podobny do Lcd Filter.
        /// </summary>
        internal static string LcdFilter {
            get {
                return ResourceManager.GetString("LcdFilter", resourceCulture);
            }
        }

        /// <summary>
        ///   Wyszukuje zlokalizowany ci¹g znaków podobny do Lcd Test.
        /// </summary>
        internal static string LcdTest {
            get {
                return ResourceManager.GetString("LcdTest", resourceCulture);
            }
        }

        /// <summary>
        ///   Wyszukuje zlokalizowany ci¹g znaków podobny do Light.
        /// </summary>
        internal static string Light {
            get {
                return ResourceManager.GetString("Light", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ci¹g znaków podobny do Login.
        /// </summary>
        internal static string Login {
            get {
                return ResourceManager.GetString("Login", resourceCulture);
            }
        }

        /// <summary>
        ///   Wyszukuje zlokalizowany ci¹g znaków podobny do Low Flow.
        /// </summary>
        internal static string LowFlow {
            get {
                return ResourceManager.GetString("LowFlow", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ci¹g znaków podobny do Low flow detected.
        /// </summary>
        internal static string LowFlowDetected {
            get {
                return ResourceManager.GetString("LowFlowDetected", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ci¹g znaków podobny do Maximum Flow Limit is Exceeded.
        /// </summary>
        internal static string MaxFlowLimitExceeded {
            get {
                return ResourceManager.GetString("MaxFlowLimitExceeded", resourceCulture);
            }
        }

        /// <summary>
        ///   Wyszukuje zlokalizowany ci¹g znaków podobny do Maximum Speed Limit is Exceeded.
        /// </summary>
        internal static string MaxSpeedLimitExceeded {
            get {
                return ResourceManager.GetString("MaxSpeedLimitExceeded", resourceCulture);
            }
        }

        /// <summary>
        ///   Wyszukuje zlokalizowany ci¹g znaków podobny do Maximum Total M Limit is Exceeded.
        /// </summary>
        internal static string MaxTotalMLimitExceeded {
            get {
                return ResourceManager.GetString("MaxTotalMLimitExceeded", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ci¹g znaków podobny do Maximum Total P Limit is Exceeded.
        /// </summary>
        internal static string MaxTotalPLimitExceeded {
            get {
                return ResourceManager.GetString("MaxTotalPLimitExceeded", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ci¹g znaków podobny do MEASUREMENT_BOARD_ERROR.
        /// </summary>
        internal static string MEASUREMENT_BOARD_ERROR {
            get {
                return ResourceManager.GetString("MEASUREMENT_BOARD_ERROR", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ci¹g znaków podobny do Measurement Archive.
        /// </summary>
        internal static string MeasurementArchive {
            get {
                return ResourceManager.GetString("MeasurementArchive", resourceCulture);
            }
        }

        /// <summary>
        ///   Wyszukuje zlokalizowany ci¹g znaków podobny do Measurement Archive Window.
        /// </summary>
        internal static string MeasurementArchiveWindow {
            get {
                return ResourceManager.GetString("MeasurementArchiveWindow", resourceCulture);
            }
        }

        /// <summary>
        ///   Wyszukuje zlokalizowany ci¹g znaków podobny do Measurements Archive.
        /// </summary>
        internal static string MeasurementsArchive {
            get {
                return ResourceManager.GetString("MeasurementsArchive", resourceCulture);
            }
        }

        /// <summary>
        ///   Wyszukuje zlokalizowany ci¹g znaków podobny do Memory Error.
        /// </summary>
        internal static string MemoryError {
            get {
                return ResourceManager.GetString("MemoryError", resourceCulture);
            }
        }

        /// <summary>
        ///   Wyszukuje zlokalizowany ci¹g znaków podobny do &lt;&lt; Menu.
        /// </summary>
        internal static string menuLine {
            get {
                return ResourceManager.GetString("menuLine", resourceCulture);
            }
        }

        /// <summary>
        ///   Wyszukuje zlokalizowany ci¹g znaków podobny do Minimal Flow Limit is Exceeded.
        /// </summary>
        internal static string MinFlowLimitExceeded {
            get {
                return ResourceManager.GetString("MinFlowLimitExceeded", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ci¹g znaków podobny do Minimum Speed Limit is Exceeded.
        /// </summary>
        internal static string MinSpeedLimitExceeded {
            get {
                return ResourceManager.GetString("MinSpeedLimitExceeded", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ci¹g znaków podobny do Modbus.
        /// </summary>
        internal static string Modbus {
            get {
                return ResourceManager.GetString("Modbus", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ci¹g znaków podobny do Modbus Filter.
        /// </summary>
        internal static string ModbusFilter {
            get {
                return ResourceManager.GetString("ModbusFilter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ci¹g znaków podobny do New Calibration Coefficients.
        /// </summary>
        internal static string NewCalibrationCoefficients {
            get {
                return ResourceManager.GetString("NewCalibrationCoefficients", resourceCulture);
            }
        }

        /// <summary>
        ///   Wyszukuje zlokalizowany ci¹g znaków podobny do Not Fill Pipe Detected.
        /// </summary>
        internal static string NotFillPipeDetected {
            get {
                return ResourceManager.GetString("NotFillPipeDetected", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ci¹g znaków podobny do Not Full Pipe Detected.
        /// </summary>
        internal static string NotFullPipe {
            get {
                return ResourceManager.GetString("NotFullPipe", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ci¹g znaków podobny do OK.
        /// </summary>
        internal static string OK {
            get {
                return ResourceManager.GetString("OK", resourceCulture);
            }
        }

        /// <summary>
        ///   Wyszukuje zlokalizowany ci¹g znaków podobny do Output 1.
        /// </summary>
        internal static string Output1 {
            get {
                return ResourceManager.GetString("Output1", resourceCulture);
            }
        }

        /// <summary>
        ///   Wyszukuje zlokalizowany ci¹g znaków podobny do Output 2.
        /// </summary>
        internal static string Output2 {
            get {
                return ResourceManager.GetString("Output2", resourceCulture);
            }
        }

        /// <summary>
        ///   Wyszukuje zlokalizowany ci¹g znaków podobny do Output Calibration.
        /// </summary>
        internal static string OutputCalibration {
            get {
                return ResourceManager.GetString("OutputCalibration", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ci¹g znaków podobny do Page 1.
        /// </summary>
        internal static string Page1 {
            get {
                return ResourceManager.GetString("Page1", resourceCulture);
            }
        }

        /// <summary>
        ///   Wyszukuje zlokalizowany ci¹g znaków podobny do Page 2.
        /// </summary>
        internal static string Page2 {
            get {
                return ResourceManager.GetString("Page2", resourceCulture);
            }
        }

        /// <summary>
        ///   Wyszukuje zlokalizowany ci¹g znaków podobny do Pages.
        /// </summary>
        internal static string Pages {
            get {
                return ResourceManager.GetString("Pages", resourceCulture);
            }
        }

        /// <summary>
        ///   Wyszukuje zlokalizowany ci¹g znaków podobny do Parameters.
        /// </summary>
        internal static string ParametersHeader {
            get {
                return ResourceManager.GetString("ParametersHeader", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ci¹g znaków podobny do Polish.
        /// </summary>
        internal static string Polish {
            get {
                return ResourceManager.GetString("Polish", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ci¹g znaków podobny do Preferences.
        /// </summary>
        internal static string Preferences {
            get {
                return ResourceManager.GetString("Preferences", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ci¹g znaków podobny do Prefiltration.
        /// </summary>
        internal static string Prefiltration {
            get {
                return ResourceManager.GetString("Prefiltration", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ci¹g znaków podobny do Process Variables.
        /// </summary>
        internal static string ProcessVariables {
            get {
                return ResourceManager.GetString("ProcessVariables", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ci¹g znaków podobny do Pulse Output.
        /// </summary>
        internal static string PulseOutput {
            get {
                return ResourceManager.GetString("PulseOutput", resourceCulture);
            }
        }

        /// <summary>
        ///   Wyszukuje zlokalizowany ci¹g znaków podobny do Pulse Output Test.
        /// </summary>
        internal static string PulseOutputTest {
            get {
                return ResourceManager.GetString("PulseOutputTest", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ci¹g znaków podobny do Pwm Filter.
        /// </summary>
        internal static string PwmFilter {
            get {
                return ResourceManager.GetString("PwmFilter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ci¹g znaków podobny do Reload Dosing.
        /// </summary>
        internal static string ReloadDosing {
            get {
                return ResourceManager.GetString("ReloadDosing", resourceCulture);
            }
        }

        /// <summary>
        ///   Wyszukuje zlokalizowany ci¹g znaków podobny do Reset.
        /// </summary>
        internal static string Reset {
            get {
                return ResourceManager.GetString("Reset", resourceCulture);
            }
        }

        /// <summary>
        ///   Wyszukuje zlokalizowany ci¹g znaków podobny do Save Electro Calibration.
        /// </summary>
        internal static string SaveElectroCalib {
            get {
                return ResourceManager.GetString("SaveElectroCalib", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ci¹g znaków podobny do Save Zero Calibration.
        /// </summary>
        internal static string SaveZeroCalib {
            get {
                return ResourceManager.GetString("SaveZeroCalib", resourceCulture);
            }
        }

        /// <summary>
        ///   Wyszukuje zlokalizowany ci¹g znaków podobny do SENSOR_COIL_ERROR.
        /// </summary>
        internal static string SENSOR_COIL_ERROR {
            get {
                return ResourceManager.GetString("SENSOR_COIL_ERROR", resourceCulture);
            }
        }

        /// <summary>
        ///   Wyszukuje zlokalizowany ci¹g znaków podobny do SENSOR_ERROR.
        /// </summary>
        internal static string SENSOR_ERROR {
            get {
                return ResourceManager.GetString("SENSOR_ERROR", resourceCulture);
            }
        }

        /// <summary>
        ///   Wyszukuje zlokalizowany ci¹g znaków podobny do Sensor Calibration.
        /// </summary>
        internal static string SensorCalibration {
            get {
                return ResourceManager.GetString("SensorCalibration", resourceCulture);
            }
        }

        /// <summary>
        ///   Wyszukuje zlokalizowany ci¹g znaków podobny do Sensor Coil Error.
        /// </summary>
        internal static string SensorCoilError {
            get {
                return ResourceManager.GetString("SensorCoilError", resourceCulture);
            }
        }
       
        /// <summary>
        ///   Wyszukuje zlokalizowany ci¹g znaków podobny do Sensor Error.
        /// </summary>
        internal static string SensorError {
            get {
                return ResourceManager.GetString("SensorError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ci¹g znaków podobny do Set Default.
        /// </summary>
        internal static string SetDefault {
            get {
                return ResourceManager.GetString("SetDefault", resourceCulture);
            }
        }

        /// <summary>
        ///   Wyszukuje zlokalizowany ci¹g znaków podobny do Set Default Parameters.
        /// </summary>
        internal static string SetDefaultParameters {
            get {
                return ResourceManager.GetString("SetDefaultParameters", resourceCulture);
            }
        }

        /// <summary>
        ///   Wyszukuje zlokalizowany ci¹g znaków podobny do Set Default
        ///Parameters.
        /// </summary>
        internal static string SetDefaultParameters_Slide1_Line1 {
            get {
                return ResourceManager.GetString("SetDefaultParameters_Slide1_Line1", resourceCulture);
            }
        }

        /// <summary>
        ///   Wyszukuje zlokalizowany ci¹g znaków podobny do Set Factory.
        /// </summary>
        internal static string SetFactory {
            get {
                return ResourceManager.GetString("SetFactory", resourceCulture);
            }
        }

        /// <summary>
        ///   Wyszukuje zlokalizowany ci¹g znaków podobny do Set Factory Parameters.
        /// </summary>
        internal static string SetFactoryParameters {
            get {
                return ResourceManager.GetString("SetFactoryParameters", resourceCulture);
            }
        }

        /// <summary>
        ///   Wyszukuje zlokalizowany ci¹g znaków podobny do Set Factory
        ///Parameters.
        /// </summary>
        internal static string SetFactoryParameters_Slide1_Line1 {
            get {
                return ResourceManager.GetString("SetFactoryParameters_Slide1_Line1", resourceCulture);
            }
        }
      
        /// <summary>
        ///   Wyszukuje zlokalizowany ci¹g znaków podobny do Significant Figures.
        /// </summary>
        internal static string SignificantFigures {
            get {
                return ResourceManager.GetString("SignificantFigures", resourceCulture);
            }
        }

        /// <summary>
        ///   Wyszukuje zlokalizowany ci¹g znaków podobny do Start.
        /// </summary>
        internal static string Start {
            get {
                return ResourceManager.GetString("Start", resourceCulture);
            }
        }

        /// <summary>
        ///   Wyszukuje zlokalizowany ci¹g znaków podobny do Start 20mA Calibration.
        /// </summary>
        internal static string Start20mACalib {
            get {
                return ResourceManager.GetString("Start20mACalib", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ci¹g znaków podobny do Start 20mA Measure Calibration.
        /// </summary>
        internal static string Start20mAMeasureCalib {
            get {
                return ResourceManager.GetString("Start20mAMeasureCalib", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ci¹g znaków podobny do Start 4 mA Calibration.
        /// </summary>
        internal static string Start4mACalib {
            get {
                return ResourceManager.GetString("Start4mACalib", resourceCulture);
            }
        }

        /// <summary>
        ///   Wyszukuje zlokalizowany ci¹g znaków podobny do Start 4mA Measure Calibration.
        /// </summary>
        internal static string Start4mAMeasureCalib {
            get {
                return ResourceManager.GetString("Start4mAMeasureCalib", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ci¹g znaków podobny do Start Dosing.
        /// </summary>
        internal static string StartDosing {
            get {
                return ResourceManager.GetString("StartDosing", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ci¹g znaków podobny do Start Electro Calibration.
        /// </summary>
        internal static string StartElectroCalib {
            get {
                return ResourceManager.GetString("StartElectroCalib", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ci¹g znaków podobny do Start Zero Calibration.
        /// </summary>
        internal static string StartZeroCalib {
            get {
                return ResourceManager.GetString("StartZeroCalib", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ci¹g znaków podobny do Status OK.
        /// </summary>
        internal static string StatusOk {
            get {
                return ResourceManager.GetString("StatusOk", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ci¹g znaków podobny do Stop Dosing.
        /// </summary>
        internal static string StopDosing {
            get {
                return ResourceManager.GetString("StopDosing", resourceCulture);
            }
        }

        /// <summary>
        ///   Wyszukuje zlokalizowany ci¹g znaków podobny do Text Size.
        /// </summary>
        internal static string TextSize {
            get {
                return ResourceManager.GetString("TextSize", resourceCulture);
            }
        }

        /// <summary>
        ///   Wyszukuje zlokalizowany ci¹g znaków podobny do Unfilled.
        /// </summary>
        internal static string Unfilled {
            get {
                return ResourceManager.GetString("Unfilled", resourceCulture);
            }
        }

        /// <summary>
        ///   Wyszukuje zlokalizowany ci¹g znaków podobny do User Changes.
        /// </summary>
        internal static string UserChanges {
            get {
                return ResourceManager.GetString("UserChanges", resourceCulture);
            }
        }

        /// <summary>
        ///   Wyszukuje zlokalizowany ci¹g znaków podobny do User Changes Logs.
        /// </summary>
        internal static string UserChangesLogs {
            get {
                return ResourceManager.GetString("UserChangesLogs", resourceCulture);
            }
        }

        /// <summary>
        ///   Wyszukuje zlokalizowany ci¹g znaków podobny do User Counters Cleared.
        /// </summary>
        internal static string UserCountersCleared {
            get {
                return ResourceManager.GetString("UserCountersCleared", resourceCulture);
            }
        }
    
        /// <summary>
        ///   Wyszukuje zlokalizowany ci¹g znaków podobny do {0} is not a valid number..
        /// </summary>
        internal static string Validation_InvalidStringValue {
            get {
                return ResourceManager.GetString("Validation_InvalidStringValue", resourceCulture);
            }
        }

        /// <summary>
        ///   Wyszukuje zlokalizowany ci¹g znaków podobny do Value Precision.
        /// </summary>
        internal static string ValuePrecision {
            get {
                return ResourceManager.GetString("ValuePrecision", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ci¹g znaków podobny do Value Size.
        /// </summary>
        internal static string ValueSize {
            get {
                return ResourceManager.GetString("ValueSize", resourceCulture);
            }
        }

        /// <summary>
        ///   Wyszukuje zlokalizowany ci¹g znaków podobny do Zoom in.
        /// </summary>
        internal static string ZoomIn {
            get {
                return ResourceManager.GetString("ZoomIn", resourceCulture);
            }
        }

        /// <summary>
        ///   Wyszukuje zlokalizowany ci¹g znaków podobny do Zoom out.
        /// </summary>
        internal static string ZoomOut {
            get {
                return ResourceManager.GetString("ZoomOut", resourceCulture);
            }
        }
    }
}
