/*
 * Static helpers for building resource tokens and for parameter update callbacks. Every callback
 * shares one signature: change info, the list of referencing parameters, the target parameter, a
 * property id and a state object. Each callback reads the referencing parameters by position and
 * writes a value, unit or property into the target. The position order in the list is part of each
 * callback's contract. The date-time pair splits a date into six integer parameters and joins them
 * back, using the same property id 17 and the same 2000 year offset.
 */
using System.Collections.Generic;
using System.Diagnostics;
using SydaRio.DtmManager.Globalization;
using SydaRio.DtmManager.Parameter.Types;
using SydaRio.DtmManager.Parameter.Rules;

namespace PemSpecific.Dtm
{
    public static class ExtensionBase
    {
        /// <summary>
        /// Wraps the constant in a ResourceToken through the one-argument constructor.
        /// </summary>
        public static ResourceToken C(string constant)
        {
            return new ResourceToken(constant);
        }

        /// <summary>
        /// Uses the two-argument constructor, with an empty string first and the constant second.
        /// </summary>
        public static ResourceToken T(string constant)
        {
            return new ResourceToken("", constant);
        }
        
        /// <summary>
        /// Sets the target bool to one bit of the first referencing parameter, with the bit index
        /// taken from state. State must be a boxed int, and the cast runs before the null check.
        /// For example, flags 0x14 with bit 2 gives 0x14 &amp; 0x04 = 4, so true; with bit 3 it
        /// gives 0, so false.
        /// </summary>
        internal static void UpdateStatusBits(PropertyChangedInfo propertyChangedInfo,
            IList<IParameter> referencingParameters, IParameter targetParameter, ushort targetPropertyId, object state)
        {
            BoolOnlineParameter bitParameter = targetParameter as BoolOnlineParameter;
            LongOnlineParameter flags = referencingParameters[0] as LongOnlineParameter;
            int flagBit = (int) state;
            if (bitParameter == null || flags == null)
            {
                return;
            }
            bitParameter.Value = (flags.Value & (1 << flagBit)) != 0;
        }

        /// <summary>
        /// When the reference is an enumeration, the target's unit is the selected entry's caption,
        /// with "User unit" replaced by the string value held in state. For example, the caption
        /// "User unit/h" with a state value of "L" gives "L/h". When the reference is a string
        /// parameter, its value becomes the unit. Any other reference type leaves the target
        /// unchanged.
        /// </summary>
        public static void UpdateUnit(PropertyChangedInfo propertyChangedInfo, IList<IParameter> referencingParameters,
            IParameter targetParameter, ushort targetPropertyId, object state)
        {
            IParameter referenceParameter = referencingParameters[0];
            FloatOnlineParameter targetFloatParameter = targetParameter as FloatOnlineParameter;
            StringOnlineParameter localReferenceParameter = state as StringOnlineParameter;
            if (referenceParameter is EnumerationOnlineParameter)
            {
                EnumerationOnlineParameter enumerationParameter = referenceParameter as EnumerationOnlineParameter;
                if (referenceParameter == null || targetFloatParameter == null)
                {
                    return;
                }
                ResourceToken unit = enumerationParameter.SelectedEntry.Caption;
                if (unit.ConstantValue.Contains("User unit"))
                {
                    unit = new ResourceToken(unit.ConstantValue.Replace("User unit", localReferenceParameter.Value));
                }
                targetFloatParameter.Unit = unit;
            }
            else if (referenceParameter is StringOnlineParameter)
            {
                StringOnlineParameter referenceStringParam = referenceParameter as StringOnlineParameter;
                targetFloatParameter.Unit = new ResourceToken(referenceStringParam.Value);
            }
        }

