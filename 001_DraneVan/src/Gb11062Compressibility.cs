using System;

/// <summary>
/// GB/T 11062（ISO 6976）由组成计算发热量、密度、相对密度和沃泊指数
/// </summary>
public class Gb11062Compressibility
{
    public const double MW_AIR = 28.9626;                      //空气摩尔质量 g/mol

    // Component data in GasCalculator's order (methane, N2, CO2, ethane, propane, water, H2S, H2,
    // CO, O2, i-butane, n-butane, i-pentane, n-pentane, hexane, heptane, octane, nonane, decane,
    // helium, argon). Columns of the calorific values are 0, 15, 20 and 25 °C; of the summation
    // factors 0, 15 and 20 °C.
    //高位摩尔发热量 kJ/mol
    private static readonly double[,] Hs = {
        { 892.97, 891.56, 891.09, 890.63 }, { 0, 0, 0, 0 }, { 0, 0, 0, 0 }, { 1564.34, 1562.14, 1561.41, 1560.69 },
        { 2224.01, 2221.10, 2220.13, 2219.17 }, { 45.074, 44.433, 44.224, 44.016 }, { 562.94, 562.38, 562.19, 562.01 },
        { 286.63, 286.15, 285.99, 285.83 }, { 282.80, 282.91, 282.95, 282.98 }, { 0, 0, 0, 0 },
        { 2874.20, 2870.58, 2869.38, 2868.20 }, { 2883.82, 2879.76, 2878.57, 2877.40 }, { 3535.98, 3531.68, 3530.24, 3528.83 },
        { 3542.89, 3538.60, 3537.17, 3535.77 }, { 4203.23, 4198.24, 4196.58, 4194.95 }, { 4862.87, 4857.18, 4855.29, 4853.43 },
        { 5522.40, 5516.01, 5513.88, 5511.80 }, { 6182.91, 6175.82, 6173.46, 6171.15 }, { 6842.69, 6834.90, 6832.31, 6829.77 },
        { 0, 0, 0, 0 }, { 0, 0, 0, 0 } };
    //低位摩尔发热量 kJ/mol
    private static readonly double[,] Hi = {
        { 802.82, 802.69, 802.65, 802.60 }, { 0, 0, 0, 0 }, { 0, 0, 0, 0 }, { 1429.12, 1428.84, 1428.74, 1428.64 },
        { 2043.71, 2043.37, 2043.23, 2043.11 }, { 0, 0, 0, 0 }, { 517.87, 517.95, 517.97, 517.99 },
        { 241.56, 241.72, 241.76, 241.81 }, { 282.80, 282.91, 282.95, 282.98 }, { 0, 0, 0, 0 },
        { 2648.83, 2648.42, 2648.26, 2648.12 }, { 2658.45, 2657.60, 2657.45, 2657.32 }, { 3265.54, 3265.08, 3264.89, 3264.73 },
        { 3272.45, 3272.00, 3271.83, 3271.67 }, { 3887.71, 3887.21, 3887.01, 3886.84 }, { 4502.28, 4501.72, 4501.49, 4501.30 },
        { 5116.73, 5116.11, 5115.87, 5115.66 }, { 5732.17, 5731.49, 5731.22, 5730.99 }, { 6346.88, 6346.14, 6345.85, 6345.59 },
        { 0, 0, 0, 0 }, { 0, 0, 0, 0 } };
    //求和因子 √b
    private static readonly double[,] SqrtB = {
        { 0.0490, 0.0447, 0.0436 }, { 0.0224, 0.0173, 0.0173 }, { 0.0819, 0.0748, 0.0728 }, { 0.1000, 0.0922, 0.0894 },
        { 0.1453, 0.1338, 0.1288 }, { 0.2646, 0.2345, 0.2191 }, { 0.1000, 0.1000, 0.1000 }, { 0, 0, 0 },
        { 0.0265, 0.0224, 0.0200 }, { 0.0316, 0.0283, 0.0265 }, { 0.2049, 0.1789, 0.1703 }, { 0.2069, 0.1871, 0.1783 },
        { 0.2510, 0.2280, 0.2168 }, { 0.2864, 0.2510, 0.2345 }, { 0.3286, 0.2950, 0.2846 }, { 0.4123, 0.3661, 0.3521 },
        { 0.5079, 0.4450, 0.4278 }, { 0.6221, 0.5385, 0.5148 }, { 0.7523, 0.6450, 0.6140 }, { 0.0006, 0.0002, 0 },
        { 0.0316, 0.0283, 0.0265 } };
    //临界温度 K，临界压力 MPa
    private static readonly double[] Tc = { 190.56, 126.2, 304.13, 305.32, 369.83, 647.1, 373.1, 33.19, 132.86, 154.58, 407.8, 425.12, 460.4, 469.7, 507.6, 540.2, 568.7, 594.6, 617.7, 5.19, 150.86 };
    private static readonly double[] Pc = { 4.599, 3.398, 7.377, 4.872, 4.248, 22.064, 8.963, 1.313, 3.494, 5.043, 3.640, 3.796, 3.380, 3.370, 3.025, 2.740, 2.490, 2.290, 2.110, 0.227, 4.898 };
    //空气压缩因子，0、15、20 °C
    private static readonly double[] ZAir = { 0.99941, 0.99958, 0.99963 };

