/*
 * xUnit checks of GasCalculator against published reference values. They cover Zcal's
 * compressibility, molar mass and speed of sound at the AGA 8 DETAIL reference state, Crit against
 * an ideal-gas formula, heating value and group sums, base states per reference code, and how
 * closely the ISO 12213-3 coefficients match Zcal. Each test fills a GasPropsSTRUCT through Gas,
 * passes it by ref to Zcal or Crit, then reads the results back out of the struct's fields.
 * ReferenceGas, Gas and PipelineGas are internal static so the orifice and site test classes build
 * their gases the same way.
 */
using System;
using Xunit;

namespace DraneVan.Tests
{
    public class GasCalculatorTests
    {
        // AGA 8 DETAIL reference gas, in GasCalculator's component order.
        internal static double[] ReferenceGas()
        {
            // The 21 mole fractions sum to exactly 1.0. Index 5 (0.0001) is the one part that
            // TotalC leaves out, as the group-sum test shows.
            return new double[] { 0.77824, 0.02, 0.06, 0.08, 0.03, 0.0001, 0.0025, 0.004, 0.002, 0.005, 0.0015, 0.003, 0.0005, 0.00165, 0.00215, 0.00088, 0.00024, 0.00015, 0.00009, 0.007, 0.001 };
        }

        // A struct as the site's handlers fill it: composition, reference code, flowing state (Pa, K).
        internal static GasCalculator.GasPropsSTRUCT Gas(double[] x, int code, double pressure, double temperature)
        {
            GasCalculator.GasPropsSTRUCT gas = new GasCalculator.GasPropsSTRUCT();
            gas.adMixture = x;
            gas.ReferenceConditionCode = code;
            gas.FlowingPressure = pressure;
            gas.FlowingTemperature = temperature;
            return gas;
        }

        [Fact]
        public void ZcalMatchesTheAga8DetailReferenceState()
        {
            GasCalculator cal = new GasCalculator();
            // Pressure is in Pa and temperature in K: 50 MPa and 400 K.
            GasCalculator.GasPropsSTRUCT gas = Gas(ReferenceGas(), 0, 50e6, 400);

            double z = cal.Zcal(ref gas, 0);

            Assert.Equal(1.173801364147326, z, 6);
            Assert.Equal(20.54333051, gas.MolecularWeight, 6);
            double sos = cal.SpeedOfSound(ref gas);
            // Speed of sound is only held to ±0.2% of 712.64, that is between about 711.2 and
            // 714.1.
            Assert.InRange(sos, 712.64 * 0.998, 712.64 * 1.002);
        }

        // A pipeline-quality gas: methane, N2, CO2, ethane, propane and the butanes.
        internal static double[] PipelineGas()
        {
            double[] x = new double[21];
            // 90% methane plus six more parts. The fractions sum to 1.0 and the other 14 entries
            // stay zero.
            x[0] = 0.9; x[1] = 0.02; x[2] = 0.01; x[3] = 0.05; x[4] = 0.015; x[10] = 0.0025; x[11] = 0.0025;
            return x;
        }

        [Fact]
        public void CritAgreesWithTheRealGasEstimateAndKeepsTheUpstreamState()
        {
            GasCalculator cal = new GasCalculator();
            GasCalculator.GasPropsSTRUCT gas = Gas(PipelineGas(), 0, 1e6, 300);

            double cstar = cal.Crit(ref gas, 0);

            double k = gas.dKappa;
            // This is the ideal critical flow function √(κ·(2/(κ+1))^((κ+1)/(κ−1))) scaled by
            // 1/√Z, and Crit must land within 1% of it.
            double estimate = Math.Sqrt(k * Math.Pow(2 / (k + 1), (k + 1) / (k - 1))) / Math.Sqrt(gas.FlowingCompressibility);
            Assert.InRange(cstar / estimate, 0.99, 1.01);
            // Crit takes the struct by ref, so these checks fail if it leaves a changed upstream
            // pressure or temperature behind.
            Assert.Equal(1e6, gas.FlowingPressure);
            Assert.Equal(300, gas.FlowingTemperature);
        }

        [Fact]
        public void Gb11062GivesTheIsoCalorificValueAndCompositionSums()
        {
            GasCalculator cal = new GasCalculator();
            double[] x = new double[21];
            x[0] = 1;
            GasCalculator.GasPropsSTRUCT methane = Gas(x, 0, 101325, 293.15);
            cal.Zcal(ref methane, 0);
            Assert.Equal(891.1, methane.MolarHigherHeatingValue, 1);

            GasCalculator.GasPropsSTRUCT gas = Gas(ReferenceGas(), 0, 1e6, 300);
            cal.Zcal(ref gas, 0);
            Assert.Equal(1.0, gas.TotalCWithWater, 9);
            Assert.Equal(1.0 - 0.0001, gas.TotalC, 9);
            Assert.Equal(0.08, gas.C2jFraction, 9);
            Assert.Equal(0.03, gas.C3jFraction, 9);
            // Group sums worked from ReferenceGas: C4 is 0.0015 + 0.003 = 0.0045, and C3C4 adds
            // propane's 0.03 for 0.0345.
            Assert.Equal(0.0045, gas.C4jFraction, 9);
            Assert.Equal(0.00215, gas.C5jFraction, 9);
            Assert.Equal(0.00215 + 0.00088 + 0.00024 + 0.00015 + 0.00009, gas.C6jFraction, 9);
            Assert.Equal(0.0345, gas.C3C4Fraction, 9);
        }

        [Theory]
        [InlineData(0, 293.15)]
        [InlineData(1, 288.15)]
        [InlineData(2, 273.15)]
        public void ReferenceConditionCodesSetTheirBaseStates(int code, double baseTemperature)
        {
            GasCalculator cal = new GasCalculator();
            GasCalculator.GasPropsSTRUCT gas = Gas(PipelineGas(), code, 1e6, 300);

            cal.Zcal(ref gas, 0);

            // Base pressure is 101325 Pa for every code; only the base temperature changes.
            Assert.Equal(101325, gas.BasePressure);
            Assert.Equal(baseTemperature, gas.BaseTemperature);
        }

        [Fact]
        public void Iso12213Part3AgreesWithTheDetailMethodForPipelineGas()
        {
            GasCalculator cal = new GasCalculator();
            GasCalculator.GasPropsSTRUCT gas = Gas(PipelineGas(), 0, 6e6, 283.15);

            double z = cal.Zcal(ref gas, 0);

            // Both coefficients must stay within 0.3% of the DETAIL Z at 6 MPa and 283.15 K.
            Assert.InRange(gas.BzsxCoefficient / z, 0.997, 1.003);
            Assert.InRange(gas.BzxxCoefficient / z, 0.997, 1.003);
        }
    }
}
