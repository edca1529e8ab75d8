/*
 * Event type codes held in the sixth byte of an event record, as EventArchiveItem decodes it. The
 * values run without gaps from 0x00 to 0x0E. Each member is marked EnumMember for DataContract,
 * and every member except Reset has a Polish Description text.
 */
using System.ComponentModel;
using System.Runtime.Serialization;

namespace Brasatra.ModbusDevice.Dtm.Shared.EventArchive
{
    [DataContract]
    public enum EventType
    {
        [EnumMember]
        [Description("None")]
        None = 0x00,

        [EnumMember]
        [Description("Uruchomienie urządzenia")]
        Start = 0x01,

        [EnumMember]
        [Description("Logowanie użytkownika")]
        Login = 0x02,

        [EnumMember]
        [Description("Status OK")]
        StatusOk = 0x03,

        [EnumMember]
        [Description("Błąd frontendu")]
        ErrorFe = 0x04,

        [EnumMember]
        [Description("Błąd czujnika")]
        ErrorSen = 0x05,

        [EnumMember]
        [Description("Błąd pamięci")]
        ErrorMem = 0x06,

        [EnumMember]
        [Description("Pusta rura")]
        Empty = 0x07,

        [EnumMember]
        [Description("Niepełna rura")]
        Unfilled = 0x08,

        /// <summary>
        /// This member has no Description attribute, so reflection looking for one returns none.
        /// </summary>
        [EnumMember]
        Reset = 0x09,

        [EnumMember]
        [Description("Reset do wartości domyślnych")]
        Default = 0x0A,

        [EnumMember]
        [Description("Reset do wartości fabrycznych")]
        Factory = 0x0B,

        [EnumMember]
        [Description("Kalibracja")]
        Calibrat = 0x0C,

        [EnumMember]
        [Description("Błąd cewki pomiarowej")]
        CoilErr = 0x0D,

        [EnumMember]
        [Description("Niski przepływ")]
        LowFlow = 0x0E,
    }
}
