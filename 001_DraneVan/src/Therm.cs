using System;

/// <summary>
/// AGA 10 热力学性质：在 Detail 之上计算焓、熵、比热容、等熵指数和音速
/// </summary>
public class Therm
{
    // Ideal-gas heat capacity per component, in GasCalculator's component order:
    // cp0/R = c0 + c1·(θ1/T / sinh(θ1/T))² + c2·(θ2/T / cosh(θ2/T))² + c3·(θ3/T / sinh(θ3/T))²
    //         + c4·(θ4/T / cosh(θ4/T))², stored as { c0, c1, c2, c3, c4, θ1, θ2, θ3, θ4 }.
    private static readonly double[,] Cp0 = {
        { 4.00088, 0.76315, 0.0046, 8.74432, -4.46921, 820.659, 178.41, 1062.82, 1090.53 },
        { 3.50031, 0.13732, -0.1466, 0.90066, 0, 662.738, 680.562, 1740.06, 0 },
        { 3.50002, 2.04452, -1.06044, 2.03366, 0.01393, 919.306, 865.07, 483.553, 341.109 },
        { 4.00263, 4.33939, 1.23722, 13.1974, -6.01989, 559.314, 223.284, 1031.38, 1071.29 },
        { 4.02939, 6.60569, 3.197, 19.1921, -8.37267, 479.856, 200.893, 955.312, 1027.29 },
        { 4.00392, 0.01059, 0.98763, 3.06904, 0, 268.795, 1141.41, 2507.37, 0 },
        { 4, 3.11942, 1.00243, 0, 0, 1833.63, 847.181, 0, 0 },
        { 2.47906, 0.95806, 0.45444, 1.56039, -1.3756, 228.734, 326.843, 1651.71, 1671.69 },
        { 3.50055, 1.02865, 0.00493, 0, 0, 1550.45, 704.525, 0, 0 },
        { 3.50146, 1.07558, 1.01334, 0, 0, 2235.71, 1116.69, 0, 0 },
        { 4.06714, 8.97575, 5.25156, 25.1423, 16.1388, 438.27, 198.018, 1905.02, 893.765 },
        { 4.33944, 9.44893, 6.89406, 24.4618, 14.7824, 468.27, 183.636, 1914.1, 903.185 },
        { 4, 11.7618, 20.1101, 33.1688, 0, 292.503, 910.237, 1919.37, 0 },
        { 4, 8.95043, 21.836, 33.4032, 0, 178.67, 840.538, 1774.25, 0 },
        { 4, 11.6977, 26.8142, 38.6164, 0, 182.326, 859.207, 1826.59, 0 },
        { 4, 13.7266, 30.4707, 43.5561, 0, 169.789, 836.195, 1760.46, 0 },
        { 4, 15.6865, 33.8029, 48.1731, 0, 158.922, 815.064, 1693.07, 0 },
        { 4, 18.0241, 38.1235, 53.3415, 0, 156.854, 814.882, 1693.79, 0 },
        { 4, 21.0069, 43.4931, 58.3657, 0, 164.947, 836.264, 1750.24, 0 },
        { 2.5, 0, 0, 0, 0, 0, 0, 0, 0 },
        { 2.5, 0, 0, 0, 0, 0, 0, 0, 0 } };

    // Ideal-gas enthalpy is 0 at T0 and ideal-gas entropy is 0 at T0 and P0, for every component.
    private const double T0 = 298.15;
    private const double P0 = 101.325;                                  //kPa
    public const double MW_AIR = 28.9625;                              //空气相对分子质量

    // 当前状态（摩尔量，J/mol、J/(mol K)，kPa，mol/dm3）
    private double dZ, dP, dH, dH0, dS, dCv, dCp, dCp0, dPdD, dPdT;

    /// <summary>
    /// Fills the properties of the gas at the base state (BasePressure, BaseTemperature) and at the
    /// flowing state (FlowingPressure, FlowingTemperature). Pressures are in Pa, temperatures in K.
    /// </summary>
    public void Run(ref GasCalculator.GasPropsSTRUCT ptAGA10, ref Detail ptDetail)
    {
        double[] x = ptAGA10.adMixture;
        ptDetail.Compose(x);
        double mw = ptDetail.MolecularWeight(x);
        ptAGA10.MolecularWeight = mw;

        //标况
        double Db = ptDetail.Density(ptAGA10.BaseTemperature, ptAGA10.BasePressure / 1000);
        ptAGA10.BaseMolarDensity = Db;
        ptAGA10.BaseCompressibility = ptDetail.Z(ptAGA10.BaseTemperature, Db);
        ptAGA10.BaseDensity = Db * mw;

        //工况
        double Df = ptDetail.Density(ptAGA10.FlowingTemperature, ptAGA10.FlowingPressure / 1000);
        State(ptDetail, x, ptAGA10.FlowingTemperature, Df);
        ptAGA10.FlowingMolarDensity = Df;
        ptAGA10.FlowingCompressibility = dZ;
        ptAGA10.FlowingDensity = Df * mw;
        ptAGA10.SupercompressibilityFactor = Math.Sqrt(ptAGA10.BaseCompressibility / ptAGA10.FlowingCompressibility);

        ptAGA10.dRD_Ideal = mw / MW_AIR;
        ptAGA10.dRD_Real = ptAGA10.dRD_Ideal * Gb11062Compressibility.AirCompressibility(ptAGA10.BaseTemperature) / ptAGA10.BaseCompressibility;

        // J/mol and J/(mol K) to J/kg and J/(kg K)
        double perKg = 1000 / mw;
        ptAGA10.IdealEnthalpy = dH0 * perKg;
        ptAGA10.Enthalpy = dH * perKg;
        ptAGA10.Entropy = dS * perKg;
        ptAGA10.IdealHeatCapacityPressure = dCp0 * perKg;
        ptAGA10.HeatCapacityPressure = dCp * perKg;
        ptAGA10.HeatCapacityVolume = dCv * perKg;
        ptAGA10.HeatCapacityRatio = dCp / dCv;
        // w² = (cp/cv)·dP/dD; kPa/(mol/dm3) is J/mol, divided by kg/mol.
        double w2 = dCp / dCv * dPdD * perKg;
        ptAGA10.SpeedOfSoundValue = Math.Sqrt(Math.Max(w2, 0));
        ptAGA10.dKappa = w2 * ptAGA10.FlowingDensity / ptAGA10.FlowingPressure;
        ptAGA10.lStatus = GasCalculator.NORMAL;
    }

