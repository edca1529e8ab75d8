using System;

namespace Brasatra.HartDevice.Dtm.Shared
{
    using SydaRio.DtmManager.Gui;

    /// <summary>
    /// Root constants of HART device.
    /// </summary>
    [ExecutableFunctionIdConstants]
    public class Constants
    {
        /// <summary>
        /// The offline parameter UI
        /// </summary>
        [ExecutableFunctionId]
        public const int OfflineParameterUiFunctionId = 5;

        /// <summary>
        /// The online parameter UI
        /// </summary>
        [ExecutableFunctionId]
        public const int OnlineParameterUiFunctionId = 6;

        /// <summary>
        /// The resource name (module) of the texts; the same empty name the other callers pass.
        /// </summary>
        public const string ResourceName = "";

        /// <summary>
        /// The HART6
        /// </summary>
        public const int Hart6 = 6;

        /// <summary>
        /// The HART7
        /// </summary>
        public const int Hart7 = 7;

        /// <summary>
        /// The HART basic fsk protocol identifier
        /// </summary>
        public static readonly Guid HartBasicFskProtocolId = new Guid("036d1498-387b-11d4-86e1-00e0987270b9");

        /// <summary>
        /// The HART fsk protocol identifier
        /// </summary>
        public static readonly Guid HartFskProtocolId = new Guid("98503b8f-0ffb-4eb7-bb67-f4d6bd16db8d");

        /// <summary>
        /// The device name MPC
        /// </summary>
        public const string MpcDeviceName = "Mpc";

        /// <summary>
        /// The device name MPC3
        /// </summary>
        public const string Mpc3DeviceName = "Mpc3";

        /// <summary>
        /// The device name MPC5
        /// </summary>
        public const string Mpc5DeviceName = "Mpc5";

        /// <summary>
        /// The device name MSP
        /// </summary>
        public const string MspDeviceName = "Msp";

        /// <summary>
        /// The device name MSP1
        /// </summary>
        public const string Msp1DeviceName = "Msp1";

        /// <summary>
        /// The device name MPT
        /// </summary>
        public const string MptDeviceName = "Mpt";

        /// <summary>
        /// The device name MPT2
        /// </summary>
        public const string Mpt2DeviceName = "Mpt2";

        /// <summary>
        /// The device name MPT3
        /// </summary>
        public const string Mpt3DeviceName = "Mpt3";

        /// <summary>
        /// The device name MPT5
        /// </summary>
        public const string Mpt5DeviceName = "Mpt5";

        /// <summary>
        /// The device name MPT7
        /// </summary>
        public const string Mpt7DeviceName = "Mpt7";

        /// <summary>
        /// The device name MPT8
        /// </summary>
        public const string Mpt8DeviceName = "Mpt8";

        /// <summary>
        /// The device name MPT9
        /// </summary>
        public const string Mpt9DeviceName = "Mpt9";

        /// <summary>
        /// The device name MPT9Sil
        /// </summary>
        public const string Mpt9SilDeviceName = "Mpt9Sil";

        /// <summary>
        /// The device name MPT 10
        /// </summary>
        public const string Mpt10DeviceName = "Mpt10";

        /// <summary>
        /// The device name Mpt10Sil
        /// </summary>
        public const string Mpt10SilDeviceName = "Mpt10Sil";
        /// <summary>
        /// The revision21
        /// </summary>
        public static readonly Revision Revision21 = new Revision(2, 1);

        /// <summary>
        /// The revision22
        /// </summary>
        public static readonly Revision Revision22 = new Revision(2, 2);

        /// <summary>
        /// The revision19
        /// </summary>
        public static readonly Revision Revision19 = new Revision(1, 9);

        /// <summary>
        /// The revision15
        /// </summary>
        public static readonly Revision Revision15 = new Revision(1, 5);

        /// <summary>
        /// The revision20
        /// </summary>
        public static readonly Revision Revision20 = new Revision(2, 0);

        /// <summary>
        /// The revision30
        /// </summary>
        public static readonly Revision Revision30 = new Revision(3, 0);

        /// <summary>
        /// The revision37
        /// </summary>
        public static readonly Revision Revision37 = new Revision(3, 7);

        /// <summary>
        /// The revision38
        /// </summary>
        public static readonly Revision Revision38 = new Revision(3, 8);
    }
}
