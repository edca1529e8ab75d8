/*
 * Builds the byte payloads for a device's private Modbus functions. Actions such as zeroing or hot
 * reset use function code 104, setting the address uses 102, reading and writing coefficients use
 * 100 and 101, and baud rate with parity uses 103. Every builder lays out a frame of device
 * address, function code and data through Frame.Build, then drops the first byte, so each
 * PrivateRequest starts at the function code. Frame is a thin wrapper over a byte array whose
 * first two bytes are read as address and function code.
 */
using SydaRio.DtmManager.Parameter.ParameterAccess;
using Fdt.Communication;
using Fdt.Communication.Modbus;
using Brasatra.MpcSpecific.Dtm.Model;
using Brasatra.MpcSpecific.Dtm.TransactionCreation;
using System;
using System.Linq;

namespace Brasatra.MpcSpecific.Dtm.Commands
{
    public static class Create
    {
        /// <summary>
        /// The four action builders below differ only in the action byte; for example
        /// HotResetCommand(5) yields the payload {104, 0xFF}.
        /// </summary>
        public static ModbusPrivateRequest ZeroingPressureCommand(byte deviceAddress)
        {
            return new ModbusPrivateRequest() { PrivateRequest = BuildAction(deviceAddress, ModbusActions.ZeroingPressure) };
        }

        public static ModbusPrivateRequest SetWriteProtectionCommand(byte deviceAddress)
        {
            return new ModbusPrivateRequest() { PrivateRequest = BuildAction(deviceAddress, ModbusActions.SetWP) };
        }

        public static ModbusPrivateRequest RemoveWriteProtectionCommand(byte deviceAddress)
        {
            return new ModbusPrivateRequest() { PrivateRequest = BuildAction(deviceAddress, ModbusActions.RemoveWP) };
        }

        public static ModbusPrivateRequest HotResetCommand(byte deviceAddress)
        {
            return new ModbusPrivateRequest() { PrivateRequest = BuildAction(deviceAddress, ModbusActions.HotReset) };
        }

        /// <summary>
        /// Casts the action to its one-byte value and sends it as the only data byte, so
        /// ZeroingPressure gives {104, 0}. The Skip(1) removes the device address that Frame.Build
        /// placed at index 0.
        /// </summary>
        private static byte[] BuildAction(byte deviceAddress, ModbusActions action)
        {
            byte functionCode = 104;
            byte[] value = { (byte)action };
            byte[] request = Frame.Build(deviceAddress, functionCode, value).Buffer;
            return request.Skip(1).ToArray();
        }

        /// <summary>
        /// Only the low byte of the address is placed in the frame, so device 3 with address 4
        /// gives {100, 4}. No quantity is part of this payload.
        /// </summary>
        private static byte[] BuildModbusReadFrame(byte deviceAddress, byte functionCode, ushort address)
        {
            var prefix = new byte[] { (byte)address };

            byte[] request = Frame.Build(deviceAddress, functionCode, prefix).Buffer;
            return request.Skip(1).ToArray();
        }

        /// <summary>
        /// Appends the value bytes after the one-byte address: address 1 with value {0x10, 0x20}
        /// gives {101, 1, 0x10, 0x20}.
        /// </summary>
        private static byte[] BuildModbusWriteFrame(byte deviceAddress, byte functionCode, ushort address, byte[] value)
        {
            var prefix = new byte[] { (byte)address };

            byte[] request = Frame.Build(deviceAddress, functionCode, prefix.Concat(value).ToArray()).Buffer;
            return request.Skip(1).ToArray();
        }

        /// <summary>
        /// Dispatches to the matching action builder. Any value outside the four named actions,
        /// such as an integer cast to ModbusActions, throws ArgumentException.
        /// </summary>
        public static ModbusPrivateRequest BuildModbusReqestByAction(byte deviceAddress, ModbusActions action)
        {
            switch (action)
            {
                case ModbusActions.ZeroingPressure:
                   return Create.ZeroingPressureCommand(deviceAddress);
                case ModbusActions.SetWP:
                   return Create.SetWriteProtectionCommand(deviceAddress);
                case ModbusActions.RemoveWP:
                   return Create.RemoveWriteProtectionCommand(deviceAddress);
                case ModbusActions.HotReset:
                   return Create.HotResetCommand(deviceAddress);
                default:
                   throw new ArgumentException("action must be implemented");
            }
        }

