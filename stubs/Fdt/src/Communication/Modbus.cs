// Stand-in for the FDT 2.0 Modbus communication types of namespace Fdt.Communication.Modbus (requests, responses, connect), written from the product's calls.
using System;
using System.Collections;
using System.Runtime.Serialization;

using Fdt.Dtm.Network.Modbus;

namespace Fdt.Communication.Modbus
{
    /// <summary>
    /// The Modbus services (function codes).
    /// </summary>
    public enum ModbusServiceEnum
    {
        /// <summary>0x01 Read Coils.</summary>
        ReadCoils = 0x01,

        /// <summary>0x02 Read Discrete Inputs.</summary>
        ReadDiscreteInputs = 0x02,

        /// <summary>0x03 Read Holding Registers.</summary>
        ReadHoldingRegisters = 0x03,

        /// <summary>0x04 Read Input Registers.</summary>
        ReadInputRegisters = 0x04,

        /// <summary>0x05 Write Single Coil.</summary>
        WriteSingleCoil = 0x05,

        /// <summary>0x06 Write Single Register.</summary>
        WriteSingleRegister = 0x06,

        /// <summary>0x0F Write Multiple Coils.</summary>
        WriteMultipleCoils = 0x0F,

        /// <summary>0x10 Write Multiple Registers.</summary>
        WriteMultipleRegisters = 0x10,

        /// <summary>0x16 Mask Write Register.</summary>
        MaskWriteRegister = 0x16,

        /// <summary>0x2B Read Device Identification.</summary>
        ReadDeviceIdentification = 0x2B
    }

    /// <summary>
    /// Opens a Modbus connection to a device.
    /// </summary>
    [DataContract]
    public class ModbusConnectRequest : ConnectRequest
    {
        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        /// <param name="systemTag">The system tag of the DTM.</param>
        /// <param name="protocolId">The bus protocol.</param>
        /// <param name="address">The device address.</param>
        public ModbusConnectRequest(Guid systemTag, Guid protocolId, ModbusDeviceAddress address)
        {
            SystemTag = systemTag;
            ProtocolId = protocolId;
            DeviceAddress = address;
        }

        /// <summary>Gets or sets the system tag of the DTM.</summary>
        [DataMember]
        public Guid SystemTag { get; set; }

        /// <summary>Gets or sets the bus protocol.</summary>
        [DataMember]
        public Guid ProtocolId { get; set; }

        /// <summary>Gets or sets the device address.</summary>
        public ModbusDeviceAddress DeviceAddress { get; set; }
    }

    /// <summary>
    /// Closes a Modbus connection.
    /// </summary>
    [DataContract]
    public class ModbusDisconnectRequest : DisconnectRequest
    {
        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        /// <param name="communicationReference">The connection to close.</param>
        public ModbusDisconnectRequest(Guid communicationReference)
            : base(communicationReference)
        {
        }
    }

    /// <summary>
    /// Base of all Modbus transaction requests.
    /// </summary>
    [DataContract]
    public abstract class ModbusTransactionRequest : TransactionRequest
    {
    }

    /// <summary>
    /// Base of all Modbus transaction responses.
    /// </summary>
    [DataContract]
    public abstract class ModbusTransactionResponse : TransactionResponse
    {
    }

    /// <summary>
    /// One object of a device identification.
    /// </summary>
    [DataContract]
    public class ModbusIdentificationObject
    {
        /// <summary>
        /// Initializes an empty object.
        /// </summary>
        public ModbusIdentificationObject()
        {
        }

        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        /// <param name="objectId">The object id.</param>
        /// <param name="objectValue">The object value.</param>
        public ModbusIdentificationObject(byte objectId, byte[] objectValue)
        {
            ObjectId = objectId;
            ObjectValue = objectValue;
        }

        /// <summary>Gets or sets the object id.</summary>
        [DataMember]
        public byte ObjectId { get; set; }

        /// <summary>Gets or sets the object value (ASCII bytes).</summary>
        [DataMember]
        public byte[] ObjectValue { get; set; }
    }