    /// <summary>
    /// Finds the flowing pressure and temperature at which the gas has enthalpy H (J/kg) and
    /// entropy S (J/(kg K)), by Newton's method on temperature and density. The search starts at
    /// the flowing state held in the struct; with bSearchIt false it starts from the base state.
    /// </summary>
    public void HS_Mode(ref GasCalculator.GasPropsSTRUCT ptAGA10, ref Detail ptDetail, double H, double S, bool bSearchIt)
    {
        double[] x = ptAGA10.adMixture;
        ptDetail.Compose(x);
        double perKg = 1000 / ptDetail.MolecularWeight(x);
        double T = bSearchIt ? ptAGA10.FlowingTemperature : ptAGA10.BaseTemperature;
        double P = bSearchIt ? ptAGA10.FlowingPressure : ptAGA10.BasePressure;
        double D = ptDetail.Density(T, P / 1000);

        for (int it = 0; it < GasCalculator.MAX_NUM_OF_ITERATIONS; it++)
        {
            State(ptDetail, x, T, D);
            double f1 = dH * perKg - H;
            double f2 = dS * perKg - S;
            // Partial derivatives of molar h and s in T and D.
            double hT = dCv + dPdT / D;
            double hD = dPdD / D - T * dPdT / (D * D);
            double sT = dCv / T;
            double sD = -dPdT / (D * D);
            double det = (hT * sD - hD * sT) * perKg;
            double dT = (f1 * sD - f2 * hD) / det;
            double dD = (hT * f2 - sT * f1) / det;
            while (T - dT <= 0 || D - dD <= 0)
            {
                dT /= 2;
                dD /= 2;
            }
            T -= dT;
            D -= dD;
            if (Math.Abs(dT) < GasCalculator.T_CHG_TOL * 1e-3 && Math.Abs(dD) < 1e-10 * D)
            {
                break;
            }
        }
        State(ptDetail, x, T, D);
        ptAGA10.FlowingTemperature = T;
        ptAGA10.FlowingPressure = dP * 1000;
    }

    /// <summary>
    /// 计算 (T, D) 状态下的摩尔性质
    /// </summary>
    private void State(Detail ptDetail, double[] x, double T, double D)
    {
        double R = GasCalculator.RGAS;
        double[] ar = ptDetail.Residual(T, D);

        double h0 = 0, s0 = 0, cp0 = 0;
        for (int i = 0; i < x.Length; i++)
        {
            if (x[i] <= 0) continue;
            h0 += x[i] * (IdealH(i, T) - IdealH(i, T0));
            s0 += x[i] * (IdealS(i, T) - IdealS(i, T0) - Math.Log(x[i]));
            cp0 += x[i] * IdealCp(i, T);
        }
        // The ideal-gas entropy is taken at the ideal-gas pressure D·R·T of this density.
        s0 = R * (s0 - Math.Log(D * R * T / P0));

        dZ = 1 + ar[1];
        dP = D * R * T * dZ;
        dH0 = R * h0;
        dCp0 = R * cp0;
        dH = dH0 + R * T * (ar[1] - ar[3]);
        dS = s0 - R * (ar[0] + ar[3]);
        dCv = R * (cp0 - 1) - R * (ar[4] + 2 * ar[3]);
        dPdD = R * T * (1 + 2 * ar[1] + ar[2]);
        dPdT = D * R * (1 + ar[1] + ar[5]);
        dCp = dCv + T * dPdT * dPdT / (D * D * dPdD);
    }

    private static double IdealCp(int i, double T)
    {
        double cp = Cp0[i, 0];
        for (int k = 1; k <= 4; k++)
        {
            double th = Cp0[i, k + 4];
            if (th <= 0) continue;
            double u = th / T;
            double f = (k % 2 == 1) ? u / Math.Sinh(u) : u / Math.Cosh(u);
            cp += Cp0[i, k] * f * f;
        }
        return cp;
    }

    // h0/R, the integral of cp0/R over T
    private static double IdealH(int i, double T)
    {
        double h = Cp0[i, 0] * T;
        for (int k = 1; k <= 4; k++)
        {
            double th = Cp0[i, k + 4];
            if (th <= 0) continue;
            double u = th / T;
            h += (k % 2 == 1) ? Cp0[i, k] * th / Math.Tanh(u) : -Cp0[i, k] * th * Math.Tanh(u);
        }
        return h;
    }

    // s0/R at unit pressure ratio, the integral of cp0/(R T) over T
    private static double IdealS(int i, double T)
    {
        double s = Cp0[i, 0] * Math.Log(T);
        for (int k = 1; k <= 4; k++)
        {
            double th = Cp0[i, k + 4];
            if (th <= 0) continue;
            double u = th / T;
            s += (k % 2 == 1) ? Cp0[i, k] * (u / Math.Tanh(u) - Math.Log(Math.Sinh(u))) : Cp0[i, k] * (Math.Log(Math.Cosh(u)) - u * Math.Tanh(u));
        }
        return s;
    }
}
