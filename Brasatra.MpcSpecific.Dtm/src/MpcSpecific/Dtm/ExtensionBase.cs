/*
 * Static helpers for a parameter model: ResourceToken shorthands, and change callbacks sharing one
 * five-argument signature that move values between parameters. Most callbacks treat a float
 * parameter as four bytes in BitConverter's machine byte order. The *FromSource callbacks read a
 * byte, a bit field or a 16-bit word out of referencingparameters[0] into the target.
 * UpdateSourceFromParticleParam and UpdateCoeffLcd go the other way and splice bytes back into a
 * target float.
 */
using System;
using System.Linq;
using SydaRio.DtmManager.Globalization;
using SydaRio.DtmManager.Parameter.Rules;
using SydaRio.DtmManager.Parameter.Types;
using System.Collections.Generic;
using SydaRio.DtmManager.Parameter.ParameterAccess;
using Brasatra.MpcSpecific.Dtm;


namespace MpcSpecific.Dtm
{
    public static class ExtensionBase
    {
        /// <summary>
        /// Wraps the text in a one-argument ResourceToken; UnitsEnumeration imports this with using
        /// static to build its captions.
        /// </summary>
        public static ResourceToken C(string constant)
        {
            return new ResourceToken(constant);
        }

        /// <summary>
        /// Like C, but passes the text as the second constructor argument.
        /// </summary>
        public static ResourceToken T(string constant)
        {
            return new ResourceToken("", constant);
        }

        /// <summary>
        /// Sets a float target's Unit to the caption of the selected entry of the enumeration whose
        /// Id equals state. state must be a string or null, or the cast throws. A missing Id, a
        /// match that is not an enumeration, or a target that is not a float leaves everything
        /// unchanged.
        /// </summary>
        public static void UpdateUnit(PropertyChangedInfo propertychangedinfo, IList<IParameter> referencingparameters, IParameter targetparameter, ushort targetpropertyid, Object state)
        {
            EnumerationOnlineParameter referencingParam = referencingparameters.FirstOrDefault(p => p.Id == (String)state) as EnumerationOnlineParameter;

            FloatOnlineParameter targetParam = targetparameter as FloatOnlineParameter;

            if (referencingParam == null || targetParam == null)
                return;

            targetParam.Unit = referencingParam.SelectedEntry.Caption;
        }
        /// <summary>
        /// Copies one byte of the float referencingparameters[0] into an enumeration, byte or bool
        /// target, calling each setter only on a change. bytePosition must be a boxed int from 0 to
        /// 3, and a source that is not a float yields byte 0. Example on a little-endian machine:
        /// 1.0f is stored as 00 00 80 3F, so position 3 gives 0x3F, which is 63.
        /// </summary>
        internal static void UpdateValueFromSource(PropertyChangedInfo propertychangedinfo, IList<IParameter> referencingparameters, IParameter targetparameter, ushort targetpropertyid, Object bytePosition)
        {
            byte sourceValue = 0;

            if (referencingparameters[0] is FloatOnlineParameter)
            {
                sourceValue = BitConverter.GetBytes((referencingparameters[0] as FloatOnlineParameter).Value)[(int)bytePosition];
            }
            
            if (targetparameter is EnumerationOnlineParameter)
            {
                EnumerationOnlineParameter targetParam = targetparameter as EnumerationOnlineParameter;

                // For the BaudRatesId target a zero byte is ignored and the current selection is
                // kept.
                if (targetParam.Id == ParameterIds.BaudRatesId && sourceValue == 0)
                {
                    return;
                }

                // Enumeration values are signed bytes (the unit list holds codes such as -19).
                if (targetParam.Value != (sbyte)sourceValue)
                {
                    targetParam.Value = (sbyte)sourceValue;
                }
            }

            if (targetparameter is ByteOnlineParameter)
            {
                ByteOnlineParameter targetParam = targetparameter as ByteOnlineParameter;

                if (targetParam.Value != sourceValue)
                {
                    targetParam.Value = sourceValue;
                }
            }

            if (targetparameter is BoolOnlineParameter)
            {
                BoolOnlineParameter targetParam = targetparameter as BoolOnlineParameter;

                bool sourceBool = Convert.ToBoolean(sourceValue);

                if (targetParam.Value != sourceBool)
                {
                    targetParam.Value = sourceBool;
                }
            }
        }

