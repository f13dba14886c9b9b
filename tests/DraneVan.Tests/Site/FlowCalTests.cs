/*
 * Calls the FLowCal.ashx actions and the pages that wrap them over HTTP. It checks their numeric
 * output against flow equations and against GasCalculator run locally on the same gas. Par builds
 * the comma-separated 42-value parameter string the handlers read, and Handler sends it
 * URL-escaped. Numbers turns a flat JSON array reply into doubles so tests can pick results by
 * index. The local Gas helper parses the same Composition string, so reply values computed from
 * gas properties can be matched to nine places.
 */
using System;
using System.Globalization;
using System.Linq;
using Xunit;

namespace DraneVan.Tests.Site
{
    public class FlowCalTests
    {
        // Pipeline gas in percent, GasCalculator's component order.
        private const string Composition = "90_2_1_5_1.5_0_0_0_0_0_0.25_0.25_0_0_0_0_0_0_0_0_0";

        /// <summary>
        /// The form's parameter list: 20 °C reference, atmosphere 101.325 kPa, flange taps, carbon
        /// steel, pipe and bore diameters, 1 MPa absolute at 20 °C, differential or pulse count
        /// (index 32, in kPa), and index 37 (nozzle Cd, meter factor or volume).
        /// </summary>
        internal static string Par(double pipe, double bore, double p32, double p37)
        {
            // Every unset slot is "0". The handler reads by position, so each value's index
            // matters and the order of the assignments does not.
            string[] par = Enumerable.Repeat("0", 42).ToArray();
            par[9] = "101.325"; par[10] = "1"; par[11] = Composition; par[12] = "1";
            par[14] = pipe.ToString(CultureInfo.InvariantCulture); par[19] = bore.ToString(CultureInfo.InvariantCulture);
            par[27] = "1"; par[28] = "2"; par[29] = "1"; par[30] = "20";
            // Differentials go in kPa, so Par(100, 50, 10, 0) means 10 kPa, which the test
            // formulas write as 10000 Pa.
            par[32] = p32.ToString(CultureInfo.InvariantCulture); par[33] = "1"; par[37] = p37.ToString(CultureInfo.InvariantCulture);
            return string.Join(",", par);
        }

        internal static double[] Numbers(string json)
        {
            // This only handles a flat array: brackets are trimmed from the ends, and any nested
            // or quoted value makes double.Parse throw.
            return json.Trim('[', ']').Split(',').Select(v => double.Parse(v, CultureInfo.InvariantCulture)).ToArray();
        }

        private static GasCalculator.GasPropsSTRUCT Gas(double pressure, double temperature)
        {
            // Converts percent to fraction, so 90_2_1_5_1.5_…_0.25_0.25 gives the same 21
            // fractions as GasCalculatorTests.PipelineGas.
            double[] x = Composition.Split('_').Select(v => double.Parse(v, CultureInfo.InvariantCulture) / 100).ToArray();
            GasCalculator.GasPropsSTRUCT gas = GasCalculatorTests.Gas(x, 0, pressure, temperature);
            new GasCalculator().Zcal(ref gas, 0);
            return gas;
        }

        private static string Handler(string action, string par)
        {
            // EscapeDataString encodes the commas and other reserved characters in Par so the
            // whole list arrives as one query value.
            return new SiteClient().Get("ASHX/FLowCal.ashx?action=" + action + "&Par=" + Uri.EscapeDataString(par));
        }

