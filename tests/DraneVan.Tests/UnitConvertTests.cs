using Xunit;

namespace DraneVan.Tests
{
    public class UnitConvertTests
    {
        [Fact]
        public void EnergyConvertsBetweenJouleAndErg()
        {
            // Energy units ("rl"): index 0 is the joule, index 4 the erg; 1 J = 1e7 erg.
            UnitConvert convert = new UnitConvert();
            Assert.Equal(1E7, convert.Converter("rl", 1, 0, 4, 4));
            Assert.Equal(2.5, convert.Converter("rl", 2.5E7, 4, 0, 4));
        }
    }
}
