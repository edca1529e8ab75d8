using System;
using Brasatra.ModbusDevice.Dtm.Shared;

namespace Brasatra.ModbusDevice.Dtm.Configuration
{
    public static class DeviceCasing
    {
        #region Metody publiczne

        /// <summary>
        /// Returns the electronics-type code for a Modbus transmitter model name, or the name itself
        /// when the model is not listed. A null name matches no case and comes back as null.
        /// </summary>
        public static String GetDtmElectrnicType(String DeviceName)
        {
            // The model names are the ones CommunicationProvider.ConvertIdWithType gives for the
            // product codes; matching is exact and case-sensitive.
            switch(DeviceName)
            {
                case "PC-28.Modbus":
                case "PR-28.Modbus":
                case "SG-25.Modbus":
                case "SG-25S.Modbus":
                case "PC-28.Modbus-ALW":
                case "PR-28.Modbus-ALW":
                case "PC-28.Modbus16":
                case "PR-28.Modbus16":
                case "PC-28.Modbus.ALM":
                case "APC-2000ALM":
                case "APR-2000ALM":
                case "APR-2000ALM/G":
                    return Constants.Mpc3ModbusDeviceName;
                case Constants.Pem1000DeviceName:
                    return Constants.Pem1000DeviceName;
                case Constants.Pem500DeviceName:
                    return Constants.Pem500DeviceName;
                // Unknown models pass through unchanged.
                default:
                    return DeviceName;
            }
        }
        #endregion
    }
}