    /// <summary>
    /// Fills the GB/T 11062 results for the composition in the struct. BaseTemperature is both the
    /// combustion and the metering temperature (0, 15 or 20 °C; others use the nearest column) and
    /// BasePressure the metering pressure. The flowing density uses FlowingCompressibility, so
    /// Therm must have run first.
    /// </summary>
    public void Run(ref GasCalculator.GasPropsSTRUCT ptAGA10)
    {
        double[] x = ptAGA10.adMixture;
        int col = Column(ptAGA10.BaseTemperature);
        double mw = 0, hs = 0, hi = 0, sumB = 0;
        for (int i = 0; i < x.Length; i++)
        {
            mw += x[i] * Detail.MolarMass[i];
            hs += x[i] * Hs[i, col];
            hi += x[i] * Hi[i, col];
            sumB += x[i] * SqrtB[i, col];
        }
        double Zb = 1 - sumB * sumB;
        // Molar concentration of the real gas at the metering state, mol/m3.
        double n = ptAGA10.BasePressure / (GasCalculator.RGAS * ptAGA10.BaseTemperature * Zb);

        ptAGA10.MolarHigherHeatingValue = hs;
        ptAGA10.MolarLowerHeatingValue = hi;
        ptAGA10.VolumetricHigherHeatingValue = hs * n / 1000;
        ptAGA10.VolumetricLowerHeatingValue = hi * n / 1000;
        ptAGA10.MassHigherHeatingValue = hs / mw;
        ptAGA10.MassLowerHeatingValue = hi / mw;
        ptAGA10.BaseCompressibility11062 = Zb;
        ptAGA10.BaseDensity11062 = mw * n / 1000;
        ptAGA10.FlowingDensity11062 = mw * ptAGA10.FlowingPressure / (GasCalculator.RGAS * ptAGA10.FlowingTemperature * ptAGA10.FlowingCompressibility) / 1000;
        ptAGA10.dRD_Ideal11062 = mw / MW_AIR;
        ptAGA10.dRD_Real11062 = ptAGA10.dRD_Ideal11062 * ZAir[col] / Zb;
        ptAGA10.dWobbeIndex = ptAGA10.VolumetricHigherHeatingValue / Math.Sqrt(ptAGA10.dRD_Real11062);

        // Kay's rule for the pseudo-critical state, and the composition sums.
        ptAGA10.CriticalPressure = 0;
        ptAGA10.CriticalTemperature = 0;
        ptAGA10.TotalCWithWater = 0;
        for (int i = 0; i < x.Length; i++)
        {
            ptAGA10.CriticalPressure += x[i] * Pc[i];
            ptAGA10.CriticalTemperature += x[i] * Tc[i];
            ptAGA10.TotalCWithWater += x[i];
        }
        ptAGA10.TotalC = ptAGA10.TotalCWithWater - x[5];
        ptAGA10.C2jFraction = x[3];
        ptAGA10.C3jFraction = x[4];
        ptAGA10.C4jFraction = x[10] + x[11];
        ptAGA10.C5jFraction = x[12] + x[13];
        ptAGA10.C6jFraction = x[14] + x[15] + x[16] + x[17] + x[18];
        ptAGA10.C3C4Fraction = x[4] + x[10] + x[11];

        // ISO 12213-3 takes the superior calorific value (combustion 25 °C) and the relative
        // density at its own metering state, 0 °C and 101.325 kPa.
        double hs25 = 0, sumB0 = 0;
        for (int i = 0; i < x.Length; i++)
        {
            hs25 += x[i] * Hs[i, 3];
            sumB0 += x[i] * SqrtB[i, 0];
        }
        double Z0 = 1 - sumB0 * sumB0;
        double Hv = hs25 * 101325 / (GasCalculator.RGAS * 273.15 * Z0) / 1000;
        double d = mw / MW_AIR * ZAir[0] / Z0;
        ptAGA10.BzsxCoefficient = Sgerg(x, Hv, d, true, ptAGA10.FlowingPressure / 1e5, ptAGA10.FlowingTemperature);
        ptAGA10.BzxxCoefficient = Sgerg(x, Hv, d, false, ptAGA10.FlowingPressure / 1e5, ptAGA10.FlowingTemperature);
    }

