/*
 * Translates a device model name into the electronics type identifier for the DTM configuration,
 * using one stateless lookup with no shared state. Several model names can share one identifier,
 * and names not listed come back unchanged.
 */
using System;

namespace Brasatra.HartDevice.Dtm.Configuration
{
    public static class DeviceCasing
    {
        #region Metody publiczne

        /// <summary>
        /// Matching is exact and case-sensitive, so "li-24", or "Li-24" with a trailing space,
        /// falls through to the default. A null name also reaches the default and is returned as
        /// null.
        /// </summary>
        public static String GetDtmElectrnicType(String DeviceName)
        {
            switch(DeviceName)
            {
                case "Li-24":
                case "Li-24/Ex":
                    return "Mpt2";
                case "APT-2000ALW":
                    return "Mpt3";
                case "Li-24ALW":
                    return "Mpt5";
                case "Li-24L":
                    return "Mpt8";
                case "Li-24G":
                    return "Mpt7";
                case "Li-24L/Ex":
                    return "Mpt9";
                case "Li-24G/Ex":
                    return "Mpt10";
                // The Li-24L and Li-24G SAFETY variants get their own "Sil" identifiers. On the
                // pressure side, the SAFETY names below share Mpc5 with their plain models.
                case "Li-24L SAFETY":
                    return "Mpt9Sil";
                case "Li-24G SAFETY":
                    return "Mpt10Sil";
                case "SG-25.Smart":
                case "SG-25S.Smart":
                case "SG-25S.Smart/Tytan":
                case "SG-25C.Smart":
                case "PC-28.Smart/PD":
                case "PC-28.Smart/PZ":
                case "PC-28.Smart/SG":
                case "PC-28.Smart/ALW":
                case "PC-28.Smart/ALM":
                case "PC-50/Smart":
                case "APC-2000PD":
                case "APC-2000PZ":
                case "APR-2000GPD":
                case "APR-2000GPZ":
                case "APR-2000YPZ":
                case "APR-2000PD":
                case "APR-2000PZ":
                case "APR-2200PD":
                case "APR-2200PZ":
                case "APR-2200PZ/D":
                case "D23":
                    return "Mpc3";
                case "APC-2000ALW":
                case "APC-2000ALW SAFETY":
                case "APC-2000ALE":
                case "APC-2000ALW/L":
                case "APR-2000ALE":
                case "APR-2000GALW":
                case "APR-2000GN":
                case "APR-2000ALW":
                case "APR-2000ALW SAFETY":
                case "APR-2000YALW":
                case "APR-2200ALW":
                case "APR-2200ALW/D":
                case "APR-2200ALE":
                    return "Mpc5";
                case "APM-2":
                    return "Msp1";
                // Because the input is returned as is, an already-translated value such as "Mpc3"
                // maps to itself.
                default:
                    return DeviceName;
            }
        }
        #endregion
    }
}
