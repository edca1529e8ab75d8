namespace Brasatra.MpcSpecific.Dtm
{
    /// <summary>
    /// Parameter ids of the Modbus pressure transmitter. Each text is the name without the "Id"
    /// suffix. The *OfflineId entries are the parameters the offline pages show: the two
    /// coefficient twins exist online and offline and map onto the same device coefficient as
    /// their online twin; the values packed into them exist only offline.
    /// </summary>
    public static class ParameterIds
    {
        #region Process variables (holding registers)

        public const string PercentRangeId = "PercentRange";
        public const string PvId = "Pv";
        public const string Sensor2PressureId = "Sensor2Pressure";
        public const string tvId = "tv";
        public const string SvId = "Sv";
        public const string Sensor2TempId = "Sensor2Temp";
        public const string UserPressureShiftId = "UserPressureShift";
        public const string CurrentLoopId = "CurrentLoop";
        public const string UpperSensorLimitId = "UpperSensorLimit";
        public const string LowerSensorLimitId = "LowerSensorLimit";

        #endregion

        #region Coefficients

        public const string DampingId = "Damping";
        public const string MinSpanId = "MinSpan";
        public const string UpperRangeValueId = "UpperRangeValue";
        public const string LowerRangeValueId = "LowerRangeValue";
        public const string MaxWorkTempId = "MaxWorkTemp";
        public const string MinWorkTempId = "MinWorkTemp";
        public const string AuxilaryCoefficients0Id = "AuxilaryCoefficients0";
        public const string AuxilaryCoefficients1Id = "AuxilaryCoefficients1";
        public const string AuxilaryCoefficients2Id = "AuxilaryCoefficients2";
        public const string AuxilaryCoefficients4Id = "AuxilaryCoefficients4";
        public const string AuxilaryCoefficients5Id = "AuxilaryCoefficients5";
        public const string AuxilaryCoefficients6Id = "AuxilaryCoefficients6";
        public const string AuxilaryCoefficients0OfflineId = "AuxilaryCoefficients0Offline";
        public const string AuxilaryCoefficients6OfflineId = "AuxilaryCoefficients6Offline";

        #endregion

        #region Values packed into the auxiliary coefficients

        // Coefficient 0 (0x80): byte 0 unit, byte 1 transfer function.
        public const string PrimaryVariableUnitId = "PrimaryVariableUnit";
        public const string PrimaryVariableUnitOfflineId = "PrimaryVariableUnitOffline";
        public const string TransferFunctionCodeId = "TransferFunctionCode";

        // Coefficient 1 (0x81): byte 0 address, byte 1 baud rate, byte 2 RS mode (parity).
        public const string AddressId = "Address";
        public const string BaudRatesId = "BaudRates";
        public const string ParityId = "Parity";

        // Coefficient 2 (0x82): byte 0 write protection.
        public const string WriteProtectId = "WriteProtect";

        // Coefficients 4 and 5 (0x88, 0x89): two 16-bit counters each.
        public const string BusCommErrorCounterId = "BusCommErrorCounter";
        public const string SlaveExceptionCounterId = "SlaveExceptionCounter";
        public const string RxModeCounterId = "RxModeCounter";
        public const string CrcRxErrorCounterId = "CrcRxErrorCounter";

        // Coefficient 6 (0x83): byte 3 local operation, byte 2 configuration, byte 1 LCD
        // variables (bit 0 first, bits 1-5 second), byte 0 decimal point.
        public const string LocalOperationId = "LocalOperation";
        public const string ConfigurationId = "Configuration";
        public const string Lcd1VariableId = "Lcd1Variable";
        public const string Lcd2VariableId = "Lcd2Variable";
        public const string DecimalPointId = "DecimalPoint";
        public const string LocalOperationOfflineId = "LocalOperationOffline";
        public const string ConfigurationOfflineId = "ConfigurationOffline";
        public const string Lcd1VariableOfflineId = "Lcd1VariableOffline";
        public const string Lcd2VariableOfflineId = "Lcd2VariableOffline";
        public const string DecimalPointOfflineId = "DecimalPointOffline";

        #endregion

        #region Current loop trim (named by the HART trim popup)

        public const string CurrentLowerTrimPointId = "CurrentLowerTrimPoint";
        public const string CurrentUpperTrimPointId = "CurrentUpperTrimPoint";

        #endregion
    }
}