    /// <summary>
    /// 0x01 Read Coils request.
    /// </summary>
    [DataContract]
    public class ModbusReadCoilsRequest : ModbusTransactionRequest
    {
        /// <summary>
        /// Initializes an empty instance.
        /// </summary>
        public ModbusReadCoilsRequest()
        {
        }

        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        /// <param name="startAddress">Value of <see cref="StartAddress"/>.</param>
        /// <param name="quantity">Value of <see cref="Quantity"/>.</param>
        public ModbusReadCoilsRequest(ushort startAddress, ushort quantity)
        {
            StartAddress = startAddress;
            Quantity = quantity;
        }

        /// <summary>Gets or sets the value given to the constructor.</summary>
        [DataMember]
        public ushort StartAddress { get; set; }

        /// <summary>Gets or sets the value given to the constructor.</summary>
        [DataMember]
        public ushort Quantity { get; set; }
    }

    /// <summary>
    /// 0x02 Read Discrete Inputs request.
    /// </summary>
    [DataContract]
    public class ModbusReadDiscreteInputsRequest : ModbusTransactionRequest
    {
        /// <summary>
        /// Initializes an empty instance.
        /// </summary>
        public ModbusReadDiscreteInputsRequest()
        {
        }

        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        /// <param name="startAddress">Value of <see cref="StartAddress"/>.</param>
        /// <param name="quantity">Value of <see cref="Quantity"/>.</param>
        public ModbusReadDiscreteInputsRequest(ushort startAddress, ushort quantity)
        {
            StartAddress = startAddress;
            Quantity = quantity;
        }

        /// <summary>Gets or sets the value given to the constructor.</summary>
        [DataMember]
        public ushort StartAddress { get; set; }

        /// <summary>Gets or sets the value given to the constructor.</summary>
        [DataMember]
        public ushort Quantity { get; set; }
    }

    /// <summary>
    /// 0x03 Read Holding Registers request.
    /// </summary>
    [DataContract]
    public class ModbusReadHoldingRegistersRequest : ModbusTransactionRequest
    {
        /// <summary>
        /// Initializes an empty instance.
        /// </summary>
        public ModbusReadHoldingRegistersRequest()
        {
        }

        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        /// <param name="startAddress">Value of <see cref="StartAddress"/>.</param>
        /// <param name="quantity">Value of <see cref="Quantity"/>.</param>
        public ModbusReadHoldingRegistersRequest(ushort startAddress, ushort quantity)
        {
            StartAddress = startAddress;
            Quantity = quantity;
        }

        /// <summary>Gets or sets the value given to the constructor.</summary>
        [DataMember]
        public ushort StartAddress { get; set; }

        /// <summary>Gets or sets the value given to the constructor.</summary>
        [DataMember]
        public ushort Quantity { get; set; }
    }

    /// <summary>
    /// 0x04 Read Input Registers request.
    /// </summary>
    [DataContract]
    public class ModbusReadInputRegistersRequest : ModbusTransactionRequest
    {
        /// <summary>
        /// Initializes an empty instance.
        /// </summary>
        public ModbusReadInputRegistersRequest()
        {
        }

        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        /// <param name="startAddress">Value of <see cref="StartAddress"/>.</param>
        /// <param name="quantity">Value of <see cref="Quantity"/>.</param>
        public ModbusReadInputRegistersRequest(ushort startAddress, ushort quantity)
        {
            StartAddress = startAddress;
            Quantity = quantity;
        }

        /// <summary>Gets or sets the value given to the constructor.</summary>
        [DataMember]
        public ushort StartAddress { get; set; }

        /// <summary>Gets or sets the value given to the constructor.</summary>
        [DataMember]
        public ushort Quantity { get; set; }
    }

    /// <summary>
    /// 0x05 Write Single Coil request.
    /// </summary>
    [DataContract]
    public class ModbusWriteSingleCoilRequest : ModbusTransactionRequest
    {
        /// <summary>
        /// Initializes an empty instance.
        /// </summary>
        public ModbusWriteSingleCoilRequest()
        {
        }

        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        /// <param name="outputAddress">Value of <see cref="OutputAddress"/>.</param>
        /// <param name="value">Value of <see cref="Value"/>.</param>
        public ModbusWriteSingleCoilRequest(ushort outputAddress, bool value)
        {
            OutputAddress = outputAddress;
            Value = value;
        }

