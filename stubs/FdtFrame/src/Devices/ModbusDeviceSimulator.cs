// Stand-in for a Brasatra Modbus device (PEM flow meter / MPC pressure transmitter) on the bus
// behind the frame's communication channel: holds registers, coils, identification objects and MPC
// coefficients loaded from a device file (stubs/FdtFrame/devices/*.txt, format in each file's header)
// and answers each transaction from them; a write changes the stored state.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Fdt;
using Fdt.Communication;
using Fdt.Communication.Modbus;

namespace FdtFrame.Devices
{
    /// <summary>
    /// A simulated Modbus device that answers the transaction requests of a DTM.
    /// </summary>
    public sealed class ModbusDeviceSimulator
    {
        #region Constants

        /// <summary>Modbus exception code: illegal function.</summary>
        internal const byte IllegalFunction = 1;

        /// <summary>Modbus exception code: illegal data address.</summary>
        internal const byte IllegalDataAddress = 2;

        /// <summary>Modbus exception code: illegal data value.</summary>
        internal const byte IllegalDataValue = 3;

        /// <summary>Modbus exception code: server device failure (used for writes under write protection).</summary>
        internal const byte ServerDeviceFailure = 4;

        private const byte ReadCoefficientCode = 100;
        private const byte WriteCoefficientCode = 101;
        private const byte SetAddressCode = 102;
        private const byte SetBaudParityCode = 103;
        private const byte ActionCode = 104;

        private const byte ZeroingPressureAction = 0x00;
        private const byte SetWriteProtectionAction = 0xFD;
        private const byte RemoveWriteProtectionAction = 0xFE;
        private const byte HotResetAction = 0xFF;

        // MPC holding registers used by the zeroing action (Brasatra.MpcSpecific.Dtm MpcMapping: Pv, Sensor2Pressure, UserPressureShift).
        private const int PvRegister = 0x0002;
        private const int PressureRegister = 0x0004;
        private const int ZeroShiftRegister = 0x000C;

        #endregion

        #region Fields

        private readonly object _sync = new object();

        internal readonly Dictionary<int, ushort> Holding = new Dictionary<int, ushort>();
        internal readonly Dictionary<int, bool> Coils = new Dictionary<int, bool>();
        internal readonly Dictionary<int, uint> Coefficients = new Dictionary<int, uint>();
        internal readonly SortedDictionary<int, string> Identification = new SortedDictionary<int, string>();
        internal readonly Dictionary<string, int[]> Links = new Dictionary<string, int[]>(StringComparer.OrdinalIgnoreCase);
        internal readonly Dictionary<string, byte> Settings = new Dictionary<string, byte>(StringComparer.OrdinalIgnoreCase);
        internal readonly List<ArchiveWindow> Archives = new List<ArchiveWindow>();

        #endregion

        #region Construction

        internal ModbusDeviceSimulator()
        {
        }

        /// <summary>
        /// Loads a device from its data file.
        /// </summary>
        /// <param name="path">Path of the device file.</param>
        /// <returns>The device, in the state the file describes.</returns>
        public static ModbusDeviceSimulator Load(string path)
        {
            var device = new ModbusDeviceSimulator();
            ModbusDeviceFileReader.Read(path, device);
            return device;
        }

        #endregion

        #region State inspection

        /// <summary>
        /// Gets the value of a holding register; throws KeyNotFoundException for an address the device does not have.
        /// </summary>
        public ushort GetHoldingRegister(int address)
        {
            lock (_sync)
            {
                return ReadRegister(address) ?? throw new KeyNotFoundException("No holding register " + address);
            }
        }

        /// <summary>
        /// Gets the state of a coil; throws KeyNotFoundException for an address the device does not have.
        /// </summary>
        public bool GetCoil(int address)
        {
            lock (_sync)
            {
                return Coils[address];
            }
        }

        /// <summary>
        /// Gets an MPC coefficient (private function codes 100/101); throws KeyNotFoundException for an unknown address.
        /// </summary>
        public float GetCoefficient(int address)
        {
            lock (_sync)
            {
                return BitConverter.ToSingle(BitConverter.GetBytes(Coefficients[address]), 0);
            }
        }

