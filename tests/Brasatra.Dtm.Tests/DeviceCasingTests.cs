/*
 * Checks that the HART and Modbus DTMs each map device model names to electronics codes through
 * their own DeviceCasing. A model name the HART mapping doesn't know comes back unchanged.
 */
using Xunit;

namespace Brasatra.Dtm.Tests
{
    public class DeviceCasingTests
    {
        [Theory]
        [InlineData("Li-24", "Mpt2")]
        [InlineData("APT-2000ALW", "Mpt3")]
        [InlineData("Li-24L SAFETY", "Mpt9Sil")]
        [InlineData("PC-28.Smart/ALM", "Mpc3")]
        [InlineData("APR-2000ALW SAFETY", "Mpc5")]
        [InlineData("APM-2", "Msp1")]
        [InlineData("li-24", "li-24")]
        [InlineData("unknown model", "unknown model")]
        public void HartDeviceCasingMapsModelNamesToElectronicsCodes(string model, string code)
        {
            Assert.Equal(code, Brasatra.HartDevice.Dtm.Configuration.DeviceCasing.GetDtmElectrnicType(model));
        }

        /// <summary>
        /// The Modbus mapping gives Mpc3Modbus for the three Modbus models. It returns every other
        /// name as given, including Li-24, which the HART mapping changes, and it turns null into
        /// null.
        /// </summary>
        [Theory]
        [InlineData("PC-28.Modbus", "Mpc3Modbus")]
        [InlineData("APR-2000ALM/G", "Mpc3Modbus")]
        [InlineData("SG-25S.Modbus", "Mpc3Modbus")]
        [InlineData("PEM-1000", "PEM-1000")]
        [InlineData("PEM-0500", "PEM-0500")]
        [InlineData("Li-24", "Li-24")]
        [InlineData(null, null)]
        public void ModbusDeviceCasingMapsModelNamesToElectronicsCodes(string model, string code)
        {
            Assert.Equal(code, Brasatra.ModbusDevice.Dtm.Configuration.DeviceCasing.GetDtmElectrnicType(model));
        }
    }
}
