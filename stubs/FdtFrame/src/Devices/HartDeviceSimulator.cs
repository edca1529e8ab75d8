// Stand-in for a Brasatra HART transmitter (Mpc pressure or Mpt temperature electronics) on the bus
// behind the frame's communication channel: holds the identification, device variables, range, trim
// points, input configuration and status loaded from a device file (stubs/FdtFrame/devices/*.txt,
// format in each file's header) and answers each HART command from them; commands change the state.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Fdt.Communication;
using Fdt.Communication.Hart;

using static FdtFrame.Devices.DeviceFileText;

namespace FdtFrame.Devices
{
    /// <summary>
    /// A simulated HART device that answers the HART commands of a DTM.
    /// </summary>
    public sealed class HartDeviceSimulator
    {
        #region Constants

        /// <summary>HART response code: invalid selection.</summary>
        internal const byte InvalidSelection = 2;

        /// <summary>HART response code: passed parameter too large.</summary>
        internal const byte TooLarge = 3;

        /// <summary>HART response code: passed parameter too small.</summary>
        internal const byte TooSmall = 4;

        /// <summary>HART response code: too few data bytes received.</summary>
        internal const byte TooFewDataBytes = 5;

        /// <summary>HART response code: in write protect mode.</summary>
        internal const byte WriteProtected = 7;

        /// <summary>HART response code: incorrect loop current mode or value / change counter mismatch.</summary>
        internal const byte IncorrectLoopCurrentMode = 9;

        /// <summary>HART response code: access restricted (wrong protect code).</summary>
        internal const byte AccessRestricted = 16;

        /// <summary>HART response code: command not implemented.</summary>
        internal const byte CommandNotImplemented = 64;

        // Commands every device answers; the others must be listed in the device file.
        private static readonly byte[] UniversalCommands = { 0, 1, 3, 15, 16, 38 };

        #endregion

        #region Fields

        private readonly object _sync = new object();

        internal readonly Dictionary<byte, DeviceVariable> Variables = new Dictionary<byte, DeviceVariable>();
        internal readonly Dictionary<byte, float[]> SensorTrim = new Dictionary<byte, float[]>();
        internal readonly HashSet<byte> Commands = new HashSet<byte>(UniversalCommands);
        internal byte[] Dynamic = { 0, 1, 2, 3 };
        internal byte[] AdditionalStatus = new byte[6];
        internal byte[] ProtectCode = new byte[4];
        internal byte[] Input = new byte[3];
        internal byte[] CpuRevision = new byte[4];
        internal ushort Manufacturer;
        internal ushort DeviceType;
        internal uint DeviceId;
        internal byte HartRevision = 7;
        internal byte DeviceRevision;
        internal byte Software;
        internal byte Hardware;
        internal byte BaseStatus;
        internal byte RangeUnit;
        internal float LowerRange;
        internal float UpperRange = 100;
        internal float Damping;
        internal uint FinalAssembly;
        internal bool WriteProtect;
        internal bool SafetyAlarm;
        internal float CurrentLowerTrim = 4;
        internal float CurrentUpperTrim = 20;
        private float _fixedCurrent;
        private bool _configurationChanged;
        private bool _coldStart;
        private ushort _changeCounter;

        #endregion

        #region Construction

        /// <summary>
        /// Loads a device from its data file.
        /// </summary>
        /// <param name="path">Path of the device file.</param>
        /// <returns>The device, in the state the file describes.</returns>
        public static HartDeviceSimulator Load(string path)
        {
            var device = new HartDeviceSimulator();
            DeviceFileText.Read(path, (line, words) => device.ReadEntry(words));
            return device;
        }

