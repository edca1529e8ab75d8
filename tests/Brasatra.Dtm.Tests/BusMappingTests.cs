/*
 * Builds the PEM, MPC or a 70-float block mapping over an online parameter model, then drives one
 * bus-mapping job at a time in a loop. Each round asks the job for requests, answers every request
 * from the Modbus device simulator or from a supplied function, and passes the answers back before
 * it asks again. Describe turns each request into a short "function:start x quantity" string, so
 * whole request sequences can be compared as text. The tests check how requests are merged and
 * split, that read values reach the working copy, that writes land in registers, coils or
 * coefficients, that refused requests mark only their own parameters, and how the debug log
 * formats register values.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Brasatra.MpcSpecific.Dtm;
using Brasatra.MpcSpecific.Dtm.Mappings;
using Brasatra.PemSpecific.Dtm.Mappings;
using Fdt;
using Fdt.Communication;
using Fdt.Communication.Modbus;
using Fdt.Dtm.Network;
using Fdt.Dtm.Network.Modbus;
using FdtFrame.Devices;
using SydaRio.DtmManager.Communication;
using SydaRio.DtmManager.Communication.BusMapping;
using SydaRio.DtmManager.Communication.BusMapping.Logging;
using SydaRio.DtmManager.Communication.Modbus;
using SydaRio.DtmManager.Globalization;
using SydaRio.DtmManager.Parameter;
using SydaRio.DtmManager.Parameter.Interfaces.Base;
using SydaRio.DtmManager.Parameter.Types;
using Xunit;
using Pem = Brasatra.PemSpecific.Dtm.OnlineParameterModelExtensions;

namespace Brasatra.Dtm.Tests
{
    /// <summary>
    /// The bus-mapping jobs of the PEM and MPC mappings, driven as the framework's communication
    /// job drives them, against the Modbus device stand-in.
    /// </summary>
    public class BusMappingTests
    {
        /// <summary>
        /// 2.5 is exact in binary floating point, so equality asserts still hold after the value
        /// passes through registers or coefficients and back.
        /// </summary>
        private const float Written = 2.5f;

        private sealed class SerialNetwork : INetworkData
        {
            /// <summary>
            /// Only serial Modbus is listed as active; the MPC mapping receives this object through
            /// its constructor.
            /// </summary>
            public FdtList<BusCategory> ActiveProtocols { get; } = new FdtList<BusCategory>(new BusCategory(Fdt.Modbus.ModbusSerialInfo.ProtocolId));

            /// <summary>
            /// Whatever protocol is asked for, the answer holds a single device at serial address
            /// 1.
            /// </summary>
            public AddressInfo GetAddressInfo(Guid protocolId) => new AddressInfo(protocolId)
            {
                DeviceAddresses = new FdtList<DeviceAddress>(new DeviceAddress<ModbusDeviceSerialAddress>(0, new ModbusDeviceSerialAddress(1)))
            };
        }

        /// <summary>70 adjacent 32-bit holding registers from 100, to reach the request limits.</summary>
        private sealed class BlockMapping : ModbusBusMappingModel
        {
            /// <summary>
            /// Parameter Pi occupies registers 100+2i and 101+2i, so the 70 floats cover 140
            /// adjacent registers, 100 to 239, which is more than one read or write request can
            /// carry.
            /// </summary>
            public override void SetupBusMapping()
            {
                for (int i = 0; i < 70; i++)
                {
                    Mappings.Add(CreateHoldingRegisterParameterMapping<float>("P" + i, (ushort)(100 + 2 * i), 0, 32, ModbusMappingConverters.ConvertToSingle, ModbusMappingConverters.ConvertFromSingle));
                }
            }
        }

        private sealed class Setup
        {
            public BusMappingModelBase Mapping;
            public OnlineParameterModel Model = new OnlineParameterModel();
            public IWorkingCopy Copy;
            /// <summary>
            /// Stays null for the block setup, which loads no device file, so Run then needs an
            /// explicit answer function or the Device.Answer fallback throws.
            /// </summary>
            public ModbusDeviceSimulator Device;

            public Setup(string kind)
            {
                // "pem" and "mpc" load the parameter sets, mapping and device file of that family;
                // any other kind builds P0 to P69 to match BlockMapping.
                if (kind == "pem")
                {
                    Pem.SetupPemParameters(Model);
                    Pem.SetupPem1000SpecificParameters(Model);
                    Mapping = new PemMapping();
                    Device = ModbusDeviceSimulator.Load(DeviceFile("pem-1000.txt"));
                }
                else if (kind == "mpc")
                {
                    Model.SetupMpcParameters();
                    Model.SetupLcdMpcParameters();
                    Mapping = new MpcMapping(new SerialNetwork());
                    Device = ModbusDeviceSimulator.Load(DeviceFile("apc-2000alm.txt"));
                }
                else
                {
                    for (int i = 0; i < 70; i++)
                    {
                        Model.AddFloatParameter("P" + i, new ResourceToken("P"), 0, new ResourceToken(""));
                    }
                    Mapping = new BlockMapping();
                }
                // Defaults are applied before the working copy is taken, so the copy starts from
                // them; the mapping is set up before any job is created from it.
                Model.ApplyDefaultValues();
                Mapping.SetupBusMapping();
                Copy = Model.CreateWorkingCopy();
            }

            /// <summary>
            /// Parameters come from the working copy that the jobs read and fill, not from Model.
            /// </summary>
            public IParameter this[string id] => Copy.ParameterAccess.GetParameter(id);

            /// <summary>Runs one job as the communication job does and returns every request sent.</summary>
            public List<TransactionRequest> Run(string[] reads, string[] writes, Func<TransactionRequest, TransactionResponse> answer = null)
            {
                // Read and write requests carry only parameter ids; the values to write are taken
                // from Copy.
                BusMappingJobBase job = Mapping.CreateBusMappingJob(new BusMappingJobBasicInitData(Copy,
                    reads.Select(id => new ParameterReadRequest { ParameterId = id }),
                    writes.Select(id => new ParameterWriteRequest { ParameterId = id }),
                    Mapping.CreateBusMappingLogger(null, Guid.Empty)));
                var sent = new List<TransactionRequest>();
                // Responses are mapped before the job is asked for its next batch, in the same
                // order as the requests they answer; the loop ends when the job reports that
                // nothing is left to send.
                while (job.NeedMoreTransactions)
                {
                    FdtList<TransactionRequest> requests = job.CreateNextTransactionRequests();
                    job.MapResponses(new FdtList<TransactionResponse>(requests.Select(answer ?? Device.Answer).ToArray()), requests);
                    sent.AddRange(requests);
                }
                return sent;
            }
        }

        /// <summary>
        /// Climbs from the test output folder to the first ancestor that holds the solution file
        /// and resolves the name under its stubs device folder; if no ancestor holds it, dir
        /// becomes null and the loop throws.
        /// </summary>
        internal static string DeviceFile(string name)
        {
            var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (!File.Exists(Path.Combine(dir.FullName, "Brasatra.Dtm.sln")))
            {
                dir = dir.Parent;
            }
            return Path.Combine(dir.FullName, "stubs", "FdtFrame", "devices", name);
        }

        /// <summary>A temporary copy of the device file <paramref name="name"/>, changed by <paramref name="change"/>.</summary>
        internal static string DeviceFile(string name, Func<string, string> change)
        {
            // A GUID prefix keeps every changed copy apart, so tests that alter the same device
            // file never overwrite each other's copies.
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + "-" + name);
            File.WriteAllText(file, change(File.ReadAllText(DeviceFile(name))));
            return file;
        }

        /// <summary>
        /// Numeric prefixes are the Modbus function codes: 1 read coils, 3 read holding registers,
        /// 5 write single coil, 15 write multiple coils, 16 write multiple registers. Private
        /// requests list their bytes instead, and other types fall back to the type name. Refuse
        /// parses the prefix back into the service, so it can answer only requests with a numeric
        /// prefix.
        /// </summary>
        private static string Describe(TransactionRequest request)
        {
            switch (request)
            {
                case ModbusReadCoilsRequest r: return "1:" + r.StartAddress + "x" + r.Quantity;
                case ModbusReadHoldingRegistersRequest r: return "3:" + r.StartAddress + "x" + r.Quantity;
                case ModbusWriteSingleCoilRequest r: return "5:" + r.OutputAddress;
                case ModbusWriteMultipleCoilsRequest r: return "15:" + r.OutputAddress + "x" + r.MultipleCoilValues.Count;
                case ModbusWriteMultipleRegistersRequest r: return "16:" + r.OutputAddress + "x" + r.RegisterValues.Length;
                case ModbusPrivateRequest r: return "P:" + string.Join(",", r.PrivateRequest);
                default: return request.GetType().Name;
            }
        }

        /// <summary>Answers a request with Modbus exception 2 (illegal data address).</summary>
        private static TransactionResponse Refuse(TransactionRequest request) => new ModbusExceptionResponse
        {
            Id = request.Id,
            ModbusService = (ModbusServiceEnum)int.Parse(Describe(request).Split(':')[0], CultureInfo.InvariantCulture),
            ModbusExceptionCode = 2
        };

        /// <summary>
        /// Casts to IValueProperties to get the typed value, which the tests then format with the
        /// invariant culture.
        /// </summary>
        private static object Value(IParameter parameter) => ((IValueProperties)parameter).GetValue();

        /// <summary>
        /// The expected strings show merging and order. Q, InfoFlags and S share one six-register
        /// read at 3999, while Q, S and V become three two-register reads. Where a row both writes
        /// and reads, the writes come first. MPC coefficients go out as private requests, not as
        /// register functions.
        /// </summary>
        [Theory]
        [InlineData("pem", "Q,InfoFlags,S", "", "3:3999x6")]
        [InlineData("pem", "Q,S,V", "", "3:3999x2 3:4003x2 3:4015x2")]
        [InlineData("pem", "SerialNumber,LowFlowDetectionEnabled,EmptyPipeDetectionEnabled,ZeroDetectionEnabled,QuickEmptyPipeState", "", "1:999x3 1:1040x1 3:5849x2")]
        [InlineData("pem", "S", "EmptyPipeDetectionEnabled,LowFlowDetectionEnabled,UserUnitCoefficient,DateTime_mm,DateTime_HH", "15:999x2 16:5115x2 16:5549x4 3:4003x2")]
        [InlineData("mpc", "Pv,Sensor2Pressure,Damping,MinSpan,AuxilaryCoefficients0", "", "3:2x2 3:4x2 P:100,0 P:100,3 P:100,128")]
        [InlineData("mpc", "Pv", "UpperRangeValue,Damping", "P:101,0,64,32,0,0 P:101,4,64,32,0,0 3:2x2")]
        public void JobBuildsRequestsByFunctionAddressAndQuantity(string kind, string reads, string writes, string expected)
        {
            var setup = new Setup(kind);
            string[] writeIds = writes.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string id in writeIds)
            {
                // Ids ending in Enabled are boolean switches and get false; every other write gets
                // Written, which is why both MPC private writes in the last row end with the same
                // four bytes.
                setup[id].SetProperty(ParameterBase.ValuePropertyId, id.EndsWith("Enabled") ? (object)false : Written);
            }

            List<TransactionRequest> sent = setup.Run(reads.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries), writeIds);

            Assert.Equal(expected, string.Join(" ", sent.Select(Describe)));
        }

        /// <summary>
        /// Reads are split 124+16 and writes 122+18. A read of the full 125 registers or a write of
        /// the full 123 would cut a float in half, so the job stops at 62 floats (124 registers)
        /// for a read or 61 floats (122 registers) for a write, and the remaining 8 or 9 floats
        /// follow in a second request.
        /// </summary>
        [Theory]
        [InlineData(false, "3:100x124 3:224x16")]
        [InlineData(true, "16:100x122 16:222x18")]
        public void JobSplitsRequestsAtTheModbusRegisterLimits(bool write, string expected)
        {
            var setup = new Setup("block");
            string[] ids = Enumerable.Range(0, 70).Select(i => "P" + i).ToArray();

            // Refuse answers every request because the block setup has no device; the expected
            // strings show that refusals do not keep the job from sending its second request.
            List<TransactionRequest> sent = setup.Run(write ? new string[0] : ids, write ? ids : new string[0], Refuse);

            Assert.Equal(expected, string.Join(" ", sent.Select(Describe)));
        }

        [Fact]
        public void PemReadMapsTheDeviceValuesIntoTheWorkingCopy()
        {
            var setup = new Setup("pem");

            setup.Run(new[] { "Q", "S", "SerialNumber", "LowFlowDetectionEnabled", "ZeroDetectionEnabled", "UserUnit", "FiPipeNew", "DateTime_HH" }, new string[0]);
            // ApplyChanges moves the working copy into Model, which the asserts below read.
            setup.Copy.ApplyChanges();

            // FiPipeOld is not requested, but it is expected to equal FiPipeNew after the read.
            var values = new[] { "Q", "S", "SerialNumber", "LowFlowDetectionEnabled", "ZeroDetectionEnabled", "UserUnit", "FiPipeNew", "FiPipeOld", "DateTime_HH" }
                .Select(id => Convert.ToString(Value(setup.Model.ParameterAccess.GetParameter(id)), CultureInfo.InvariantCulture));
            Assert.Equal("12.5 15234.75 21045 True False gal 9 9 14", string.Join(" ", values));
        }

        [Fact]
        public void MpcReadMapsRegistersAndCoefficientsIntoTheWorkingCopy()
        {
            var setup = new Setup("mpc");

            setup.Run(new[] { "Pv", "CurrentLoop", "Damping", "UpperRangeValue", "MinWorkTemp" }, new string[0]);

            // No ApplyChanges is called here, so the values are checked in the working copy
            // itself.
            var values = new[] { "Pv", "CurrentLoop", "Damping", "UpperRangeValue", "MinWorkTemp" }
                .Select(id => Convert.ToString(Value(setup[id]), CultureInfo.InvariantCulture));
            Assert.Equal("4.25 10.8 1.5 10 -40", string.Join(" ", values));
        }

        [Theory]
        [InlineData("pem", "UserUnitCoefficient,LowFlowDetectionEnabled")]
        [InlineData("mpc", "Damping,UpperRangeValue")]
        public void WriteStoresTheWorkingCopyValuesOnTheDevice(string kind, string writes)
        {
            var setup = new Setup(kind);
            string[] ids = writes.Split(',');
            // PEM writes a float and a boolean switch; MPC writes two floats of opposite sign, so
            // mixing up the two coefficients would show.
            setup[ids[0]].SetProperty(ParameterBase.ValuePropertyId, Written);
            setup[ids[1]].SetProperty(ParameterBase.ValuePropertyId, kind == "pem" ? (object)false : -Written);

            setup.Run(new string[0], ids);

            if (kind == "pem")
            {
                // Register 5115 holds the high word and 5116 the low word. 2.5f is 0x40200000, so
                // the device should hold 0x4020 and 0x0000, which this reassembles and
                // reinterprets as a float.
                uint bits = (uint)setup.Device.GetHoldingRegister(5115) << 16 | setup.Device.GetHoldingRegister(5116);
                Assert.Equal(Written, BitConverter.ToSingle(BitConverter.GetBytes(bits), 0));
                Assert.False(setup.Device.GetCoil(999));
            }
            else
            {
                Assert.Equal(Written, setup.Device.GetCoefficient(0));
                Assert.Equal(-Written, setup.Device.GetCoefficient(4));
            }
            // No written parameter may carry error information after a write the device accepted.
            Assert.All(ids, id => Assert.Null(setup[id].TryGetValue<string>(ParameterBase.ErrorInfoPropertyId, null)));
        }

        /// <summary>
        /// Every request is refused with exception code 2. Parameters served by a refused request
        /// must carry an error text that contains the code and must be flagged insecure, while the
        /// untouched parameter was not in the job and must stay clear.
        /// </summary>
        [Theory]
        [InlineData("pem", "Q,InfoFlags", "", "Q,InfoFlags", "S")]
        [InlineData("pem", "", "LowFlowDetectionEnabled", "LowFlowDetectionEnabled", "EmptyPipeDetectionEnabled")]
        [InlineData("pem", "", "UserUnitCoefficient", "UserUnitCoefficient", "UserUnit")]
        [InlineData("mpc", "Pv,Sensor2Pressure", "", "Pv,Sensor2Pressure", "PercentRange")]
        public void ExceptionResponseMarksTheParametersOfThatRequest(string kind, string reads, string writes, string failed, string untouched)
        {
            var setup = new Setup(kind);
            string[] writeIds = writes.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string id in writeIds)
            {
                setup[id].SetProperty(ParameterBase.ValuePropertyId, id.EndsWith("Enabled") ? (object)true : Written);
            }

            setup.Run(reads.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries), writeIds, Refuse);

            Assert.All(failed.Split(','), id =>
            {
                Assert.Contains("2", setup[id].GetProperty<string>(ParameterBase.ErrorInfoPropertyId));
                Assert.True(setup[id].GetProperty<bool>(ParameterBase.InsecurePropertyId));
            });
            Assert.Null(setup[untouched].GetProperty<string>(ParameterBase.ErrorInfoPropertyId));
            Assert.False(setup[untouched].GetProperty<bool>(ParameterBase.InsecurePropertyId));
        }

        [Fact]
        public void DebugLogWritesEachRegisterWithFourHexDigits()
        {
            // A fresh folder ensures that the log file written below is the only file in it.
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            var logger = (BusMappingLogger)new BlockMapping().CreateBusMappingLogger(folder, Guid.NewGuid());
            // The level is raised to Debug before logging, the level at which this test expects
            // register values to appear in the log.
            logger.LogConfiguration.LoggingLevel = LogLevel.Debug;

            // Registers 0x0001 and 0x1234 are each padded to four hex digits and written one after
            // the other, giving 0x00011234.
            logger.LogTransactionRequests(new List<TransactionRequest> { new ModbusWriteMultipleRegistersRequest(100, new ushort[] { 0x1, 0x1234 }) }.AsReadOnly());

            Assert.Contains(">0x00011234<", File.ReadAllText(Directory.GetFiles(folder).Single()));
        }
    }
}