        /// <summary>Gets or sets the value given to the constructor.</summary>
        [DataMember]
        public ushort OutputAddress { get; set; }

        /// <summary>Gets or sets the value given to the constructor.</summary>
        [DataMember]
        public bool Value { get; set; }
    }

    /// <summary>
    /// 0x06 Write Single Register request.
    /// </summary>
    [DataContract]
    public class ModbusWriteSingleRegisterRequest : ModbusTransactionRequest
    {
        /// <summary>
        /// Initializes an empty instance.
        /// </summary>
        public ModbusWriteSingleRegisterRequest()
        {
        }

        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        /// <param name="outputAddress">Value of <see cref="OutputAddress"/>.</param>
        /// <param name="value">Value of <see cref="SingleRegister"/>.</param>
        public ModbusWriteSingleRegisterRequest(ushort outputAddress, ushort value)
        {
            OutputAddress = outputAddress;
            SingleRegister = value;
        }

        /// <summary>Gets or sets the value given to the constructor.</summary>
        [DataMember]
        public ushort OutputAddress { get; set; }

        /// <summary>Gets or sets the value given to the constructor.</summary>
        [DataMember]
        public ushort SingleRegister { get; set; }
    }

    /// <summary>
    /// 0x0F Write Multiple Coils request.
    /// </summary>
    [DataContract]
    public class ModbusWriteMultipleCoilsRequest : ModbusTransactionRequest
    {
        /// <summary>
        /// Initializes an empty instance.
        /// </summary>
        public ModbusWriteMultipleCoilsRequest()
        {
        }

        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        /// <param name="outputAddress">Value of <see cref="OutputAddress"/>.</param>
        /// <param name="values">Value of <see cref="MultipleCoilValues"/>.</param>
        public ModbusWriteMultipleCoilsRequest(ushort outputAddress, BitArray values)
        {
            OutputAddress = outputAddress;
            MultipleCoilValues = values;
        }

        /// <summary>Gets or sets the value given to the constructor.</summary>
        [DataMember]
        public ushort OutputAddress { get; set; }

        /// <summary>Gets or sets the value given to the constructor.</summary>
        [DataMember]
        public BitArray MultipleCoilValues { get; set; }
    }

    /// <summary>
    /// 0x10 Write Multiple Registers request.
    /// </summary>
    [DataContract]
    public class ModbusWriteMultipleRegistersRequest : ModbusTransactionRequest
    {
        /// <summary>
        /// Initializes an empty instance.
        /// </summary>
        public ModbusWriteMultipleRegistersRequest()
        {
        }

        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        /// <param name="outputAddress">Value of <see cref="OutputAddress"/>.</param>
        /// <param name="values">Value of <see cref="RegisterValues"/>.</param>
        public ModbusWriteMultipleRegistersRequest(ushort outputAddress, ushort[] values)
        {
            OutputAddress = outputAddress;
            RegisterValues = values;
        }

        /// <summary>Gets or sets the value given to the constructor.</summary>
        [DataMember]
        public ushort OutputAddress { get; set; }

        /// <summary>Gets or sets the value given to the constructor.</summary>
        [DataMember]
        public ushort[] RegisterValues { get; set; }
    }

    /// <summary>
    /// 0x16 Mask Write Register request.
    /// </summary>
    [DataContract]
    public class ModbusMaskWriteRegisterRequest : ModbusTransactionRequest
    {
        /// <summary>
        /// Initializes an empty instance.
        /// </summary>
        public ModbusMaskWriteRegisterRequest()
        {
        }

        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        /// <param name="referenceAddress">Value of <see cref="ReferenceAddress"/>.</param>
        /// <param name="andMask">Value of <see cref="AndMask"/>.</param>
        /// <param name="orMask">Value of <see cref="OrMask"/>.</param>
        public ModbusMaskWriteRegisterRequest(ushort referenceAddress, ushort andMask, ushort orMask)
        {
            ReferenceAddress = referenceAddress;
            AndMask = andMask;
            OrMask = orMask;
        }

        /// <summary>Gets or sets the value given to the constructor.</summary>
        [DataMember]
        public ushort ReferenceAddress { get; set; }