        [Fact]
        public void OrificeFlowFollowsTheDischargeEquation()
        {
            double[] r = Numbers(Handler("KBCal", Par(100, 50, 10, 0)));
            // qm = C·E·ε·π/4·d²·√(2·Δp·ρ1), with the handler's own C, E, ε and ρ1.
            double qm = r[45] * r[46] * r[50] * Math.PI / 4 * 0.05 * 0.05 * Math.Sqrt(2 * 10000 * r[70]);
            Assert.Equal(qm, r[58], 3);
            // The pipe Reynolds number 4·qm/(π·μ·D), μ in mPa·s, and C by Reader-Harris/Gallagher at
            // ReD 5.47e5 for β = 0.5, flange taps, D = 100 mm (0.6036) times the roughness factor.
            Assert.InRange(r[51], 0.995 * 4 * r[58] / (Math.PI * r[49] * 1e-3 * 0.1), 1.005 * 4 * r[58] / (Math.PI * r[49] * 1e-3 * 0.1));
            Assert.Equal(0.6036, r[45] / r[53], 4);
            Assert.Equal(r[58] * r[87], r[59], 6);
            // 86400 s a day turns the per-second r[58]/r[69] into a daily figure, checked to whole
            // units.
            Assert.Equal(r[58] / r[69] * 86400, r[56], 0);
            // The handler's Z at 1 MPa and 20 °C must equal the local Zcal result to nine places.
            Assert.Equal(Gas(1e6, 293.15).FlowingCompressibility, r[65], 9);
        }

        [Fact]
        public void OrificePagesReturnWhatTheHandlerReturns()
        {
            string par = Par(100, 50, 10, 0);
            string handler = Handler("KBCal", par);
            // The desktop and mobile orifice pages must both return exactly the handler's reply
            // string.
            Assert.Equal(handler, new SiteClient().Get("Pages/A_FLowCal/orifice.aspx?action=Cal&Par=" + Uri.EscapeDataString(par)));
            Assert.Equal(handler, new SiteClient().Get("MobilePages/A_FlowCal/Orifice.aspx?action=Cal&Par=" + Uri.EscapeDataString(par)));
        }

        [Fact]
        public void PulseMeterConvertsPulsesToBaseVolume()
        {
            string par = Par(100, 50, 5000, 2.5);
            double[] r = Numbers(Handler("SDCal", par));
            // 5000 pulses at 2.5 pulses/m3 is 2000 m3 at 1 MPa and 20 °C.
            Assert.Equal(2000 * 3600, r[57], 6);
            // Base volume is 2000 m3 times 1e6/101325 for pressure and r[64]/r[65] for the Z
            // ratio. Both temperatures are 20 °C, so no temperature ratio appears, and 86400 makes
            // the figure daily.
            Assert.Equal(2000 * 1e6 / 101325 * r[64] / r[65] * 86400, r[56], 0);
            // Energy flow is the mass flow times the locally computed mass higher heating value.
            Assert.Equal(r[58] * Gas(1e6, 293.15).MassHigherHeatingValue, r[59], 6);
            Assert.Equal(Handler("SDCal", par), new SiteClient().Get("Pages/A_FLowCal/suduCal.aspx?action=Cal&Par=" + Uri.EscapeDataString(par)));
        }

        [Fact]
        public void CriticalNozzleFlowUsesTheCriticalFlowFunction()
        {
            // A 10 mm bore in a 100 mm pipe gives β = 0.1, and index 37 carries the nozzle Cd of
            // 0.99.
            string par = Par(100, 10, 0, 0.99);
            double[] r = Numbers(Handler("PZCal", par));
            GasCalculator.GasPropsSTRUCT gas = Gas(1e6, 293.15);
            // qm = A·Cd·C*·√(P0·ρ0·Z0) for a 10 mm throat; β = 0.1 needs no correction.
            Assert.InRange(r[82], 0.66, 0.70);
            // The terms are the area π/4·0.01², Cd, the reported C*, and √(P0·ρ0·Z0) with P0 = 1
            // MPa and the local density and Z.
            Assert.Equal(Math.PI / 4 * 0.01 * 0.01 * 0.99 * r[82] * Math.Sqrt(1e6 * gas.FlowingDensity * gas.FlowingCompressibility), r[58], 4);
            Assert.Equal(r[58] * gas.MassHigherHeatingValue, r[59], 6);
            // The pzCal page is only compared on the mass flow, not on the full reply.
            Assert.Equal(r[58], Numbers(new SiteClient().Get("Pages/A_FLowCal/pzCal.aspx?action=Cal&Par=" + Uri.EscapeDataString(par)))[58]);
        }