        /// <summary>
        /// Gets a device identification object (0 vendor ... 6 user application name), or null if the device has none.
        /// </summary>
        public string GetIdentificationObject(int objectId)
        {
            lock (_sync)
            {
                return Identification.TryGetValue(objectId, out var value) ? value : null;
            }
        }

        /// <summary>
        /// Gets a device setting changed by the private function codes: "address" (102), "baudrate" and
        /// "parity" (103), "writeprotect" (104 actions).
        /// </summary>
        public byte GetSetting(string name)
        {
            lock (_sync)
            {
                return ReadSetting(name);
            }
        }

        #endregion

        #region Answer

        /// <summary>
        /// Answers one transaction request as the device does; the response carries the request's Id.
        /// </summary>
        /// <param name="request">The request.</param>
        /// <returns>The matching response, or an exception response.</returns>
        public TransactionResponse Answer(TransactionRequest request)
        {
            if (request == null)
            {
                throw new ArgumentNullException(nameof(request));
            }

            TransactionResponse response;
            lock (_sync)
            {
                response = Dispatch(request);
            }

            response.Id = request.Id;
            return response;
        }

        private TransactionResponse Dispatch(TransactionRequest request)
        {
            switch (request)
            {
                case ModbusReadCoilsRequest r:
                    return ReadCoils(r);
                case ModbusReadHoldingRegistersRequest r:
                    return ReadHoldingRegisters(r);
                case ModbusWriteSingleCoilRequest r:
                    return WriteSingleCoil(r);
                case ModbusWriteSingleRegisterRequest r:
                    return WriteSingleRegister(r);
                case ModbusWriteMultipleCoilsRequest r:
                    return WriteMultipleCoils(r);
                case ModbusWriteMultipleRegistersRequest r:
                    return WriteMultipleRegisters(r);
                case ModbusMaskWriteRegisterRequest r:
                    return MaskWriteRegister(r);
                case ModbusReadDeviceIdentificationRequest r:
                    return ReadDeviceIdentification(r);
                case ModbusPrivateRequest r:
                    return Private(r.PrivateRequest);
                case ModbusReadDiscreteInputsRequest _:
                    // The device has no inputs: FC2 and FC4 are not implemented.
                    return Exception(ModbusServiceEnum.ReadDiscreteInputs, IllegalFunction);
                case ModbusReadInputRegistersRequest _:
                    return Exception(ModbusServiceEnum.ReadInputRegisters, IllegalFunction);
                default:
                    throw new ArgumentException("Not a Modbus request the device stand-in knows: " + request.GetType().FullName, nameof(request));
            }
        }

        private TransactionResponse ReadCoils(ModbusReadCoilsRequest request)
        {
            if (request.Quantity < 1 || request.Quantity > 2000)
            {
                return Exception(ModbusServiceEnum.ReadCoils, IllegalDataValue);
            }

            var values = new BitArray(request.Quantity);
            for (var i = 0; i < request.Quantity; i++)
            {
                if (!Coils.TryGetValue(request.StartAddress + i, out var value))
                {
                    return Exception(ModbusServiceEnum.ReadCoils, IllegalDataAddress);
                }

                values[i] = value;
            }

            return new ModbusReadCoilsResponse { MultipleCoilValues = values };
        }

        private TransactionResponse ReadHoldingRegisters(ModbusReadHoldingRegistersRequest request)
        {
            if (request.Quantity < 1 || request.Quantity > 125)
            {
                return Exception(ModbusServiceEnum.ReadHoldingRegisters, IllegalDataValue);
            }

            var values = new ushort[request.Quantity];
            for (var i = 0; i < request.Quantity; i++)
            {
                var value = ReadRegister(request.StartAddress + i);
                if (value == null)
                {
                    return Exception(ModbusServiceEnum.ReadHoldingRegisters, IllegalDataAddress);
                }

                values[i] = value.Value;
            }

            return new ModbusReadHoldingRegistersResponse { RegisterValues = values };
        }