        private void ReadEntry(string[] w)
        {
            switch (w[0].ToLowerInvariant())
            {
                case "pollingaddress":
                    PollingAddress = Byte(w[1]);
                    break;
                case "identity":
                    Manufacturer = (ushort)Integer(w[1]);
                    DeviceType = (ushort)Integer(w[2]);
                    DeviceId = (uint)Integer(w[3]);
                    HartRevision = Byte(w[4]);
                    DeviceRevision = Byte(w[5]);
                    Software = Byte(w[6]);
                    Hardware = Byte(w[7]);
                    break;
                case "cpu":
                    CpuRevision = w[1].Split('.').Concat(w[2].Split('.')).Select(Byte).ToArray();
                    break;
                case "variable":
                    Variables[Byte(w[1])] = new DeviceVariable { Classification = Byte(w[2]), Unit = Byte(w[3]), Value = Float(w[4]) };
                    break;
                case "dynamic":
                    Dynamic = w.Skip(1).Take(4).Select(Byte).ToArray();
                    break;
                case "range":
                    RangeUnit = Byte(w[1]);
                    LowerRange = Float(w[2]);
                    UpperRange = Float(w[3]);
                    Damping = Float(w[4]);
                    break;
                case "finalassembly":
                    FinalAssembly = (uint)Integer(w[1]);
                    break;
                case "status":
                    BaseStatus = Byte(w[1]);
                    break;
                case "additionalstatus":
                    AdditionalStatus = w.Skip(1).Select(Byte).ToArray();
                    break;
                case "protectcode":
                    ProtectCode = w.Skip(1).Take(4).Select(Byte).ToArray();
                    break;
                case "currenttrim":
                    CurrentLowerTrim = Float(w[1]);
                    CurrentUpperTrim = Float(w[2]);
                    break;
                case "input":
                    Input = w.Skip(1).Take(3).Select(Byte).ToArray();
                    break;
                case "sensortrim":
                    SensorTrim[Byte(w[1])] = new[] { Byte(w[2]), Float(w[3]), Float(w[4]) };
                    break;
                case "commands":
                    Commands.UnionWith(w.Skip(1).Select(Byte));
                    break;
                case "writeprotect":
                    WriteProtect = Byte(w[1]) != 0;
                    break;
                case "safetyalarm":
                    SafetyAlarm = Byte(w[1]) != 0;
                    break;
                default:
                    throw new FormatException("unknown entry " + w[0]);
            }
        }

        private static byte Byte(string text)
        {
            return checked((byte)Integer(text));
        }

        #endregion

        #region State inspection

        /// <summary>Gets the polling address the device answers at.</summary>
        public byte PollingAddress { get; private set; }

        /// <summary>Gets the fixed loop current (mA); 0 when the loop current follows the PV.</summary>
        public float FixedCurrent
        {
            get { lock (_sync) { return _fixedCurrent; } }
        }

        /// <summary>Gets the value of a device variable; throws KeyNotFoundException for an unknown code.</summary>
        public float GetVariable(byte code)
        {
            lock (_sync)
            {
                return Variables[code].Value;
            }
        }

        /// <summary>Gets the dynamic variable assignment (device variable codes of PV, SV, TV, QV).</summary>
        public byte[] GetDynamicAssignment()
        {
            lock (_sync)
            {
                return (byte[])Dynamic.Clone();
            }
        }

        #endregion

        #region Answer

        /// <summary>
        /// Answers one HART command as the device does; the response carries the request's Id.
        /// A device in its safety alarm gives no answer (ErrorInformation set).
        /// </summary>
        /// <param name="request">The request.</param>
        /// <returns>The response.</returns>
        public TransactionResponse Answer(TransactionRequest request)
        {
            var hart = request as HartTransactionRequest;
            if (hart == null)
            {
                throw new ArgumentException("Not a HART request: " + (request == null ? "null" : request.GetType().FullName), nameof(request));
            }

            var response = new HartTransactionResponse { Id = request.Id, CommandNumber = hart.CommandNumber, Data = new byte[0] };
            lock (_sync)
            {
                byte[] data = hart.Data ?? new byte[0];
                if (!Commands.Contains(hart.CommandNumber))
                {
                    response.ResponseCode = CommandNotImplemented;
                }
                else if (!Dispatch(hart.CommandNumber, data, response))
                {
                    response.ErrorInformation = new CommunicationError("NoResponse", "The device did not answer.");
                    response.Data = null;
                    return response;
                }

                response.DeviceStatus = Status();
            }

            return response;
        }