        /// <summary>
        /// Inverse of UpdateValueFromSource: the byte from an enumeration or byte source replaces
        /// only the byte at bytePosition in the target float. The other three bytes keep their
        /// values, so calls with different positions do not disturb each other. A source of neither
        /// type writes 0.
        /// </summary>
        internal static void UpdateSourceFromParticleParam(PropertyChangedInfo propertychangedinfo,
                                                           IList<IParameter> referencingparameters, IParameter targetparameter,
                                                           ushort targetpropertyid, Object bytePosition)
        {

            byte sourceValue = 0;

            if (referencingparameters[0] is EnumerationOnlineParameter)
            {
                // Only the low byte is kept: in an unchecked context a code of -19 becomes 237,
                // which the sbyte cast in UpdateValueFromSource turns back into -19.
                sourceValue = (Byte)(referencingparameters[0] as EnumerationOnlineParameter).Value;
            }

            if (referencingparameters[0] is ByteOnlineParameter)
            {
                sourceValue = (referencingparameters[0] as ByteOnlineParameter).Value;
            }

            if (targetparameter is FloatOnlineParameter)
            {
                FloatOnlineParameter targetParam = targetparameter as FloatOnlineParameter;

                byte[] sourceArray = BitConverter.GetBytes(targetParam.Value);
                sourceArray[(int)bytePosition] = sourceValue;

                float f = BitConverter.ToSingle(sourceArray, 0);

                if (targetParam.Value != f)
                {
                    targetParam.Value = f;
                }
            }
        }

        /// <summary>
        /// Rebuilds the target float from enumerations at referencingparameters[0] to [4], which
        /// must all exist. Byte 3 comes from [0], byte 2 from [1] and byte 1 from [2] and [3]. Byte
        /// 0 comes from [4], unless that value is 0, in which case the current byte 0 is kept.
        /// </summary>
        internal static void UpdateCoeffLcd(PropertyChangedInfo propertychangedinfo, IList<IParameter> referencingparameters,
                                            IParameter targetparameter, ushort targetpropertyid, Object bytePosition)
        {
            if (targetparameter is FloatOnlineParameter)
            {
                FloatOnlineParameter targetParam = targetparameter as FloatOnlineParameter;

                byte[] sourceArray = BitConverter.GetBytes(targetParam.Value);

                sourceArray[0] = (referencingparameters[4] as EnumerationOnlineParameter).Value != 0
                                        ? (Byte)(referencingparameters[4] as EnumerationOnlineParameter).Value
                                        : sourceArray[0];

                // + binds tighter than &, so this is ([2] + ([3] << 1)) & 0b111111. That places
                // [2] in bit 0 and [3] in bits 1 to 5, the fields UpdateLcdVar1ValueFromSource and
                // UpdateLcdVar2ValueFromSource read back. Example: [2] = 1 and [3] = 3 give 1 + 6
                // = 7.
                sourceArray[1] =
                    (Byte)
                    ((referencingparameters[2] as EnumerationOnlineParameter).Value +
                     ((referencingparameters[3] as EnumerationOnlineParameter).Value << 1) & 0b111111);

                sourceArray[2] = (Byte)(referencingparameters[1] as EnumerationOnlineParameter).Value;
                sourceArray[3] = (Byte)(referencingparameters[0] as EnumerationOnlineParameter).Value;

                float f = BitConverter.ToSingle(sourceArray, 0);

                if (targetParam.Value != f)
                {
                    targetParam.Value = f;
                }
            }
        }