        private TransactionResponse WriteSingleCoil(ModbusWriteSingleCoilRequest request)
        {
            if (!Coils.ContainsKey(request.OutputAddress))
            {
                return Exception(ModbusServiceEnum.WriteSingleCoil, IllegalDataAddress);
            }

            if (IsWriteProtected)
            {
                return Exception(ModbusServiceEnum.WriteSingleCoil, ServerDeviceFailure);
            }

            Coils[request.OutputAddress] = request.Value;
            return new ModbusWriteSingleCoilResponse { OutputAddress = request.OutputAddress, Value = request.Value };
        }

        private TransactionResponse WriteMultipleCoils(ModbusWriteMultipleCoilsRequest request)
        {
            var values = request.MultipleCoilValues;
            if (values == null || values.Count < 1 || values.Count > 1968)
            {
                return Exception(ModbusServiceEnum.WriteMultipleCoils, IllegalDataValue);
            }

            for (var i = 0; i < values.Count; i++)
            {
                if (!Coils.ContainsKey(request.OutputAddress + i))
                {
                    return Exception(ModbusServiceEnum.WriteMultipleCoils, IllegalDataAddress);
                }
            }

            if (IsWriteProtected)
            {
                return Exception(ModbusServiceEnum.WriteMultipleCoils, ServerDeviceFailure);
            }

            for (var i = 0; i < values.Count; i++)
            {
                Coils[request.OutputAddress + i] = values[i];
            }

            return new ModbusWriteMultipleCoilsResponse { OutputAddress = request.OutputAddress, Quantity = (ushort)values.Count };
        }

        private TransactionResponse WriteSingleRegister(ModbusWriteSingleRegisterRequest request)
        {
            if (!Holding.ContainsKey(request.OutputAddress))
            {
                return Exception(ModbusServiceEnum.WriteSingleRegister, IllegalDataAddress);
            }

            if (IsWriteProtected)
            {
                return Exception(ModbusServiceEnum.WriteSingleRegister, ServerDeviceFailure);
            }

            Holding[request.OutputAddress] = request.SingleRegister;
            return new ModbusWriteSingleRegisterResponse { OutputAddress = request.OutputAddress, RegisterValue = request.SingleRegister };
        }

        private TransactionResponse WriteMultipleRegisters(ModbusWriteMultipleRegistersRequest request)
        {
            var values = request.RegisterValues;
            if (values == null || values.Length < 1 || values.Length > 123)
            {
                return Exception(ModbusServiceEnum.WriteMultipleRegisters, IllegalDataValue);
            }

            // All or nothing: one unknown address rejects the whole write.
            for (var i = 0; i < values.Length; i++)
            {
                if (!Holding.ContainsKey(request.OutputAddress + i))
                {
                    return Exception(ModbusServiceEnum.WriteMultipleRegisters, IllegalDataAddress);
                }
            }

            if (IsWriteProtected)
            {
                return Exception(ModbusServiceEnum.WriteMultipleRegisters, ServerDeviceFailure);
            }

            for (var i = 0; i < values.Length; i++)
            {
                Holding[request.OutputAddress + i] = values[i];
            }

            return new ModbusWriteMultipleRegistersResponse { OutputAddress = request.OutputAddress, Quantity = (ushort)values.Length };
        }

        private TransactionResponse MaskWriteRegister(ModbusMaskWriteRegisterRequest request)
        {
            if (!Holding.TryGetValue(request.ReferenceAddress, out var current))
            {
                return Exception(ModbusServiceEnum.MaskWriteRegister, IllegalDataAddress);
            }

            if (IsWriteProtected)
            {
                return Exception(ModbusServiceEnum.MaskWriteRegister, ServerDeviceFailure);
            }

            // Modbus FC22: result = (current AND andMask) OR (orMask AND NOT andMask).
            Holding[request.ReferenceAddress] = (ushort)((current & request.AndMask) | (request.OrMask & ~request.AndMask));
            return new ModbusMaskWriteRegisterResponse { ReferenceAddress = request.ReferenceAddress };
        }

