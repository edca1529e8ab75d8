/*
 * Builds the table that links each device parameter ID to a Modbus address, always at bit position
 * 0 with a 32-bit length and single-precision float converters for reading and writing.
 * SetupBusMapping fills the inherited Mappings list with holding-register entries and coefficient
 * entries. The two kinds use different mapping types, so the same address number can appear in
 * both. CreateBusMappingJob then passes that list, together with the network data kept from the
 * constructor, to a new MpcModbusBusMappingJob.
 */
using System.Collections.Generic;
using Fdt.Dtm.Network;
using SydaRio.DtmManager.Communication.BusMapping;
using SydaRio.DtmManager.Communication.Modbus;
using SydaRio.DtmManager.Communication.Modbus.ParameterMapping;

namespace Brasatra.MpcSpecific.Dtm.Mappings
{
	public class MpcMapping : ModbusBusMappingModel
	{
		/// <summary>
		/// Read only in CreateBusMappingJob; the constructor stores it without checking for null.
		/// </summary>
		private INetworkData _networkData;

		public MpcMapping(INetworkData networkData)
		{
			_networkData = networkData;
		}

		/// <summary>
		/// The float converters read one 32-bit value from two 16-bit registers, so holding
		/// addresses step by 2: 0x0000, 0x0002 up to 0x000e, then 0x0018 and 0x001a. No entry is
		/// added for 0x0010 to 0x0016.
		/// </summary>
		public override void SetupBusMapping()
		{
			// HOLDING
			/*Extract the value from two consecutive registers at once using the Single converter.*/
			//percent range
			Mappings.Add(CreateHoldingRegisterParameterMapping(ParameterIds.PercentRangeId, 0x0000, 0, 32, ModbusMappingConverters.ConvertToSingle,
				ModbusMappingConverters.ConvertFromSingle));

			//output value
			Mappings.Add(CreateHoldingRegisterParameterMapping(ParameterIds.PvId, 0x0002, 0, 32, ModbusMappingConverters.ConvertToSingle,
				ModbusMappingConverters.ConvertFromSingle));

			//pressure val
			Mappings.Add(CreateHoldingRegisterParameterMapping(ParameterIds.Sensor2PressureId, 0x0004, 0, 32, ModbusMappingConverters.ConvertToSingle,
				ModbusMappingConverters.ConvertFromSingle));

			//tv
			Mappings.Add(CreateHoldingRegisterParameterMapping(ParameterIds.tvId, 0x0006, 0, 32, ModbusMappingConverters.ConvertToSingle,
				ModbusMappingConverters.ConvertFromSingle));

			//sv
			Mappings.Add(CreateHoldingRegisterParameterMapping(ParameterIds.SvId, 0x0008, 0, 32, ModbusMappingConverters.ConvertToSingle,
				ModbusMappingConverters.ConvertFromSingle));

			//temp val
			Mappings.Add(CreateHoldingRegisterParameterMapping(ParameterIds.Sensor2TempId, 0x000a, 0, 32, ModbusMappingConverters.ConvertToSingle,
				ModbusMappingConverters.ConvertFromSingle));

			//zero shift value
			Mappings.Add(CreateHoldingRegisterParameterMapping(ParameterIds.UserPressureShiftId, 0x000c, 0, 32, ModbusMappingConverters.ConvertToSingle,
				ModbusMappingConverters.ConvertFromSingle));

			//output current / current loop
			Mappings.Add(CreateHoldingRegisterParameterMapping(ParameterIds.CurrentLoopId, 0x000e, 0, 32, ModbusMappingConverters.ConvertToSingle,
				ModbusMappingConverters.ConvertFromSingle));

			//URL (Upper Range Limit)
			Mappings.Add(CreateHoldingRegisterParameterMapping(ParameterIds.UpperSensorLimitId, 0x0018, 0, 32, ModbusMappingConverters.ConvertToSingle,
				ModbusMappingConverters.ConvertFromSingle));

			//LRL (Lower Range Limit)
			Mappings.Add(CreateHoldingRegisterParameterMapping(ParameterIds.LowerSensorLimitId, 0x001a, 0, 32, ModbusMappingConverters.ConvertToSingle,
				ModbusMappingConverters.ConvertFromSingle));


			// COEFFICIENTS
			Mappings.Add(CreateCoefficientsParameterMapping(ParameterIds.LowerRangeValueId, 0x0005, 0, 32, ModbusMappingConverters.ConvertToSingle,
				ModbusMappingConverters.ConvertFromSingle));

			// Coefficient addresses step by 1 and are added out of address order: 0x0005 comes
			// before 0x0004 here, and Damping at 0x0000 is added after both.
			Mappings.Add(CreateCoefficientsParameterMapping(ParameterIds.UpperRangeValueId, 0x0004, 0, 32, ModbusMappingConverters.ConvertToSingle,
				ModbusMappingConverters.ConvertFromSingle));

			Mappings.Add(CreateCoefficientsParameterMapping(ParameterIds.MaxWorkTempId, 0x0006, 0, 32, ModbusMappingConverters.ConvertToSingle,
				ModbusMappingConverters.ConvertFromSingle));

			Mappings.Add(CreateCoefficientsParameterMapping(ParameterIds.MinWorkTempId, 0x0007, 0, 32, ModbusMappingConverters.ConvertToSingle,
				ModbusMappingConverters.ConvertFromSingle));

			// With Damping at 0x0000 and MinSpan at 0x0003, no coefficient entry uses 0x0001 or
			// 0x0002.
			Mappings.Add(CreateCoefficientsParameterMapping(ParameterIds.DampingId, 0x0000, 0, 32, ModbusMappingConverters.ConvertToSingle,
				ModbusMappingConverters.ConvertFromSingle));

			Mappings.Add(CreateCoefficientsParameterMapping(ParameterIds.MinSpanId, 0x0003, 0, 32, ModbusMappingConverters.ConvertToSingle,
				ModbusMappingConverters.ConvertFromSingle));


			// The auxiliary coefficients use 0x80 to 0x83 and 0x88 to 0x89. No
			// AuxilaryCoefficients3Id entry is added, and AuxilaryCoefficients6Id takes 0x83,
			// between indices 2 and 4.
			Mappings.Add(CreateCoefficientsParameterMapping(ParameterIds.AuxilaryCoefficients0Id, 0x80, 0, 32, ModbusMappingConverters.ConvertToSingle,
				ModbusMappingConverters.ConvertFromSingle));

			Mappings.Add(CreateCoefficientsParameterMapping(ParameterIds.AuxilaryCoefficients1Id, 0x81, 0, 32, ModbusMappingConverters.ConvertToSingle,
				ModbusMappingConverters.ConvertFromSingle));

			Mappings.Add(CreateCoefficientsParameterMapping(ParameterIds.AuxilaryCoefficients2Id, 0x82, 0, 32, ModbusMappingConverters.ConvertToSingle,
				ModbusMappingConverters.ConvertFromSingle));

			Mappings.Add(CreateCoefficientsParameterMapping(ParameterIds.AuxilaryCoefficients4Id, 0x88, 0, 32, ModbusMappingConverters.ConvertToSingle,
				ModbusMappingConverters.ConvertFromSingle));

			Mappings.Add(CreateCoefficientsParameterMapping(ParameterIds.AuxilaryCoefficients5Id, 0x89, 0, 32, ModbusMappingConverters.ConvertToSingle,
				ModbusMappingConverters.ConvertFromSingle));

			Mappings.Add(CreateCoefficientsParameterMapping(ParameterIds.AuxilaryCoefficients6Id, 0x83, 0, 32, ModbusMappingConverters.ConvertToSingle,
				ModbusMappingConverters.ConvertFromSingle));

			// This reuses 0x80 from AuxilaryCoefficients0Id, so two parameter IDs share one
			// coefficient address. The next entry does the same with 0x83 and
			// AuxilaryCoefficients6Id.
			Mappings.Add(CreateCoefficientsParameterMapping(ParameterIds.AuxilaryCoefficients0OfflineId, 0x80, 0, 32,
				ModbusMappingConverters.ConvertToSingle,
				ModbusMappingConverters.ConvertFromSingle));

			Mappings.Add(CreateCoefficientsParameterMapping(ParameterIds.AuxilaryCoefficients6OfflineId, 0x83, 0, 32,
				ModbusMappingConverters.ConvertToSingle,
				ModbusMappingConverters.ConvertFromSingle));

		}
		/// <summary>
		/// Mirrors the base-class CreateHoldingRegisterParameterMapping so both lists are built the
		/// same way. TValueType is inferred from the converter delegates, which are the Single
		/// converters at every call here.
		/// </summary>
		private static CoefficientsParameterMapping<TValueType> CreateCoefficientsParameterMapping<TValueType>(string parameterId, 
			ushort address, int bitPosition, int bitLength, 
			ConvertToTargetType<TValueType> convertToTargetType, 
			ConvertFromTargetType<TValueType> convertFromTargetType)
		{
			return new CoefficientsParameterMapping<TValueType>(parameterId, address, bitPosition, bitLength, convertToTargetType, convertFromTargetType);
		}

		public override BusMappingJobBase CreateBusMappingJob(BusMappingJobBasicInitData basicInitData)
		{
			// The job gets this class's Mappings, and MpcModbusBusMappingFactory later builds
			// MpcModbusTransactionCreator from the job's Mappings. Entries must therefore be added
			// by SetupBusMapping before the job is created, or its transactions will not cover
			// them.
			return new MpcModbusBusMappingJob(basicInitData, Mappings, _networkData);
		}

		public IList<ModbusParameterMappingBase> GetMappings()
		{
			// Returns the inherited Mappings property itself, so callers see this class's entries
			// only after SetupBusMapping has run.
			return Mappings;
		}

	}
}
