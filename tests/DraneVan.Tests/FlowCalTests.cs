using System;
using System.Threading.Tasks;
using Xunit;

namespace DraneVan.Tests
{
    public class FlowCalTests
    {
        /// <summary>
        /// An orifice run as FLowCal.ashx KBCal sets it up: 100 mm carbon-steel pipe, 50 mm bore,
        /// pipeline gas at 1 MPa and 20 °C; the differential in Pa.
        /// </summary>
        private static GasCalculator.FlowParStruct Orifice(double dp, int coreType, double kappa = 0)
        {
            GasCalculator.GasPropsSTRUCT gas = GasCalculatorTests.Gas(GasCalculatorTests.PipelineGas(), 0, 1e6, 293.15);
            new GasCalculator().Crit(ref gas, 0);
            if (kappa > 0) gas.dKappa = kappa;

            GasCalculator.FlowParStruct flow = new GasCalculator.FlowParStruct();
            flow.dCoreType = coreType;
            flow.dPtmode = 1;
            flow.dPipeD = 100;
            flow.dOrificeD = 50;
            flow.FlowPressure = 1e6;
            flow.FlowTemperature = 293.15;
            flow.DifferentialPressure = dp;
            new FlowCal().OFlowCal(ref gas, ref flow);
            return flow;
        }

        [Fact]
        public void RoughnessCorrectionIsContinuousAtReynoldsOneMillion()
        {
            // Differentials that put ReD just below and just above 1e6.
            GasCalculator.FlowParStruct below = Orifice(34020, 0), above = Orifice(34080, 0);
            Assert.InRange(below.dRnPipe, 0.999e6, 1e6);
            Assert.InRange(above.dRnPipe, 1e6, 1.002e6);
            Assert.True(above.dRoughNessPipe > 1.0005);
            Assert.Equal(above.dRoughNessPipe, below.dRoughNessPipe, 5);
        }

        [Fact]
        public void OrificeCoefficientFollowsReaderHarrisGallagher()
        {
            FlowCal f = new FlowCal();
            // ISO 5167-2 by hand for β = 0.5, ReD = 1e6: corner taps L1 = L'2 = 0, flange taps
            // 25.4/D; D = 50 mm adds the small-bore term.
            Assert.Equal(0.6037770890602402, f.C_JiSuan(100, 0.5, 1e6, 1e9, 0, 0, 0), 12);
            Assert.Equal(0.6031317181130177, f.C_JiSuan(100, 0.5, 1e6, 1e9, 1, 0, 0), 12);
            Assert.Equal(0.6051095732403468, f.C_JiSuan(50, 0.5, 1e6, 1e9, 1, 0, 0), 12);
        }

        [Fact]
        public void NozzleExpansibilityFollowsIso5167Part3()
        {
            // κ = 1.3, β = 0.5, τ = (1 MPa - 10 kPa)/1 MPa = 0.99.
            Assert.Equal(0.9937084360012497, Orifice(10000, 1, 1.3).dDExpCoefficient, 9);
        }

        [Fact]
        public void OrificeFlowUsesTheViscosityAtItsPressure()
        {
            Assert.Equal(new FlowCal().InterpolateViscosity(1, 293.15, 2, 1), Orifice(10000, 0).dDViscosity);
        }

        [Fact]
        public void OrificeIterationAndDensitySearchEnd()
        {
            // Pipes 100 and 200 mm, β 0.5 and 0.6, 1 and 4 MPa, corner, flange and D-D/2 taps, Δp 2
            // to 60 kPa in steps of 62.5 Pa; then Zcal at −300 °C. A loop that never ends fails the wait.
            Task sweep = Task.Run(() =>
            {
                foreach (double pressure in new[] { 1e6, 4e6 })
                {
                    GasCalculator.GasPropsSTRUCT gas = GasCalculatorTests.Gas(GasCalculatorTests.PipelineGas(), 0, pressure, 293.15);
                    new GasCalculator().Crit(ref gas, 0);
                    foreach (double pipe in new[] { 100.0, 200.0 })
                        foreach (double beta in new[] { 0.5, 0.6 })
                            for (int taps = 0; taps < 3; taps++)
                                for (double dp = 2000; dp <= 60000; dp += 62.5)
                                {
                                    GasCalculator.FlowParStruct flow = new GasCalculator.FlowParStruct { dPtmode = taps, dPipeD = pipe, dOrificeD = pipe * beta, FlowPressure = pressure, FlowTemperature = 293.15, DifferentialPressure = dp };
                                    Assert.True(new FlowCal().OFlowCal(ref gas, ref flow) > 0, pressure + " Pa, " + pipe + " mm, β " + beta + ", taps " + taps + ", Δp " + dp);
                                }
                }
                GasCalculator.GasPropsSTRUCT cold = GasCalculatorTests.Gas(GasCalculatorTests.PipelineGas(), 0, 1e6, -26.85);
                new GasCalculator().Zcal(ref cold, 0);
            });
            Assert.True(sweep.Wait(TimeSpan.FromSeconds(60)));
        }

        [Fact]
        public void PressureLossFollowsIso5167()
        {
            // ISO 5167-2 equation 7: (√0.96 − 0.15)/(√0.96 + 0.15).
            Assert.Equal(0.7344653129237533, new FlowCal().PressureLoss(0.6, 0.5, 1, 0), 12);
        }
    }
}