        /// <summary>
        /// Expects the flow-unit enumeration at index 0 and the user unit string at index 1. The
        /// unit is replaced by the user string only when the enumeration value is exactly 17; any
        /// other value keeps the current unit.
        /// </summary>
        public static void UpdateTotalizersUnitOnStart(PropertyChangedInfo propertyChangedInfo, IList<IParameter> referencingParameters,
            IParameter targetParameter, ushort targetPropertyId, object state)
        {
            EnumerationOnlineParameter flowUnitParameter = referencingParameters[0] as EnumerationOnlineParameter;
            StringOnlineParameter userUnitValue = referencingParameters[1] as StringOnlineParameter;
            FloatOnlineParameter targetFloatParameter = targetParameter as FloatOnlineParameter;
            // The assert only acts in debug builds; in other builds a missing target is caught by
            // the null test below.
            Debug.Assert(targetFloatParameter != null);
            if (flowUnitParameter != null && userUnitValue != null && targetFloatParameter != null)
            {
                if (flowUnitParameter.Value == 17)
                {
                    targetFloatParameter.Unit = new ResourceToken( userUnitValue.Value);
                }
            }
        }

        /// <summary>
        /// Applies only when the enumeration value is between 68 and 71 inclusive. It keeps the
        /// part of the current unit after the first '/' and puts the user unit in front of it.
        /// </summary>
        public static void UpdateFlowUnitOnStart(PropertyChangedInfo propertyChangedInfo, IList<IParameter> referencingParameters,
            IParameter targetParameter, ushort targetPropertyId, object state)
        {
            EnumerationOnlineParameter flowUnitParameter = referencingParameters[0] as EnumerationOnlineParameter;
            StringOnlineParameter userUnitValue = referencingParameters[1] as StringOnlineParameter;
            FloatOnlineParameter targetFloatParameter = targetParameter as FloatOnlineParameter;
            Debug.Assert(targetFloatParameter != null);
            if (flowUnitParameter != null && userUnitValue != null && targetFloatParameter != null)
            {
                if (flowUnitParameter.Value >= 68
                    && flowUnitParameter.Value <= 71)
                {
                    // The current unit must contain a '/', or index 1 does not exist. Only the
                    // segment between the first and second slash is kept, so "a/b/c" with user
                    // unit "kg" becomes "kg/b".
                    var splittedUnit = targetFloatParameter.Unit.ConstantValue.Split('/');
                    targetFloatParameter.Unit = new ResourceToken(string.Format("{0}/{1}",
                        userUnitValue.Value,
                        splittedUnit[1]));
                }
            }
        }

        public static void QuickEmptyPipeUpdate(PropertyChangedInfo propertyChangedInfo, IList<IParameter> referencingParameters,
            IParameter targetParameter, ushort targetPropertyId, object state)
        {
            BoolOnlineParameter referenceParameter = referencingParameters[0] as BoolOnlineParameter;
            BoolOnlineParameter targetBoolParameter = targetParameter as BoolOnlineParameter;
            if (referenceParameter == null || targetBoolParameter == null)
            {
                return;
            }
            targetBoolParameter.Value = referenceParameter.Value;
        }

        /// <summary>
        /// Has the same body as QuickEmptyPipeUpdate: it copies the referencing bool into the
        /// target bool, and does nothing if either is not a BoolOnlineParameter.
        /// </summary>
        public static void QuickEmptyPipeCmdUpdate(PropertyChangedInfo propertyChangedInfo, IList<IParameter> referencingParameters,
            IParameter targetParameter, ushort targetPropertyId, object state)
        {
            BoolOnlineParameter referenceParameter = referencingParameters[0] as BoolOnlineParameter;
            BoolOnlineParameter targetBoolParameter = targetParameter as BoolOnlineParameter;
            if (referenceParameter == null || targetBoolParameter == null)
            {
                return;
            }
            targetBoolParameter.Value = referenceParameter.Value;
        }