        // Fills the response; returns false when the device does not answer.
        private bool Dispatch(byte command, byte[] data, HartTransactionResponse response)
        {
            int needed = NeededBytes(command);
            if (data.Length < needed)
            {
                response.ResponseCode = TooFewDataBytes;
                return true;
            }

            switch (command)
            {
                case 0:
                    response.Data = Identifier();
                    break;
                case 1:
                    response.Data = Bytes(Variables[Dynamic[0]].Unit, Variables[Dynamic[0]].Value);
                    break;
                case 3:
                    response.Data = Bytes(LoopCurrent()).Concat(Dynamic.SelectMany(v => Bytes(Variables[v].Unit, Variables[v].Value))).ToArray();
                    break;
                case 15:
                    response.Data = new byte[] { 0, 0, RangeUnit }.Concat(Bytes(UpperRange)).Concat(Bytes(LowerRange)).Concat(Bytes(Damping))
                        .Concat(new byte[] { (byte)(WriteProtect ? 1 : 0), 250, 0 }).ToArray();
                    break;
                case 16:
                    response.Data = new[] { (byte)(FinalAssembly >> 16), (byte)(FinalAssembly >> 8), (byte)FinalAssembly };
                    break;
                case 38:
                    if (data.Length >= 2 && (data[0] << 8 | data[1]) != _changeCounter)
                    {
                        response.ResponseCode = IncorrectLoopCurrentMode;
                        break;
                    }

                    // One configuration-changed flag serves every master here, whereas HART keeps
                    // that flag apart for the primary and the secondary master and command 38
                    // clears only the asking master's, so in this stub a read by one master also
                    // clears the flag for the other.
                    _configurationChanged = false;
                    response.Data = new[] { (byte)(_changeCounter >> 8), (byte)_changeCounter };
                    break;
                case 40:
                    float current = GetFloat(data, 0);
                    if (current != 0 && current < 3.5f)
                    {
                        response.ResponseCode = TooSmall;
                        break;
                    }

                    if (current > 23f)
                    {
                        response.ResponseCode = TooLarge;
                        break;
                    }

                    _fixedCurrent = current;
                    response.Data = Bytes(current);
                    break;
                case 42:
                    // The reset only drops fixed current mode and raises cold start, and the stub
                    // goes on answering at once; the variables, range, trims and change counter
                    // are left as they are.
                    _fixedCurrent = 0;
                    _coldStart = true;
                    break;
                case 43:
                    if (WriteProtect)
                    {
                        response.ResponseCode = WriteProtected;
                        break;
                    }

                    Variables[Dynamic[0]].Value = 0;
                    ConfigurationChanged();
                    break;
                case 45:
                case 46:
                    float setPoint = command == 45 ? 4f : 20f;
                    if (_fixedCurrent == 0 || Math.Abs(_fixedCurrent - setPoint) > 0.5f)
                    {
                        response.ResponseCode = IncorrectLoopCurrentMode;
                        break;
                    }

                    if (command == 45)
                    {
                        // The stub only stores the reported current as the trim value; LoopCurrent
                        // never reads CurrentLowerTrim or CurrentUpperTrim, so the current it
                        // answers with is not corrected by the trim, whereas a real loop current
                        // trim adjusts the output.
                        CurrentLowerTrim = GetFloat(data, 0);
                    }
                    else
                    {
                        CurrentUpperTrim = GetFloat(data, 0);
                    }

                    ConfigurationChanged();
                    response.Data = data.Take(4).ToArray();
                    break;
                case 48:
                    response.Data = (byte[])AdditionalStatus.Clone();
                    break;
                case 50:
                    response.Data = (byte[])Dynamic.Clone();
                    break;
                case 51:
                    if (data.Take(4).Any(code => !Variables.ContainsKey(code)))
                    {
                        response.ResponseCode = InvalidSelection;
                        break;
                    }

                    Dynamic = data.Take(4).ToArray();
                    ConfigurationChanged();
                    response.Data = (byte[])Dynamic.Clone();
                    break;
                case 54:
                    DeviceVariable variable;
                    // A real device reports its sensor serial number, limits, damping and minimum
                    // span here, while the stub always answers zeros for all of them and gives
                    // only the variable's code, unit and classification.
                    if (!Variables.TryGetValue(data[0], out variable))
                    {
                        response.ResponseCode = InvalidSelection;
                        break;
                    }

                    // Code, sensor serial (3), unit, limits, damping, min span (4 floats), classification,
                    // family, acquisition period (4), properties.
                    response.Data = new byte[] { data[0], 0, 0, 0, variable.Unit }.Concat(new byte[16])
                        .Concat(new byte[] { variable.Classification, 250, 0, 0, 0, 0, 0 }).ToArray();
                    break;
                case 80:
                    float[] trim;
                    if (!SensorTrim.TryGetValue(data[0], out trim))
                    {
                        response.ResponseCode = InvalidSelection;
                        break;
                    }

                    response.Data = new[] { data[0] }.Concat(Bytes((byte)trim[0], trim[1])).Concat(Bytes(trim[2])).ToArray();
                    break;
                case 82:
                    // Device variable, trim point (1 lower, 2 upper), unit, value; the answer echoes it.
                    if (!SensorTrim.TryGetValue(data[0], out trim) || data[1] < 1 || data[1] > 2)
                    {
                        response.ResponseCode = InvalidSelection;
                        break;
                    }

                    // The stub only stores the value as the trim point and leaves the variable's
                    // value unchanged, whereas a real sensor trim shifts the measurement so that
                    // the variable reads that value.
                    trim[data[1]] = GetFloat(data, 3);
                    ConfigurationChanged();
                    response.Data = data.Take(7).ToArray();
                    break;
                case 140:
                    response.Data = (byte[])CpuRevision.Clone();
                    break;
                case 141:
                    response.Data = Bytes(CurrentLowerTrim).Concat(Bytes(CurrentUpperTrim)).ToArray();
                    break;
                case 142:
                    response.Data = (byte[])Input.Clone();
                    break;
                case 143:
                    if (data[0] > 9 || data[1] > 4 || data[2] > 2)
                    {
                        response.ResponseCode = InvalidSelection;
                        break;
                    }

                    Input = data.Take(3).ToArray();
                    ConfigurationChanged();
                    response.Data = (byte[])Input.Clone();
                    break;
                case 189:
                case 201:
                case 252:
                    // Alarm modules test: a working safety function drives the alarm current and the
                    // device stops answering this command.
                    return !SafetyAlarm;
                case 237:
                    response.Data = new byte[] { 0, 0 }.Concat(Bytes(LoopCurrent())).ToArray();
                    break;
                case 246:
                    if (!data.Take(4).SequenceEqual(ProtectCode))
                    {
                        response.ResponseCode = AccessRestricted;
                        break;
                    }

                    ProtectCode = data.Skip(4).Take(4).ToArray();
                    ConfigurationChanged();
                    break;
                case 254:
                    // PV, SV, TV, QV, the loop current set point and its read back, each in the
                    // CPU's float format.
                    response.Data = Dynamic.Select(v => Variables[v].Value).Concat(new[] { LoopCurrent(), LoopCurrent() })
                        .SelectMany(Msp430).ToArray();
                    break;
                default:
                    response.ResponseCode = CommandNotImplemented;
                    break;
            }

            return true;
        }