        private TransactionResponse ReadDeviceIdentification(ModbusReadDeviceIdentificationRequest request)
        {
            var code = request.ReadDeviceIdCode;
            var objectId = request.ObjectId;
            var objects = new FdtList<ModbusIdentificationObject>();

            if (code == 4)
            {
                // Individual access: just the requested object.
                if (!Identification.TryGetValue(objectId, out var text))
                {
                    return Exception(ModbusServiceEnum.ReadDeviceIdentification, IllegalDataAddress);
                }

                objects.Add(CreateIdentificationObject(objectId, text));
            }
            else if (code >= 1 && code <= 3)
            {
                // Stream access: from the requested object to the last one of the category
                // (basic 0-2, regular up to 0x7F, extended up to 0xFF). An object id the device
                // does not have restarts the stream at object 0, as the Modbus specification says.
                var last = code == 1 ? 2 : code == 2 ? 0x7F : 0xFF;
                var first = Identification.ContainsKey(objectId) && objectId <= last ? objectId : 0;
                foreach (var entry in Identification.Where(e => e.Key >= first && e.Key <= last))
                {
                    objects.Add(CreateIdentificationObject(entry.Key, entry.Value));
                }
            }
            else
            {
                return Exception(ModbusServiceEnum.ReadDeviceIdentification, IllegalDataValue);
            }

            return new ModbusReadDeviceIdentificationResponse { ReadDeviceIdCode = code, ModbusIdentificationObjects = objects };
        }

        private static ModbusIdentificationObject CreateIdentificationObject(int objectId, string text)
        {
            return new ModbusIdentificationObject { ObjectId = (byte)objectId, ObjectValue = Encoding.ASCII.GetBytes(text) };
        }

        #endregion

        #region Private function codes (MPC)

        /// <summary>
        /// Answers the MPC private function codes. The request bytes start at the function code (the
        /// DTM strips the device address): 100 [100, addr] read coefficient, 101 [101, addr, b3, b2,
        /// b1, b0] write coefficient, 102 [102, newAddress], 103 [103, baud, parity, 0], 104 [104,
        /// action]. A rejected request is answered as on the wire: [code | 0x80, exception code].
        /// </summary>
        private TransactionResponse Private(byte[] request)
        {
            if (request == null || request.Length < 1)
            {
                return PrivateException(0, IllegalFunction);
            }

            var code = request[0];
            switch (code)
            {
                case ReadCoefficientCode:
                    {
                        if (request.Length < 2)
                        {
                            return PrivateException(code, IllegalDataValue);
                        }

                        if (!Coefficients.TryGetValue(request[1], out var bits))
                        {
                            return PrivateException(code, IllegalDataAddress);
                        }

                        // The value goes big-endian in bytes 2-5, as MpcReadCoefficientResponseMapper reads it.
                        return PrivateResponse(code, request[1], (byte)(bits >> 24), (byte)(bits >> 16), (byte)(bits >> 8), (byte)bits);
                    }

                case WriteCoefficientCode:
                    {
                        if (request.Length < 6)
                        {
                            return PrivateException(code, IllegalDataValue);
                        }

                        if (!Coefficients.ContainsKey(request[1]))
                        {
                            return PrivateException(code, IllegalDataAddress);
                        }

                        if (IsWriteProtected)
                        {
                            return PrivateException(code, ServerDeviceFailure);
                        }

                        Coefficients[request[1]] = ((uint)request[2] << 24) | ((uint)request[3] << 16) | ((uint)request[4] << 8) | request[5];
                        return PrivateResponse(request.Take(6).ToArray());
                    }

                case SetAddressCode:
                    {
                        if (request.Length < 2 || request[1] < 1 || request[1] > 247)
                        {
                            return PrivateException(code, IllegalDataValue);
                        }

                        WriteSetting("address", request[1]);
                        return PrivateResponse(request.Take(2).ToArray());
                    }

                case SetBaudParityCode:
                    {
                        if (request.Length < 3)
                        {
                            return PrivateException(code, IllegalDataValue);
                        }

                        WriteSetting("baudrate", request[1]);
                        WriteSetting("parity", request[2]);
                        return PrivateResponse(request.ToArray());
                    }

                case ActionCode:
                    return Action(request);

                default:
                    return PrivateException(code, IllegalFunction);
            }
        }

