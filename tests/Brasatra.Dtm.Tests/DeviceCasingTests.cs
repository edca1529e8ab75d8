using Xunit;

namespace Brasatra.Dtm.Tests
{
    public class DeviceCasingTests
    {
        [Theory]
        [InlineData("Li-24", "Mpt2")]
        [InlineData("APT-2000ALW", "Mpt3")]
        [InlineData("unknown model", "unknown model")]
        public void HartDeviceCasingMapsModelNamesToElectronicsCodes(string model, string code)
        {
            Assert.Equal(code, Brasatra.HartDevice.Dtm.Configuration.DeviceCasing.GetDtmElectrnicType(model));
        }
    }
}