        private static int NeededBytes(byte command)
        {
            switch (command)
            {
                case 40: case 45: case 46: case 51: return 4;
                case 54: case 80: return 1;
                case 82: return 7;
                case 143: return 3;
                case 189: return 7;
                case 201: return 6;
                case 252: return 2;
                case 246: return 8;
                default: return 0;
            }
        }

        private byte[] Identifier()
        {
            var data = new byte[22];
            data[0] = 254;
            data[1] = (byte)(DeviceType >> 8);
            data[2] = (byte)DeviceType;
            data[3] = 5;
            data[4] = HartRevision;
            data[5] = DeviceRevision;
            data[6] = Software;
            data[7] = (byte)(Hardware << 3);
            data[9] = (byte)(DeviceId >> 16);
            data[10] = (byte)(DeviceId >> 8);
            data[11] = (byte)DeviceId;
            data[12] = 5;
            data[13] = (byte)Variables.Count;
            data[14] = (byte)(_changeCounter >> 8);
            data[15] = (byte)_changeCounter;
            data[17] = (byte)(Manufacturer >> 8);
            data[18] = (byte)Manufacturer;
            return data;
        }

        private float LoopCurrent()
        {
            if (_fixedCurrent != 0)
            {
                return _fixedCurrent;
            }

            float span = UpperRange - LowerRange;
            float current = span == 0 ? 4f : 4f + 16f * (Variables[Dynamic[0]].Value - LowerRange) / span;
            return Math.Max(3.8f, Math.Min(20.5f, current));
        }

        private byte Status()
        {
            byte status = BaseStatus;
            if (_fixedCurrent != 0)
            {
                status |= 0x08;
            }
            else if (LoopCurrent() <= 3.8f || LoopCurrent() >= 20.5f)
            {
                status |= 0x04;
            }

            if (AdditionalStatus.Any(b => b != 0))
            {
                status |= 0x10;
            }

            // HART reports cold start once to each master, but the stub clears the flag after the
            // first answer to any master, so a second master never sees it.
            if (_coldStart)
            {
                // Reported once after the reset.
                status |= 0x20;
                _coldStart = false;
            }

            if (_configurationChanged)
            {
                status |= 0x40;
            }

            return status;
        }

        private void ConfigurationChanged()
        {
            _configurationChanged = true;
            _changeCounter++;
        }

        private static byte[] Bytes(float value)
        {
            byte[] bytes = BitConverter.GetBytes(value);
            Array.Reverse(bytes);
            return bytes;
        }

        private static byte[] Bytes(byte unit, float value)
        {
            return new[] { unit }.Concat(Bytes(value)).ToArray();
        }

        private static float GetFloat(byte[] data, int index)
        {
            byte[] bytes = data.Skip(index).Take(4).Reverse().ToArray();
            return BitConverter.ToSingle(bytes, 0);
        }

        // The CPU's float: the exponent (plus one, 0 stays 0) first, then the sign with the 23
        // mantissa bits.
        private static byte[] Msp430(float value)
        {
            uint bits = BitConverter.ToUInt32(BitConverter.GetBytes(value), 0);
            byte exponent = (byte)(bits >> 23);
            return new[] { exponent == 0 ? exponent : (byte)(exponent + 1), (byte)((bits >> 24 & 0x80) | (bits >> 16 & 0x7F)), (byte)(bits >> 8), (byte)bits };
        }

        #endregion

        /// <summary>
        /// A device variable: classification (64 temperature, 65 pressure), unit code and value.
        /// </summary>
        internal sealed class DeviceVariable
        {
            public byte Classification;
            public byte Unit;
            public float Value;
        }
    }
}