        /// <summary>
        /// The payload is the function code followed by the new address, for example {102, 7}. The
        /// current device address is only used to build the frame and is then dropped.
        /// </summary>
        public static ModbusPrivateRequest BuildModbusSetAddressRequest(byte deviceAddress, byte newAddress)
        {
            byte functionCode = 102;
            byte[] suffix = { newAddress };
            Frame request = Frame.Build(deviceAddress, functionCode, suffix);
            return new ModbusPrivateRequest() { PrivateRequest = request.Buffer.Skip(1).ToArray() };
        }

        /// <summary>
        /// Address and quantity are kept on the request object, while the frame itself carries only
        /// function code 100 and the low address byte.
        /// </summary>
        public static MpcModbusReadCoefficientRequest BuildModbusReadCoefficientsReqestByType(byte deviceAddress, ushort address, ushort quantity)
		{
            return new MpcModbusReadCoefficientRequest() { Address = address, Quantity = quantity, PrivateRequest = BuildModbusReadFrame(deviceAddress, 100, address) };
        }

        internal static MpcModbusWriteCoefficientRequest BuildModbusWriteCoefficientsReqestByType(byte deviceAddress, ushort address, byte[] value)
        {
            return new MpcModbusWriteCoefficientRequest() { Address = address, PrivateRequest = BuildModbusWriteFrame(deviceAddress, 101, address, value) };
        }

        /// <summary>
        /// Produces {103, baudRateValue, parityValue, 0}. The returned object is a
        /// ModbusPrivateRequest, although the declared type is the more general
        /// ModbusTransactionRequest.
        /// </summary>
        public static ModbusTransactionRequest BuildModbusSetBaudParityRequest(byte deviceAddress, byte baudRateValue, byte parityValue)
        {
            byte functionCode = 103;
            byte[] suffix = { baudRateValue, parityValue, 0 };
            Frame request = Frame.Build(deviceAddress, functionCode, suffix);
            return new ModbusPrivateRequest() { PrivateRequest = request.Buffer.Skip(1).ToArray() };
        }
    }

    /// <summary>
    /// Reads index 0 as the device address and index 1 as the function code. The array is kept by
    /// reference, so changes made through Buffer change the frame.
    /// </summary>
    public class Frame
    {
        private readonly byte[] _frame;

        /// <summary>
        /// Copies length bytes starting at index into a new array before validation; Array.Copy
        /// throws if that range lies outside the source.
        /// </summary>
        public Frame(byte[] frame, int index, int length)
            : this(SubArray(frame, index, length))
        {
        }

        public Frame(byte[] frame)
        {
            // Anything shorter than address plus function code is rejected, so a one-byte array
            // throws ArgumentException.
            if (frame.Length < 2)
            {
                throw new ArgumentException("Invalid frame");
            }

            _frame = frame;
        }

        public byte[] Buffer
        {
            get { return _frame; }
        }

        public byte DeviceAddress
        {
            get { return _frame[0]; }
        }

        public byte FunctionCode
        {
            get { return _frame[1]; }
        }

        /// <summary>
        /// The result length is two plus the data length, with data copied from index 2. An empty
        /// data array gives a two-byte frame, and a null one throws when its Length is read.
        /// </summary>
        public static Frame Build(byte deviceAddress, byte functionCode, byte[] data)
        {
            var frame = new byte[2 + data.Length];
            frame[0] = deviceAddress;
            frame[1] = functionCode;
            data.CopyTo(frame, 2);
            return new Frame(frame);
        }

        private static byte[] SubArray(byte[] frame, int index, int length)
        {
            var result = new byte[length];
            Array.Copy(frame, index, result, 0, length);
            return result;
        }
    }
}
