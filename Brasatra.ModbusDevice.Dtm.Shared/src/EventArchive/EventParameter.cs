/*
 * Parameter codes held in the seventh byte of an event record, as EventArchiveItem decodes it. The
 * values run without gaps from 0x00 to 0x0B. Each member is marked EnumMember for DataContract,
 * and every member except Error carries a Polish Description text.
 */
using System.ComponentModel;
using System.Runtime.Serialization;

namespace Brasatra.ModbusDevice.Dtm.Shared.EventArchive
{
    [DataContract]
    public enum EventParameter
    {
        [EnumMember]
        [Description("None")]
        None = 0x00,

        [EnumMember]
        [Description("Użytkownik")]
        User = 0x01,

        [EnumMember]
        [Description("Administrator")]
        Admin = 0x02,

        [EnumMember]
        [Description("Serwis")]
        Service = 0x03,

        [EnumMember]
        [Description("Wylogowanie")]
        Off = 0x04,

        [EnumMember]
        [Description("Skasowanie totalizerów użytkownika")]
        Total = 0x05,

        [EnumMember]
        [Description("Skasowanie licznika czasu użytkownika")]
        Count = 0x06,

        /// <summary>
        /// This member has no Description attribute, so reflection looking for one returns none.
        /// </summary>
        [EnumMember]
        Error = 0x07,

        [EnumMember]
        [Description("Skasowanie totalizerów użytkownika za pomocą wejścia dwustanowego")]
        TotIn = 0x08,

        [EnumMember]
        [Description("Zapisanie kalibracji elektroniki")]
        Device = 0x09,

        [EnumMember]
        [Description("Zapisanie kalibracji zera czujnika")]
        Zero = 0x0A,

        [EnumMember]
        [Description("Zapisanie kalibracji czujnika")]
        Sensor = 0x0B,
    }
}