        /// <summary>
        /// Builds the target string as "m3/" plus the reference value, so "imp" gives "m3/imp".
        /// </summary>
        public static void UpdateUserCoefficientUnit(PropertyChangedInfo propertyChangedInfo, IList<IParameter> referencingParameters, IParameter targetParameter, ushort targetPropertyId, object state)
        {
            StringOnlineParameter referenceParameter = referencingParameters[0] as StringOnlineParameter;
            StringOnlineParameter targetStringParameter = targetParameter as StringOnlineParameter;
            if (targetStringParameter == null || referenceParameter == null)
            {
                return;
            }
            targetStringParameter.Value = "m3/" + referenceParameter.Value;
        }

        /// <summary>
        /// Reads six integers by position, at property 17 with a default of -1: hour, minute,
        /// second, year offset, month and day. A year value of 24 becomes 2024.
        /// </summary>
        public static void UdpateDateTime(PropertyChangedInfo propertyChangedInfo, IList<IParameter> referencingParameters, IParameter targetParameter, ushort targetPropertyId, object state)
        {
            DateTimeOnlineParameter targetDateTimeParameter = targetParameter as DateTimeOnlineParameter;
            int hour = referencingParameters[0].TryGetValue<int>((ushort)17, -1);
            int minute = referencingParameters[1].TryGetValue<int>((ushort)17, -1);
            int second = referencingParameters[2].TryGetValue<int>((ushort)17, -1);
            int year = referencingParameters[3].TryGetValue<int>((ushort)17, -1) + 2000;
            int month = referencingParameters[4].TryGetValue<int>((ushort)17, -1);
            int day = referencingParameters[5].TryGetValue<int>((ushort)17, -1);
            // A zero month or day skips the update. Any other value must fall within DateTime's
            // valid ranges, or the constructor throws.
            if (month != 0 && day != 0)
            {
                targetDateTimeParameter.Value = new System.DateTime(year, month, day, hour, minute, second);
            }
        }

        /// <summary>
        /// Does the reverse of UdpateDateTime. The text after the first '_' in the target id
        /// selects which part of the date-time to write into property 17, so "X_mm" receives the
        /// minute.
        /// </summary>
        public static void UdpateDateTimeParticles(PropertyChangedInfo propertyChangedInfo, IList<IParameter> referencingParameters, IParameter targetParameter, ushort targetPropertyId, object state)
        {
            var referenceParameter = referencingParameters[0] as DateTimeOnlineParameter;
            var dateTime = referenceParameter.Value;
            // The id must contain a '_'. A suffix that matches no case leaves the target
            // untouched.
            string targetName = targetParameter.Id.Split('_')[1];
            switch (targetName)
            {
                case "HH":
                    targetParameter.SetProperty<int>((ushort)17, dateTime.Hour);
                    break;
                case "mm":
                    targetParameter.SetProperty<int>((ushort)17, dateTime.Minute);
                    break;
                case "ss":
                    targetParameter.SetProperty<int>((ushort)17, dateTime.Second);
                    break;
                case "yyyy":
                    // Stores the year minus 2000, matching the +2000 that UdpateDateTime adds
                    // back.
                    targetParameter.SetProperty<int>((ushort)17, dateTime.Year - 2000);
                    break;
                case "MM":
                    targetParameter.SetProperty<int>((ushort)17, dateTime.Month);
                    break;
                case "dd":
                    targetParameter.SetProperty<int>((ushort)17, dateTime.Day);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// A selected entry value of 7 or 8 gives "m3/h", and any other value gives "m3". The
        /// result is wrapped by C and written to property 3 of the target, which must be a
        /// FloatOfflineParameter.
        /// </summary>
        public static void UdpateBinaryParameter(PropertyChangedInfo propertyChangedInfo, IList<IParameter> referencingParameters, IParameter targetParameter, ushort targetPropertyId, object state)
        {
            var referenceParameter = referencingParameters[0] as EnumerationOfflineParameter;
            string unit = referenceParameter.SelectedEntry.Value == 7
                ? "m3/h" : referenceParameter.SelectedEntry.Value == 8
                ? "m3/h" : "m3";
            (targetParameter as FloatOfflineParameter).SetProperty<ResourceToken>((ushort)3, C(unit));
        }
    }
}