        /// <summary>Gets or sets the value given to the constructor.</summary>
        [DataMember]
        public ushort AndMask { get; set; }

        /// <summary>Gets or sets the value given to the constructor.</summary>
        [DataMember]
        public ushort OrMask { get; set; }
    }

    /// <summary>
    /// 0x2B/0x0E Read Device Identification request.
    /// </summary>
    [DataContract]
    public class ModbusReadDeviceIdentificationRequest : ModbusTransactionRequest
    {
        /// <summary>
        /// Initializes an empty instance.
        /// </summary>
        public ModbusReadDeviceIdentificationRequest()
        {
        }

        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        /// <param name="readDeviceIdCode">Value of <see cref="ReadDeviceIdCode"/>.</param>
        /// <param name="objectId">Value of <see cref="ObjectId"/>.</param>
        public ModbusReadDeviceIdentificationRequest(byte readDeviceIdCode, byte objectId)
        {
            ReadDeviceIdCode = readDeviceIdCode;
            ObjectId = objectId;
        }

        /// <summary>Gets or sets the value given to the constructor.</summary>
        [DataMember]
        public byte ReadDeviceIdCode { get; set; }

        /// <summary>Gets or sets the value given to the constructor.</summary>
        [DataMember]
        public byte ObjectId { get; set; }
    }

    /// <summary>
    /// A request with a device-specific (private) function code; the PDU is given raw.
    /// </summary>
    [DataContract]
    public class ModbusPrivateRequest : ModbusTransactionRequest
    {
        /// <summary>
        /// Initializes an empty instance.
        /// </summary>
        public ModbusPrivateRequest()
        {
        }

        /// <summary>Gets or sets the raw request PDU, function code first.</summary>
        [DataMember]
        public byte[] PrivateRequest { get; set; }
    }

    /// <summary>
    /// Answer to 0x01 Read Coils.
    /// </summary>
    [DataContract]
    public class ModbusReadCoilsResponse : ModbusTransactionResponse
    {
        /// <summary>
        /// Initializes an empty instance.
        /// </summary>
        public ModbusReadCoilsResponse()
        {
        }

        /// <summary>Gets or sets the coil states.</summary>
        [DataMember]
        public BitArray MultipleCoilValues { get; set; }
    }

    /// <summary>
    /// Answer to 0x02 Read Discrete Inputs.
    /// </summary>
    [DataContract]
    public class ModbusReadDiscreteInputsResponse : ModbusTransactionResponse
    {
        /// <summary>
        /// Initializes an empty instance.
        /// </summary>
        public ModbusReadDiscreteInputsResponse()
        {
        }

        /// <summary>Gets or sets the input states.</summary>
        [DataMember]
        public BitArray DiscreteInputsStatus { get; set; }
    }

    /// <summary>
    /// Answer to 0x03 Read Holding Registers.
    /// </summary>
    [DataContract]
    public class ModbusReadHoldingRegistersResponse : ModbusTransactionResponse
    {
        /// <summary>
        /// Initializes an empty instance.
        /// </summary>
        public ModbusReadHoldingRegistersResponse()
        {
        }

        /// <summary>Gets or sets the register values.</summary>
        [DataMember]
        public ushort[] RegisterValues { get; set; }
    }

    /// <summary>
    /// Answer to 0x04 Read Input Registers.
    /// </summary>
    [DataContract]
    public class ModbusReadInputRegistersResponse : ModbusTransactionResponse
    {
        /// <summary>
        /// Initializes an empty instance.
        /// </summary>
        public ModbusReadInputRegistersResponse()
        {
        }

        /// <summary>Gets or sets the register values.</summary>
        [DataMember]
        public ushort[] RegisterValues { get; set; }
    }

    /// <summary>
    /// Answer to 0x05 Write Single Coil.
    /// </summary>
    [DataContract]
    public class ModbusWriteSingleCoilResponse : ModbusTransactionResponse
    {
        /// <summary>
        /// Initializes an empty instance.
        /// </summary>
        public ModbusWriteSingleCoilResponse()
        {
        }

        /// <summary>Gets or sets the written address.</summary>
        [DataMember]
        public ushort OutputAddress { get; set; }

        /// <summary>Gets or sets the written state.</summary>
        [DataMember]
        public bool Value { get; set; }
    }