    // SGERG-88 virial coefficients, each a0 + a1·T + a2·T² (T in K; B in dm3/mol, C in dm6/mol2).
    // Components: 1 equivalent hydrocarbon, 2 N2, 3 CO2, 5 H2, 7 CO.
    private static readonly double[,] B11H = { { -0.425468, 0.286500e-2, -0.462073e-5 }, { 0.877118e-3, -0.556281e-5, 0.881510e-8 }, { -0.824747e-6, 0.431436e-8, -0.608319e-11 } };
    private static readonly double[,] C111H = { { -0.302488, 0.195861e-2, -0.316302e-5 }, { 0.646422e-3, -0.422876e-5, 0.688157e-8 }, { -0.332805e-6, 0.223160e-8, -0.367713e-11 } };
    private static readonly double[] B22 = { -0.144600, 0.740910e-3, -0.911950e-6 }, B23 = { -0.339693, 0.161176e-2, -0.204429e-5 }, B33 = { -0.868340, 0.403760e-2, -0.516570e-5 };
    private static readonly double[] B15 = { -0.521280e-1, 0.271570e-3, -0.25e-6 }, B17 = { -0.687290e-1, -0.239381e-5, 0.518195e-6 };
    private static readonly double[] B55 = { -0.110596e-2, 0.813385e-4, -0.987220e-7 }, B77 = { -0.130820, 0.602540e-3, -0.644300e-6 };
    private static readonly double[] C222 = { 0.784980e-2, -0.398950e-4, 0.611870e-7 }, C223 = { 0.552066e-2, -0.168609e-4, 0.157169e-7 }, C233 = { 0.358783e-2, 0.806674e-5, -0.325798e-7 };
    private static readonly double[] C333 = { 0.205130e-2, 0.348880e-4, -0.837030e-7 }, C555 = { 0.104711e-2, -0.364887e-5, 0.467095e-8 }, C117 = { 0.736748e-2, -0.276578e-4, 0.343051e-7 };

