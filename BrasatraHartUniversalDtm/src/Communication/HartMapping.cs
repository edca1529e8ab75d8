/*
 * Maps the working copy's online parameters onto one batch of HART commands and back. The model
 * hands out a HartBusMappingJob. Its CreateTransactionRequests picks the commands that cover the
 * requested reads and writes, and it records, per request id, the parameters each command serves.
 * MapTransactionResponses then matches each answer to those parameters by id, sets or clears their
 * error text and, on success, decodes the data bytes into them. After that single mapping pass the
 * job reports that it needs no more transactions, so each job runs exactly one batch.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Brasatra.HartDevice.Dtm.Shared;
using Brasatra.HartUniversal.Dtm.Commands;
using Fdt;
using Fdt.Communication;
using Fdt.Communication.Hart;
using SydaRio.DtmManager.Communication.BusMapping;
using SydaRio.DtmManager.Globalization;
using SydaRio.DtmManager.Parameter.Types;
using MptIds = Brasatra.MptSpecific.Dtm.ParameterIds;
using MpcIds = Brasatra.MpcSpecific.Dtm.ParameterIds;

namespace Brasatra.HartUniversal.Dtm.Communication
{
    /// <summary>
    /// Bus mapping of the online parameters onto HART commands.
    /// </summary>
    internal class HartMapping : BusMappingModelBase
    {
        /// <summary>
        /// Creates the job that reads or writes the requested parameters.
        /// </summary>
        public override BusMappingJobBase CreateBusMappingJob(BusMappingJobBasicInitData basicInitData)
        {
            // Each call gives a new job with its own request table and done flag, so no state
            // carries over between mapping runs.
            return new HartBusMappingJob(basicInitData);
        }
    }

    /// <summary>
    /// Reads and writes parameters in one batch of HART commands:
    /// command 0 (identification: revisions at data bytes 4 to 7, device id at 9),
    /// command 3 (loop current at 0, PV at data byte 5, SV at 10, TV at 15, QV at 20, units before each variable),
    /// command 40 (fixed current, float), command 141 (Mpc loop current trim points, two floats),
    /// commands 142/143 (Mpt input range, sensor connection and CJC type, one byte each) and
    /// command 80 (Mpt sensor trim points of input 1 or 2: variable, unit, lower, upper).
    /// </summary>
    internal class HartBusMappingJob : BusMappingJobBase
    {
        #region Fields

        /// <summary>
        /// A read of any one of these ids sends command 3 once, and the answer's error text is then
        /// set on all five ids present in the working copy.
        /// </summary>
        private static readonly string[] DynamicVariableIds = { ParameterIds.PrimaryVariableId, ParameterIds.PrimaryVariableLoopCurrentId, ParameterIds.SecondaryVariableId, ParameterIds.ThirdVariableId, ParameterIds.FourthVariableId };
        private static readonly string[] IdentificationIds = { ParameterIds.UniversalRevisionId, ParameterIds.DeviceRevisionId, ParameterIds.SoftwareRevisionId, ParameterIds.HardwareRevisionId, ParameterIds.DeviceIdentificationNumberId };
        private static readonly string[] CurrentTrimIds = { MpcIds.CurrentLowerTrimPointId, MpcIds.CurrentUpperTrimPointId };
        private static readonly string[] InputConfigurationIds = { MptIds.InputRangesId, MptIds.SensorConnectionsId, MptIds.CJCTypesId };
        private static readonly string[][] SensorTrimIds =
        {
            new[] { MptIds.SensorLowerTrimPointInput1Id, MptIds.SensorUpperTrimPointInput1Id },
            new[] { MptIds.SensorLowerTrimPointInput2Id, MptIds.SensorUpperTrimPointInput2Id }
        };

        // The parameters each sent request serves, by request id.
        private readonly Dictionary<string, string[]> _served = new Dictionary<string, string[]>();
        /// <summary>
        /// Stays false until responses have been mapped; the two properties below derive from it,
        /// ending the job after one batch.
        /// </summary>
        private bool _done;

        #endregion

        #region Constructors

        public HartBusMappingJob(BusMappingJobBasicInitData basicInitData) : base(basicInitData)
        {
        }

        #endregion

        #region Properties

        public override bool NeedMoreTransactions
        {
            get { return !_done; }
        }

        public override int PercentTransactionsCreation
        {
            get { return _done ? 100 : 0; }
        }

        #endregion

        #region Methods

        protected override FdtList<TransactionRequest> CreateTransactionRequests()
        {
            var requests = new FdtList<TransactionRequest>();
            // Requested ids go into sets so each group test below is one Overlaps call, true when
            // any id of the group is asked for.
            var reads = new HashSet<string>(ReadRequests.Select(r => r.ParameterId));
            var writes = new HashSet<string>(WriteRequests.Select(r => r.ParameterId));

            if (reads.Overlaps(IdentificationIds))
            {
                Add(requests, HartTransactions.ReadUniqueIdentifier, null, IdentificationIds);
            }

            if (reads.Overlaps(DynamicVariableIds))
            {
                Add(requests, HartTransactions.ReadDynamicVariables, null, DynamicVariableIds);
            }

            if (reads.Overlaps(CurrentTrimIds))
            {
                Add(requests, HartTransactions.ReadCurrentTrimPoints, null, CurrentTrimIds);
            }

            if (writes.Contains(ParameterIds.FixedCurrentId))
            {
                var data = new byte[Conversion.SizeFloat];
                Conversion.SetFloat(Float(ParameterIds.FixedCurrentId), data, 0);
                Add(requests, (byte)CommandNumbers.LoopTest, data, new[] { ParameterIds.FixedCurrentId });
            }

            // A write takes precedence over a read of the same group; Map decodes the write answer
            // like the read answer, so requested reads are still filled.
            if (writes.Overlaps(InputConfigurationIds))
            {
                // The three bytes follow the order of InputConfigurationIds and take the working
                // copy's current values, so writing one of them also sends the other two with
                // their current values.
                byte[] data = InputConfigurationIds.Select(id => (byte)((EnumerationOnlineParameter)WorkingCopy.ParameterAccess.GetParameter(id)).Value).ToArray();
                Add(requests, HartTransactions.WriteInputConfiguration, data, InputConfigurationIds);
            }
            else if (reads.Overlaps(InputConfigurationIds))
            {
                Add(requests, HartTransactions.ReadInputConfiguration, null, InputConfigurationIds);
            }

            // The loop index doubles as the request data byte naming the input: 0 for the Input1
            // pair, 1 for the Input2 pair.
            for (byte input = 0; input < SensorTrimIds.Length; input++)
            {
                if (reads.Overlaps(SensorTrimIds[input]))
                {
                    Add(requests, HartTransactions.ReadDeviceVariableTrimPoints, new[] { input }, SensorTrimIds[input]);
                }
            }

            return requests;
        }

        protected override void MapTransactionResponses(FdtList<TransactionResponse> results, FdtList<TransactionRequest> requests)
        {
            foreach (HartTransactionResponse response in results.OfType<HartTransactionResponse>())
            {
                string[] ids;
                // Answers without an id, or with an id this job did not create, are ignored.
                if (response.Id == null || !_served.TryGetValue(response.Id, out ids))
                {
                    continue;
                }

                // A communication error comes first, then any nonzero response code as translated
                // text, built without a resource provider so only the DTM's own texts are used;
                // for example code 64 on command 141 gives the CommandResult text for 141. Null
                // means success.
                string error = response.ErrorInformation != null
                    ? response.ErrorInformation.Description ?? response.ErrorInformation.ErrorCode
                    : response.ResponseCode != 0 ? ((int)response.CommandNumber).GetTranlatatedTextForResponseCode(response.ResponseCode, null) : null;
                foreach (string id in ids)
                {
                    var parameter = WorkingCopy.ParameterAccess.GetParameter(id) as ParameterBase;
                    if (parameter != null)
                    {
                        // Writing null here clears an error text left from an earlier run.
                        parameter.ErrorInfo = error;
                    }
                }

                if (error == null)
                {
                    // A null data array becomes empty, so every length check in Map fails and
                    // nothing is set.
                    Map(response.CommandNumber, response.Data ?? new byte[0]);
                }
            }

            _done = true;
        }

        private void Map(byte command, byte[] data)
        {
            switch (command)
            {
                case HartTransactions.ReadDynamicVariables:
                    SetFloat(ParameterIds.PrimaryVariableLoopCurrentId, data, 0, null);
                    // Layout of a full answer: bytes 0-3 loop current, 4 PV unit, 5-8 PV, 9 SV
                    // unit, 10-13 SV, and so on up to the QV at 20-23. A 14-byte answer sets the
                    // current, PV and SV; TV and QV keep their old values because both the unit
                    // and float length checks fail.
                    SetFloat(ParameterIds.PrimaryVariableId, data, 5, data.Length > 4 ? HartTransactions.UnitText(data[4]) : null);
                    SetFloat(ParameterIds.SecondaryVariableId, data, 10, data.Length > 9 ? HartTransactions.UnitText(data[9]) : null);
                    SetFloat(ParameterIds.ThirdVariableId, data, 15, data.Length > 14 ? HartTransactions.UnitText(data[14]) : null);
                    SetFloat(ParameterIds.FourthVariableId, data, 20, data.Length > 19 ? HartTransactions.UnitText(data[19]) : null);
                    break;
                case HartTransactions.ReadUniqueIdentifier:
                    // Shorter answers leave all five identification values unchanged.
                    if (data.Length >= 12)
                    {
                        SetInt(ParameterIds.UniversalRevisionId, data[4]);
                        SetInt(ParameterIds.DeviceRevisionId, data[5]);
                        SetInt(ParameterIds.SoftwareRevisionId, data[6]);
                        // The hardware revision sits in the upper five bits: 0x2A shifts right by
                        // three to 5.
                        SetInt(ParameterIds.HardwareRevisionId, data[7] >> 3);
                        SetInt(ParameterIds.DeviceIdentificationNumberId, (int)Conversion.Get24BitUInt(data, 9));
                    }

                    break;
                case (byte)CommandNumbers.LoopTest:
                    SetFloat(ParameterIds.FixedCurrentId, data, 0, null);
                    break;
                case HartTransactions.ReadCurrentTrimPoints:
                    SetFloat(MpcIds.CurrentLowerTrimPointId, data, 0, null);
                    SetFloat(MpcIds.CurrentUpperTrimPointId, data, 4, null);
                    break;
                case HartTransactions.ReadInputConfiguration:
                case HartTransactions.WriteInputConfiguration:
                    // Bounded by both lengths, so a short answer sets only the leading parameters
                    // in InputConfigurationIds order.
                    for (int i = 0; i < InputConfigurationIds.Length && i < data.Length; i++)
                    {
                        ((EnumerationOnlineParameter)WorkingCopy.ParameterAccess.GetParameter(InputConfigurationIds[i])).Value = data[i];
                    }

                    break;
                case HartTransactions.ReadDeviceVariableTrimPoints:
                    // Byte 0 echoes the input and selects the id pair, byte 1 is the unit, and the
                    // lower and upper floats follow at 2 and 6. An answer naming input 1 fills the
                    // Input2 pair; an index of 2 or more is ignored.
                    if (data.Length >= 10 && data[0] < SensorTrimIds.Length)
                    {
                        string unit = HartTransactions.UnitText(data[1]);
                        SetFloat(SensorTrimIds[data[0]][0], data, 2, unit);
                        SetFloat(SensorTrimIds[data[0]][1], data, 6, unit);
                    }

                    break;
            }
        }

        private void Add(FdtList<TransactionRequest> requests, byte command, byte[] data, string[] parameterIds)
        {
            var request = new HartTransactionRequest { Id = Guid.NewGuid().ToString(), CommandNumber = command, Data = data ?? new byte[0] };
            // Guid ids keep the key unique, so Add cannot collide; only ids that have a parameter
            // in the working copy are stored.
            _served.Add(request.Id, parameterIds.Where(id => WorkingCopy.ParameterAccess.GetParameter(id) != null).ToArray());
            requests.Add(request);
        }

        private float Float(string id)
        {
            // Supplies the value to send from the working copy, not from the device.
            return ((FloatOnlineParameter)WorkingCopy.ParameterAccess.GetParameter(id)).Value;
        }

        private void SetInt(string id, int value)
        {
            var parameter = WorkingCopy.ParameterAccess.GetParameter(id) as IntOnlineParameter;
            if (parameter != null)
            {
                parameter.Value = value;
            }
        }

        private void SetFloat(string id, byte[] data, int index, string unit)
        {
            var parameter = WorkingCopy.ParameterAccess.GetParameter(id) as FloatOnlineParameter;
            // A missing parameter or a too-short answer leaves the old value and unit untouched.
            if (parameter == null || data.Length < index + Conversion.SizeFloat)
            {
                return;
            }

            parameter.Value = Conversion.GetFloat(data, index);
            // A null unit keeps the parameter's existing unit, as for the loop current and the
            // trim points of command 141.
            if (unit != null)
            {
                parameter.Unit = new ResourceToken(unit);
            }
        }

        #endregion
    }
}
