/*
 * Holds shared constants: two function identifiers marked with ExecutableFunctionId inside a class
 * marked with ExecutableFunctionIdConstants, two protocol GUIDs and three device name strings.
 */
namespace Brasatra.ModbusDevice.Dtm.Shared
{
    using SydaRio.DtmManager.Gui;
    using System;

    [ExecutableFunctionIdConstants]
    public class Constants
    {
        [ExecutableFunctionId]
        public const int OfflineParameterUiFunctionId = 5;

        [ExecutableFunctionId]
        public const int OnlineParameterUiFunctionId = 6;

        public static readonly Guid ModbusSerialProtocolId = new("59629a40-285f-11db-a98b-0800200c9a66");
        public static readonly Guid ModbusTcpProtocolId = new("59629a41-285f-11db-a98b-0800200c9a66");

        public const string Pem1000DeviceName = "PEM-1000";
        public const string Pem500DeviceName = "PEM-0500";
        public const string Mpc3ModbusDeviceName = "Mpc3Modbus";
    }
}
