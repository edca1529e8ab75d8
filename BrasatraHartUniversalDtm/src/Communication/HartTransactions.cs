using System;
using System.Collections.Generic;
using System.Linq;
using Brasatra.HartDevice.Dtm.Shared;
using Fdt;
using Fdt.Communication;
using Fdt.Communication.Hart;
using Fdt.Dtm.CommonComponent.Contract.DtmOperations;
using SydaRio.DtmManager.FdtIntegration;

namespace Brasatra.HartUniversal.Dtm.Communication
{
    /// <summary>
    /// Sends single HART commands and reads the answers of the universal and device-specific
    /// commands the DTM itself uses.
    /// </summary>
    internal static class HartTransactions
    {
        #region Command numbers

        /// <summary>Read unique identifier.</summary>
        public const byte ReadUniqueIdentifier = 0;

        /// <summary>Read the dynamic variables and the loop current.</summary>
        public const byte ReadDynamicVariables = 3;

        /// <summary>Read device information (range, transfer function, damping).</summary>
        public const byte ReadDeviceInformation = 15;

        /// <summary>Read final assembly number (the serial number of the transmitter).</summary>
        public const byte ReadFinalAssemblyNumber = 16;

        /// <summary>Read additional device status.</summary>
        public const byte ReadAdditionalDeviceStatus = 48;

        /// <summary>Read the dynamic variable assignments.</summary>
        public const byte ReadDynamicVariableAssignments = 50;

        /// <summary>Write the dynamic variable assignments.</summary>
        public const byte WriteDynamicVariableAssignments = 51;

        /// <summary>Read device variable information (classification at data byte 21).</summary>
        public const byte ReadDeviceVariableInformation = 54;

        /// <summary>Read the sensor trim points of a device variable.</summary>
        public const byte ReadDeviceVariableTrimPoints = 80;

        /// <summary>Device-specific: read the CPU software and hardware revisions.</summary>
        public const byte ReadCpuRevision = 140;

        /// <summary>Device-specific (Mpc): read the loop current trim points.</summary>
        public const byte ReadCurrentTrimPoints = 141;

        /// <summary>Device-specific (Mpt): read the input configuration.</summary>
        public const byte ReadInputConfiguration = 142;

        /// <summary>Device-specific (Mpt): write the input configuration.</summary>
        public const byte WriteInputConfiguration = 143;

        #endregion

        private static readonly Dictionary<byte, string> UnitTexts = new Dictionary<byte, string>
        {
            { 6, "psi" }, { 7, "bar" }, { 8, "mbar" }, { 12, "kPa" }, { 237, "MPa" },
            { 32, "°C" }, { 33, "°F" }, { 35, "K" }, { 36, "mV" }, { 37, "Ohm" }, { 39, "mA" }, { 57, "%" }
        };

        #region Methods

        /// <summary>
        /// Sends one command and waits for the answer.
        /// </summary>
        /// <param name="deviceModel">The device model.</param>
        /// <param name="command">The command number.</param>
        /// <param name="data">The request data bytes; null for none.</param>
        /// <returns>The answer; its ErrorInformation is set when the device did not answer.</returns>
        public static HartTransactionResponse Send(DeviceModelBase deviceModel, byte command, byte[] data)
        {
            var job = new TransactionJob(deviceModel.CommunicationProvider, deviceModel.DtmComponent, DtmOperationExecutionType.Synchronous);
            var request = new HartTransactionRequest { Id = Guid.NewGuid().ToString(), CommandNumber = command, Data = data ?? new byte[0] };
            var asyncResult = job.BeginExecute(new FdtList<TransactionRequest> { request }, ar => { }, (progressInfo, state) => { }, null);
            return job.EndExecute(asyncResult).OfType<HartTransactionResponse>().First();
        }

        /// <summary>
        /// Tells whether an answer carries data: the device answered with response code 0.
        /// </summary>
        public static bool IsSuccess(HartTransactionResponse response)
        {
            return response != null && response.ErrorInformation == null && response.ResponseCode == 0 && response.Data != null;
        }

        /// <summary>
        /// Builds the revisions from the answers of command 0 and of the CPU revision command;
        /// the CPU revisions stay 0.0 when that command failed.
        /// </summary>
        /// <param name="identifier">The answer to command 0.</param>
        /// <param name="cpuRevision">The answer to the CPU revision command, may be null.</param>
        /// <returns>The revisions, or null when command 0 failed.</returns>
        public static HartRevision ParseRevision(HartTransactionResponse identifier, HartTransactionResponse cpuRevision)
        {
            if (!IsSuccess(identifier) || identifier.Data.Length < 8)
            {
                return null;
            }

            // Command 0: byte 4 universal revision, 6 software revision, 7 hardware revision in
            // the upper five bits.
            var revision = new HartRevision(identifier.Data[4])
            {
                DeviceSoftRevision = identifier.Data[6],
                DeviceHardRevision = (uint)(identifier.Data[7] >> 3)
            };
            if (IsSuccess(cpuRevision) && cpuRevision.Data.Length >= 4)
            {
                revision.DeviceCpuSoftRevision = new Revision(cpuRevision.Data[0], cpuRevision.Data[1]);
                revision.DeviceCpuHardRevision = new Revision(cpuRevision.Data[2], cpuRevision.Data[3]);
            }

            return revision;
        }

        /// <summary>
        /// Reads the revisions of the device (command 0 and the CPU revision command).
        /// </summary>
        /// <param name="deviceModel">The device model.</param>
        /// <returns>The revisions, or null when the device did not answer command 0.</returns>
        public static HartRevision ReadRevision(DeviceModelBase deviceModel)
        {
            HartTransactionResponse identifier = Send(deviceModel, ReadUniqueIdentifier, null);
            return ParseRevision(identifier, IsSuccess(identifier) ? Send(deviceModel, ReadCpuRevision, null) : null);
        }

        /// <summary>
        /// Gets the text of a HART unit code, e.g. 7 gives "bar"; unknown codes give the number.
        /// </summary>
        public static string UnitText(byte unitCode)
        {
            string text;
            return UnitTexts.TryGetValue(unitCode, out text) ? text : unitCode.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }

        #endregion
    }
}