        private TransactionResponse Action(byte[] request)
        {
            if (request.Length < 2)
            {
                return PrivateException(ActionCode, IllegalDataValue);
            }

            switch (request[1])
            {
                case ZeroingPressureAction:
                    {
                        // The present pressure becomes the new zero: it moves into the zero shift.
                        if (IsWriteProtected)
                        {
                            return PrivateException(ActionCode, ServerDeviceFailure);
                        }

                        var pressure = ReadFloat(PressureRegister);
                        var shift = ReadFloat(ZeroShiftRegister);
                        if (pressure == null || shift == null)
                        {
                            return PrivateException(ActionCode, IllegalFunction);
                        }

                        WriteFloat(ZeroShiftRegister, shift.Value - pressure.Value);
                        WriteFloat(PressureRegister, 0f);
                        if (ReadFloat(PvRegister) != null)
                        {
                            WriteFloat(PvRegister, 0f);
                        }
                        break;
                    }

                case SetWriteProtectionAction:
                    WriteSetting("writeprotect", 1);
                    break;

                case RemoveWriteProtectionAction:
                    WriteSetting("writeprotect", 0);
                    break;

                case HotResetAction:
                    // A restart keeps the non-volatile state; nothing to change here.
                    break;

                default:
                    return PrivateException(ActionCode, IllegalDataValue);
            }

            return PrivateResponse(request.Take(2).ToArray());
        }

        private static ModbusPrivateResponse PrivateResponse(params byte[] bytes)
        {
            return new ModbusPrivateResponse { PrivateResponse = bytes };
        }

        private static ModbusPrivateResponse PrivateException(byte code, byte exceptionCode)
        {
            return PrivateResponse((byte)(code | 0x80), exceptionCode);
        }

        #endregion

        #region Helpers

        private static ModbusExceptionResponse Exception(ModbusServiceEnum service, byte exceptionCode)
        {
            return new ModbusExceptionResponse { ModbusService = service, ModbusExceptionCode = exceptionCode };
        }

        private bool IsWriteProtected => ReadSetting("writeprotect") != 0;

        /// <summary>
        /// Reads a holding register, including the computed archive pages; null if the device has no such register.
        /// </summary>
        private ushort? ReadRegister(int address)
        {
            foreach (var archive in Archives)
            {
                if (archive.ContainsPageRegister(address))
                {
                    return archive.ReadPageRegister(address, Holding);
                }
            }

            return Holding.TryGetValue(address, out var value) ? value : (ushort?)null;
        }

        private float? ReadFloat(int address)
        {
            if (!Holding.TryGetValue(address, out var high) || !Holding.TryGetValue(address + 1, out var low))
            {
                return null;
            }

            return BitConverter.ToSingle(BitConverter.GetBytes(((uint)high << 16) | low), 0);
        }

        private void WriteFloat(int address, float value)
        {
            var bits = BitConverter.ToUInt32(BitConverter.GetBytes(value), 0);
            Holding[address] = (ushort)(bits >> 16);
            Holding[address + 1] = (ushort)bits;
        }

        /// <summary>
        /// A setting lives in one byte of a coefficient when the file links it there, else on its own.
        /// </summary>
        private byte ReadSetting(string name)
        {
            if (Links.TryGetValue(name, out var link) && Coefficients.TryGetValue(link[0], out var bits))
            {
                return BitConverter.GetBytes(bits)[link[1]];
            }

            return Settings.TryGetValue(name, out var value) ? value : (byte)0;
        }

        private void WriteSetting(string name, byte value)
        {
            if (Links.TryGetValue(name, out var link) && Coefficients.TryGetValue(link[0], out var bits))
            {
                var bytes = BitConverter.GetBytes(bits);
                bytes[link[1]] = value;
                Coefficients[link[0]] = BitConverter.ToUInt32(bytes, 0);
                return;
            }

            Settings[name] = value;
        }

        #endregion
    }
}