        [Fact]
        public void GasPropertiesComeFromTheCalculator()
        {
            // Pipe and bore are zero because PARCal only needs the gas state.
            double[] r = Numbers(Handler("PARCal", Par(0, 0, 0, 0)));
            GasCalculator.GasPropsSTRUCT gas = Gas(1e6, 293.15);
            Assert.Equal(gas.MolecularWeight, r[63], 9);
            Assert.Equal(gas.FlowingCompressibility, r[65], 9);
            Assert.Equal(gas.SpeedOfSoundValue, r[81], 6);
            Assert.Equal(gas.MolarHigherHeatingValue, r[83], 6);
        }

        [Fact]
        public void CngVolumesScaleTheCylinderVolume()
        {
            GasCalculator.GasPropsSTRUCT gas = Gas(1e6, 293.15);
            // v = V·P·Tb·Zb/(T·Z·Pb) with V = 0.08 m3 at 1 MPa and 20 °C. Both temperatures are
            // 293.15 K, so they cancel.
            double v = 0.08 * 1e6 * 293.15 * gas.BaseCompressibility / (293.15 * gas.FlowingCompressibility * 101325);
            double[] r = Numbers(Handler("GSCVCal", Par(0, 0, 0, 0.08)));
            Assert.Equal(v, r[63], 9);
            Assert.Equal(v * gas.BaseDensity, r[64], 9);

            // Two states, 1 MPa at 20 °C and 2 MPa at 20 °C (indexes 38 and 39).
            string[] par = Par(0, 0, 0, 0.08).Split(',');
            par[38] = "2"; par[39] = "20";
            GasCalculator.GasPropsSTRUCT gas2 = Gas(2e6, 293.15);
            double v2 = 0.08 * 2e6 * gas2.BaseCompressibility / (gas2.FlowingCompressibility * 101325);
            // ZXCCal reports the change between the two states, v2 − v, in r[63].
            Assert.Equal(v2 - v, Numbers(Handler("ZXCCal", string.Join(",", par)))[63], 9);
        }

        [Fact]
        public void TablesHoldOneValueAPressureAndTemperature()
        {
            // Pressures from 1 to 2 MPa in steps of 1 (27, 39, 37), temperatures 20 to 30 °C in 10 (30, 40, 38).
            string[] par = Par(0, 0, 0, 1).Split(',');
            // Index 41 carries the 0.08 m3 cylinder volume for the GSCVTCal table, since index 37
            // now holds the pressure step.
            par[39] = "2"; par[40] = "30"; par[38] = "10"; par[41] = "0.08";
            string z = Handler("ZTCal", string.Join(",", par));
            // Rows are temperatures and columns are pressures, with Z formatted to at most six
            // decimals. The 30 °C, 2 MPa cell is checked against Gas at 303.15 K.
            Assert.StartsWith("{\"total\":3,\"rows\":[{\"T_P_Z\":\"20 ℃\",\"1 MPa\":\"" + Gas(1e6, 293.15).FlowingCompressibility.ToString("0.######", CultureInfo.InvariantCulture) + "\"", z);
            Assert.Contains("\"2 MPa\":\"" + Gas(2e6, 303.15).FlowingCompressibility.ToString("0.######", CultureInfo.InvariantCulture) + "\"", z);

            GasCalculator.GasPropsSTRUCT gas = Gas(1e6, 293.15);
            double v = 0.08 * 1e6 * gas.BaseCompressibility / (gas.FlowingCompressibility * 101325);
            // The volume table uses the same grid of cells with at most four decimals.
            Assert.Contains("\"1 MPa\":\"" + v.ToString("0.####", CultureInfo.InvariantCulture) + "\"", Handler("GSCVTCal", string.Join(",", par)));
        }

        [Fact]
        public void TestActionAnswers()
        {
            // The test action returns a bare name-value fragment without braces.
            Assert.Equal("\"ok\":\"1\"", new SiteClient().Get("ASHX/FLowCal.ashx?action=test"));
        }
    }
}