        /// <summary>
        /// Reads a signed 16-bit word starting at bytePosition in the float source; positions 0 to
        /// 2 work and 3 throws. Example on a little-endian machine: 1.0f is 00 00 80 3F, so
        /// position 2 gives 0x3F80, which is 16256. A source that is not a float gives 0.
        /// </summary>
        internal static void UpdateInt16ValueFromSource(PropertyChangedInfo propertyChangedInfo, IList<IParameter> referencingParameters,
            IParameter targetParameter, ushort targetPropertyId, object bytePosition)
        {
            short sourceValue = 0;

            if (referencingParameters[0] is FloatOnlineParameter)
            {
                sourceValue = BitConverter.ToInt16(BitConverter.GetBytes((referencingParameters[0] as FloatOnlineParameter).Value), (int)bytePosition);
            }

            if (targetParameter is IntOnlineParameter)
            {
                IntOnlineParameter targetParam = targetParameter as IntOnlineParameter;

                if (targetParam.Value != sourceValue)
                {
                    targetParam.Value = (int)sourceValue;
                }
            }
        }

        /// <summary>
        /// Stores the parity code of the selected float byte in an enumeration target, assigning it
        /// even when the value is unchanged.
        /// </summary>
        internal static void UpdateParityMpc3FromSource(PropertyChangedInfo propertychangedinfo, IList<IParameter> referencingparameters, IParameter targetparameter, ushort targetpropertyid, Object bytePosition)
        {

            byte sourceValue = 0;

            if (referencingparameters[0] is FloatOnlineParameter)
            {
                sourceValue = BitConverter.GetBytes((referencingparameters[0] as FloatOnlineParameter).Value)[(int)bytePosition];
            }

            if (targetparameter is EnumerationOnlineParameter)
            {
                (targetparameter as EnumerationOnlineParameter).Value = GetParityFromRs2Mode(sourceValue);

            }
        }

        public enum RSMode2 : byte
        {
            NoneTwoStop = 0b00000010,
            OddOneStop = 0b00000100,
            EvenOneStop = 0b0000000,
            Bps1200 = 0b00100000,
            Bps2400 = 0b01000000,
            Bps4800 = 0b10000000
        }

        /// <summary>
        /// Masks bits 1 and 2, so the result is 0, 2, 4 or 6. The enum round trip returns the same
        /// number, including 6, which has no named member. Example: 0b00100010 gives 2,
        /// NoneTwoStop.
        /// </summary>
        private static int GetParityFromRs2Mode(byte value)
        {
            return Convert.ToByte((RSMode2)(byte)(value & 0b00000110));
        }

        /// <summary>
        /// Stores bit 0 of the selected float byte, so the target only gets 0 or 1.
        /// </summary>
        internal static void UpdateLcdVar1ValueFromSource(PropertyChangedInfo propertychangedinfo, IList<IParameter> referencingparameters, IParameter targetparameter, ushort targetpropertyid, Object bytePosition)
        {
            byte sourceValue = 0;

            if (referencingparameters[0] is FloatOnlineParameter)
            {
                sourceValue = BitConverter.GetBytes((referencingparameters[0] as FloatOnlineParameter).Value)[(int)bytePosition];
            }

            if (targetparameter is EnumerationOnlineParameter)
            {
                (targetparameter as EnumerationOnlineParameter).Value = (sourceValue & 0b00000001);
            }

        }

        /// <summary>
        /// Stores bits 1 to 5 of the selected byte, giving 0 to 31. Example: 0b00101011 shifts to
        /// 0b10101, which is 21.
        /// </summary>
        internal static void UpdateLcdVar2ValueFromSource(PropertyChangedInfo propertychangedinfo, IList<IParameter> referencingparameters, IParameter targetparameter, ushort targetpropertyid, Object bytePosition)
        {

            byte sourceValue = 0;

            if (referencingparameters[0] is FloatOnlineParameter)
            {
                sourceValue = BitConverter.GetBytes((referencingparameters[0] as FloatOnlineParameter).Value)[(int)bytePosition];
            }

            if (targetparameter is EnumerationOnlineParameter)
            {
                (targetparameter as EnumerationOnlineParameter).Value = ((sourceValue >> 1) & 0b00011111);
            }
        }
    }
}