    /// <summary>
    /// Answer to 0x06 Write Single Register.
    /// </summary>
    [DataContract]
    public class ModbusWriteSingleRegisterResponse : ModbusTransactionResponse
    {
        /// <summary>
        /// Initializes an empty instance.
        /// </summary>
        public ModbusWriteSingleRegisterResponse()
        {
        }

        /// <summary>Gets or sets the written address.</summary>
        [DataMember]
        public ushort OutputAddress { get; set; }

        /// <summary>Gets or sets the written value.</summary>
        [DataMember]
        public ushort RegisterValue { get; set; }
    }

    /// <summary>
    /// Answer to 0x0F Write Multiple Coils.
    /// </summary>
    [DataContract]
    public class ModbusWriteMultipleCoilsResponse : ModbusTransactionResponse
    {
        /// <summary>
        /// Initializes an empty instance.
        /// </summary>
        public ModbusWriteMultipleCoilsResponse()
        {
        }

        /// <summary>Gets or sets the first written address.</summary>
        [DataMember]
        public ushort OutputAddress { get; set; }

        /// <summary>Gets or sets the number of written coils.</summary>
        [DataMember]
        public ushort Quantity { get; set; }
    }

    /// <summary>
    /// Answer to 0x10 Write Multiple Registers.
    /// </summary>
    [DataContract]
    public class ModbusWriteMultipleRegistersResponse : ModbusTransactionResponse
    {
        /// <summary>
        /// Initializes an empty instance.
        /// </summary>
        public ModbusWriteMultipleRegistersResponse()
        {
        }

        /// <summary>Gets or sets the first written address.</summary>
        [DataMember]
        public ushort OutputAddress { get; set; }

        /// <summary>Gets or sets the number of written registers.</summary>
        [DataMember]
        public ushort Quantity { get; set; }
    }

    /// <summary>
    /// Answer to 0x16 Mask Write Register.
    /// </summary>
    [DataContract]
    public class ModbusMaskWriteRegisterResponse : ModbusTransactionResponse
    {
        /// <summary>
        /// Initializes an empty instance.
        /// </summary>
        public ModbusMaskWriteRegisterResponse()
        {
        }

        /// <summary>Gets or sets the written address.</summary>
        [DataMember]
        public ushort ReferenceAddress { get; set; }
    }

    /// <summary>
    /// A Modbus exception answer.
    /// </summary>
    [DataContract]
    public class ModbusExceptionResponse : ModbusTransactionResponse
    {
        /// <summary>
        /// Initializes an empty instance.
        /// </summary>
        public ModbusExceptionResponse()
        {
        }

        /// <summary>Gets or sets the service that failed.</summary>
        [DataMember]
        public ModbusServiceEnum ModbusService { get; set; }

        /// <summary>Gets or sets the Modbus exception code.</summary>
        [DataMember]
        public byte ModbusExceptionCode { get; set; }
    }

    /// <summary>
    /// Answer to a private request; the PDU is given raw.
    /// </summary>
    [DataContract]
    public class ModbusPrivateResponse : ModbusTransactionResponse
    {
        /// <summary>
        /// Initializes an empty instance.
        /// </summary>
        public ModbusPrivateResponse()
        {
        }

        /// <summary>Gets or sets the raw response PDU, function code first.</summary>
        [DataMember]
        public byte[] PrivateResponse { get; set; }
    }

    /// <summary>
    /// Answer to 0x2B/0x0E Read Device Identification.
    /// </summary>
    [DataContract]
    public class ModbusReadDeviceIdentificationResponse : ModbusTransactionResponse
    {
        /// <summary>
        /// Initializes an empty instance.
        /// </summary>
        public ModbusReadDeviceIdentificationResponse()
        {
            ModbusIdentificationObjects = new FdtList<ModbusIdentificationObject>();
        }

        /// <summary>Gets or sets the read device id code of the request.</summary>
        [DataMember]
        public byte ReadDeviceIdCode { get; set; }

        /// <summary>Gets or sets the identification objects.</summary>
        [DataMember]
        public FdtList<ModbusIdentificationObject> ModbusIdentificationObjects { get; set; }
    }
}