    /// <summary>
    /// ISO 12213-3 压缩因子 at p (bar) and T (K). Set one (bySet1) characterizes the gas by its
    /// superior calorific value Hv (MJ/m3), relative density d, CO2 and H2; set two by d, N2, CO2
    /// and H2. Either gives the equivalent hydrocarbon's molar heating value H (MJ/kmol) and the
    /// five-component mixture that the virial equation Z = 1 + B/V + C/V² then uses.
    /// </summary>
    private static double Sgerg(double[] x, double Hv, double d, bool bySet1, double p, double T)
    {
        const double MN2 = 28.0135, MCO2 = 44.010, MH2 = 2.0159, MCO = 28.010, M0 = -2.709328, M1 = 0.021062199;
        double x3 = x[2], x5 = x[7], x7 = 0.0964 * x[7], x2 = x[1], x1 = 0, H = 0;
        double rho = d * 1.292923;                              //0 °C、101.325 kPa 下的密度 kg/m3
        double others = x3 * MCO2 + x5 * MH2 + x7 * MCO;
        double B = -0.065;
        for (int it = 0; it < 50; it++)
        {
            double n = 1 / (22.414097 + B);                     //kmol/m3
            if (bySet1)
            {
                // x1·H is fixed by the calorific value; the density then fixes H.
                double x1H = Hv / n - x5 * 285.83 - x7 * 282.98;
                H = x1H * (M0 - MN2) / (rho / n - x1H * M1 - (1 - x3 - x5 - x7) * MN2 - others);
                x1 = x1H / H;
                x2 = 1 - x1 - x3 - x5 - x7;
            }
            else
            {
                x1 = 1 - x2 - x3 - x5 - x7;
                H = ((rho / n - x2 * MN2 - others) / x1 - M0) / M1;
            }
            double Bnew = SgergB(273.15, H, x1, x2, x3, x5, x7);
            if (Math.Abs(Bnew - B) < 1e-12)
            {
                break;
            }
            B = Bnew;
        }

        B = SgergB(T, H, x1, x2, x3, x5, x7);
        double c111 = Poly(C111H, T, H), c222 = Poly(C222, T), c333 = Poly(C333, T), y12 = 0.92 + 0.0013 * (T - 270);
        double C = x1 * x1 * x1 * c111
            + 3 * x1 * x1 * x2 * Math.Pow(c111 * c111 * c222, 1.0 / 3) * y12
            + 3 * x1 * x1 * x3 * Math.Pow(c111 * c111 * c333, 1.0 / 3) * 0.92
            + 3 * x1 * x1 * x5 * Math.Pow(c111 * c111 * Poly(C555, T), 1.0 / 3) * 1.2
            + 3 * x1 * x2 * x2 * Math.Pow(c111 * c222 * c222, 1.0 / 3) * y12
            + 6 * x1 * x2 * x3 * Math.Pow(c111 * c222 * c333, 1.0 / 3) * 1.10
            + 3 * x1 * x3 * x3 * Math.Pow(c111 * c333 * c333, 1.0 / 3) * 0.92
            + x2 * x2 * x2 * c222 + 3 * x2 * x2 * x3 * Poly(C223, T) + 3 * x2 * x3 * x3 * Poly(C233, T)
            + x3 * x3 * x3 * c333 + x5 * x5 * x5 * Poly(C555, T) + 3 * x1 * x1 * x7 * Poly(C117, T);

        // Molar volume V (dm3/mol) from V = RT/p·(1 + B/V + C/V²), by successive substitution.
        double RT = 0.0831451 * T / p, V = RT + B;
        for (int it = 0; it < 100; it++)
        {
            double Vnew = RT * (1 + B / V + C / (V * V));
            if (Math.Abs(Vnew - V) < 1e-12 * V)
            {
                V = Vnew;
                break;
            }
            V = Vnew;
        }
        return 1 + B / V + C / (V * V);
    }

    // Second virial coefficient of the five-component mixture.
    private static double SgergB(double T, double H, double x1, double x2, double x3, double x5, double x7)
    {
        double b11 = Poly(B11H, T, H), b22 = Poly(B22, T), b33 = Poly(B33, T);
        double b12 = (0.72 + 1.875e-5 * (320 - T) * (320 - T)) * (b11 + b22) / 2;
        double b13 = -0.865 * Math.Sqrt(b11 * b33);
        return x1 * x1 * b11 + 2 * x1 * x2 * b12 + 2 * x1 * x3 * b13 + 2 * x1 * x5 * Poly(B15, T) + 2 * x1 * x7 * Poly(B17, T)
            + x2 * x2 * b22 + 2 * x2 * x3 * Poly(B23, T) + 2 * x2 * x5 * 0.012
            + x3 * x3 * b33 + x5 * x5 * Poly(B55, T) + x7 * x7 * Poly(B77, T);
    }

    private static double Poly(double[] a, double T)
    {
        return a[0] + a[1] * T + a[2] * T * T;
    }

    // The hydrocarbon terms: a quadratic in T for each power of H.
    private static double Poly(double[,] a, double T, double H)
    {
        double sum = 0;
        for (int k = 2; k >= 0; k--)
        {
            sum = sum * H + a[k, 0] + a[k, 1] * T + a[k, 2] * T * T;
        }
        return sum;
    }

    /// <summary>
    /// 参比温度下空气的压缩因子
    /// </summary>
    public static double AirCompressibility(double T)
    {
        return ZAir[Column(T)];
    }

    // 0, 15 or 20 °C column; a temperature between them takes the nearest.
    private static int Column(double T)
    {
        double t = T - 273.15;
        return t < 7.5 ? 0 : (t < 17.5 ? 1 : 2);
    }
}
