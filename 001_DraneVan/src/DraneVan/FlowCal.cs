/*
 * Computes natural gas flow results for three kinds of meter and writes them into a FlowParStruct
 * passed by ref, reading gas properties from a GasPropsSTRUCT. OFlowCal first corrects the device
 * diameters for temperature. It then takes viscosity from an interpolated table and an expansion
 * factor from KePenZhang_JiSuan, and solves the Reynolds number and discharge coefficient together
 * by a secant iteration over C_JiSuan before applying the CcdXsjs roughness correction. SdFlowCal
 * starts from a pulse count and NozellFLowCal from a critical-flow mass rate; all three move
 * between working and base volume through the reference conditions chosen by
 * ReferenceConditionCode. The viscosity, Cp and Cv tables are instance arrays refilled on every
 * lookup, and several checks show modal message boxes in the middle of a calculation.
 */
using System;
using System.Windows.Forms;

namespace DraneVan
{
    /// <summary>
    /// 流量计算公式
    /// </summary>
    public class FlowCal
    {
        #region '主要流量计算公式

        /// <summary>
        /// 孔板流量计算
        /// </summary>
        /// <param name="GasPar">输入GasPropsSTRUCT结构</param>
        /// <param name="FlowPar">输入FlowParStruct结构</param>
        public double OFlowCal(ref GasCalculator.GasPropsSTRUCT GasPar, ref GasCalculator.FlowParStruct FlowPar)
        {          
            //换算工况孔径和管径
            FlowPar.dOrificeD = FlowPar.dOrificeD * (1 + 0.000001 * CaiLiaoPzxs(FlowPar.dOrificeMaterial) * (FlowPar.FlowTemperature - 293.15));
            // Both diameters are in millimetres and are scaled by 1 + 1e-6·α·(T − 293.15), with α
            // taken from CaiLiaoPzxs. Carbon steel at 323.15 K gives 1 + 11.75e-6 × 30 =
            // 1.0003525, so 100 mm becomes about 100.035 mm. The corrected values overwrite the
            // struct fields, so calling OFlowCal again on the same struct applies the correction a
            // second time.
            FlowPar.dPipeD = FlowPar.dPipeD * (1 + 0.000001 * CaiLiaoPzxs(FlowPar.dPipeMaterial) * (FlowPar.FlowTemperature - 293.15));
            //计算孔径比
            FlowPar.dBeta = FlowPar.dOrificeD / FlowPar.dPipeD;
            // E = 1/√(1 − β⁴). For β = 0.5 that is 1/√0.9375 ≈ 1.0328; a β of 1 or more makes the
            // root zero or negative, and the factor becomes infinite or NaN.
            FlowPar.VelocityOfApproachFactor = 1 / Math.Pow(1 - Math.Pow(FlowPar.dBeta, 4), 0.5);
            //计算密度相对于101.325kPa，293.15K空气密度的比值
            FlowPar.GravityFactor = Math.Pow(1 / GasPar.dRD_Real, 0.5);
            //计算温度系数
            FlowPar.TemperatureFactor = Math.Pow(293.15 / FlowPar.FlowTemperature, 0.5);
            //气体等熵指数
            FlowPar.dKappa = GasPar.dKappa;
            //计算动力粘度
            FlowPar.dDViscosity = this.InterpolateViscosity(FlowPar.FlowPressure / 1000000, FlowPar.FlowTemperature, 2, 1);
            //计算可膨胀性系数
            FlowPar.dDExpCoefficient = KePenZhang_JiSuan(FlowPar.FlowPressure/1000000 ,FlowPar.DifferentialPressure,FlowPar.dBeta, FlowPar.dKappa, FlowPar.dCoreType, 0);
            //雷诺数与流出系数之比
            double dReOverC = 0; 
            // dReOverC is the pipe Reynolds number divided by the discharge coefficient: every
            // factor except C is known at this point, so Re = dReOverC × C. Pressure is held in
            // Pa, and the product p·Δp is scaled by 1e6 under the root. Viscosity enters through
            // the 1530000·RD/(μD) group, the same group that turns the final Reynolds number back
            // into base flow after the loop.
            dReOverC = 3.1795E-06 * (1530000 * GasPar.dRD_Real / (FlowPar.dDViscosity * FlowPar.dPipeD)) * FlowPar.VelocityOfApproachFactor * Math.Pow(FlowPar.dOrificeD, 2) * GasPar.SupercompressibilityFactor * FlowPar.GravityFactor * FlowPar.dDExpCoefficient * FlowPar.TemperatureFactor * Math.Sqrt(FlowPar.FlowPressure * FlowPar.DifferentialPressure / 1000000);
            // A holds Reynolds numbers, B the discharge coefficients computed from them, and C the
            // residuals A[i] − A[i−1]. Index 0 is the current guess, and indexes 1 and 2 are the
            // two passes made from it.
            double[] A = new double[4];
            double[] B = new double[4];
            double[] C = new double[4];
            double dBaseFlow= 0;
            int i = 0;
            // The iteration starts from Re = 1e6, whatever the actual flow.
            A[0] = 1000000;
            // The loop has no pass limit; it exits only through the relative convergence test
            // below.
            do
            {
                // Each pass makes two fixed-point steps Re → dReOverC·C(Re), giving two residuals
                // for the secant update at the end of the pass. After this for loop, i is 3, and
                // the secant line relies on that to address A[2], A[1], C[2] and C[1].
                for (i = 1; i <=2 ; i++)
                {
                    // C_JiSuan is called here with standard code 0, which is the ISO branch for
                    // device type 0, and with dCoreType as the device type. An out-of-range
                    // Reynolds number can make it show a message box on each of these calls.
                    B[i] = C_JiSuan(FlowPar.dPipeD, FlowPar.dBeta, A[i - 1], dReOverC,FlowPar.dPtmode, FlowPar.dCoreType, 0);
                    A[i] = dReOverC * B[i];
                    C[i] = A[i] - A[i - 1];
                }
                //差迭代收敛，记录结果
                if (!(Math.Abs((dReOverC - A[2] / B[1]) / dReOverC) > 0.000000000001))
                {
                    // The loop ends when two successive coefficients agree to a relative 1e-12,
                    // and base flow is recovered from the Reynolds number relation of that pass.
                    dBaseFlow = dReOverC * FlowPar.dDViscosity * FlowPar.dPipeD * B[2] / (1530000 * GasPar.dRD_Real);
                    // dRnPipe keeps the converged Reynolds number for the roughness correction
                    // below. DischargeCoefficient keeps the uncorrected C, which is later
                    // multiplied by the edge and roughness factors.
                    FlowPar.dRnPipe=A[2];
                    FlowPar.DischargeCoefficient =B[2];
                    break;
                }
                //差迭代法求解下一步的值
                A[0] = A[i - 1] - C[i - 1] * ((A[i - 1] - A[i - 2]) / (C[i - 1] - C[i - 2]));
            } while (true);

            //孔板锐利度标记
            FlowPar.dOrificeSharpness = 1;
            //孔板流动修正系数
            if (FlowPar.dCoreType == 0)
            {
                // A sharpness mark of 0 takes the factor from BkTable, using edge radius over
                // orifice diameter; any other mark is used as the factor itself. Device types
                // other than 0 always get 1.
                FlowPar.EdgeSharpnessFactor = FlowPar.dOrificeSharpness == 0 ? BkTable(FlowPar.dOrificeRk, FlowPar.dOrificeD, 1) : FlowPar.dOrificeSharpness;
            }
            else
            {
                FlowPar.EdgeSharpnessFactor = 1;
            }
            //节流件前上游侧管道内壁粗糙度修正系数
            FlowPar.dRoughNessPipe = CcdXsjs(FlowPar.dPipeType, FlowPar.dPipeD, FlowPar.dBeta, FlowPar.dRnPipe);

            //校正孔板流量系数
            FlowPar.DischargeCoefficient = FlowPar.DischargeCoefficient * FlowPar.EdgeSharpnessFactor * FlowPar.dRoughNessPipe;
            //基准体积流量
            FlowPar.BaseVolumeFlow = dBaseFlow * FlowPar.EdgeSharpnessFactor * FlowPar.dRoughNessPipe;

            // 工况体积流量
            FlowPar.dVFlowf = FlowConvert_BaseToWork(ref FlowPar, ref GasPar);

            //质量流量
            FlowPar.dMFlowb = FlowPar.BaseVolumeFlow * GasPar.BaseDensity;
            //热量计算
            FlowPar.dEFlowb = FlowPar.dMFlowb * GasPar.MassHigherHeatingValue;

            //计算流速
            FlowPar.dVelocityFlow = FlowPar.dVFlowf / (3.1415926 * Math.Pow(FlowPar.dPipeD / 2 / 1000, 2));

            //计算压力损失
            FlowPar.dPressLost = PressureLoss(FlowPar.DischargeCoefficient, FlowPar.dBeta, FlowPar.DifferentialPressure, FlowPar.dCoreType);
            
            // Base flow and C are scaled by the same two factors because flow is proportional to
            // C. Velocity divides the working flow by the pipe area in m², converting the diameter
            // from mm. The base volume flow is returned and also left in FlowPar, along with
            // working volume, mass, energy, velocity and pressure loss.
            return FlowPar.BaseVolumeFlow;
        }
        /// <summary>
        /// 超声流量计算
        /// </summary>
        /// <param name="GasPar">输入GasPropsSTRUCT结构</param>
        /// <param name="FlowPar">输入FlowParStruct结构</param>
        public double SdFlowCal(ref GasCalculator.GasPropsSTRUCT GasPar, ref GasCalculator.FlowParStruct FlowPar)
        {

            //工况积累
            FlowPar.dVFlowf = FlowPar.dPulseNum / FlowPar.dMeterFactor ;

            //转基准
            FlowPar.BaseVolumeFlow = FlowConvert_WorkToBase(ref FlowPar, ref GasPar);

            //质量流量
            FlowPar.dMFlowb = FlowPar.BaseVolumeFlow * GasPar.BaseDensity;
            //热量计算
            FlowPar.dEFlowb = FlowPar.dMFlowb * GasPar.MassHigherHeatingValue;
            // The working volume here is pulses divided by the meter factor. It is converted to
            // reference conditions through ReferenceConditionCode; mass follows from that base
            // volume, and energy from the mass.
            return FlowPar.BaseVolumeFlow;
        }
        /// <summary>
        /// 零级喷嘴
        /// </summary>
        /// <param name="ptAGA10">输入GasPropsSTRUCT结构</param>
        /// <param name="flPar">输入FlowParStruct结构</param>
        public double NozellFLowCal(ref GasCalculator.GasPropsSTRUCT ptAGA10, ref GasCalculator.FlowParStruct flPar)
        {

            // Any exception returns 0 as the flow, and fields already written to flPar before it
            // keep their new values.
            try
            {
                double Area, P2, T2, FlowTemp;
                //换算工况孔径和管径
                Double OrificeD = flPar.dOrificeD * (1 + 0.000001 * CaiLiaoPzxs(flPar.dOrificeMaterial) * (flPar.FlowTemperature - 293.15));
                // The diameters get the same thermal correction as in OFlowCal, but into locals,
                // so flPar keeps its input diameters and repeated calls do not compound the
                // correction.
                Double PipeD = flPar.dPipeD * (1 + 0.000001 * CaiLiaoPzxs(flPar.dPipeMaterial) * (flPar.FlowTemperature - 293.15));
                //计算孔径比
                Double Beta = OrificeD / PipeD;

                // Area is in mm² from the throat diameter. P2 and T2 scale the inlet pressure and
                // temperature by 1 plus a κ-dependent constant times β⁴, so they stay close to
                // inlet conditions at low β; at β = 0.25, β⁴ is about 0.0039.
                Area = 3.1415926 * (OrificeD / 2) * (OrificeD / 2);
                //计算喉部处静压
                P2 = flPar.FlowPressure * (1D + (ptAGA10.dKappa / 2) * (Math.Pow(2 / (ptAGA10.dKappa + 1), (ptAGA10.dKappa + 1) / (ptAGA10.dKappa - 1))) * Math.Pow(Beta, 4));
                //计算喉部处静温
                T2 = flPar.FlowTemperature * (1D + ((ptAGA10.dKappa - 1) / 2) * (2 / Math.Pow(ptAGA10.dKappa + 1, (ptAGA10.dKappa + 1) / (ptAGA10.dKappa - 1))) * Math.Pow(Beta, 4));
                //计算质量流量
                FlowTemp = Area * flPar.DischargeCoefficient * ptAGA10.dCstar * Math.Sqrt(ptAGA10.FlowingCompressibility * P2 * ptAGA10.FlowingDensity);

                //选择方程式
                if (Beta > 0.25)
                {
                    // Above β = 0.25 the mass rate is multiplied by the BetaG25 blend, evaluated
                    // at the throat values P2 and T2. At or below 0.25 no correction is applied.
                    FlowTemp *= BetaG25(P2, T2, Beta, ref ptAGA10);
                }

                // Here mass flow comes first, and base volume is derived from it by dividing by
                // BaseDensity; the other two methods go the opposite way, multiplying base volume
                // by density.
                flPar.dMFlowb = FlowTemp;
                //基准体积流量
                flPar.BaseVolumeFlow = flPar.dMFlowb / ptAGA10.BaseDensity;
                // The energy flow multiplies the mass flow by MassHigherHeatingValue, the same
                // way the other two methods do it.
                flPar.dEFlowb = flPar.dMFlowb * ptAGA10.MassHigherHeatingValue;

                //实际体积流量
                flPar.dVFlowf = FlowConvert_BaseToWork(ref flPar, ref ptAGA10);

                // The working volume is written by FlowConvert_BaseToWork, which returns 0 when
                // either compressibility is 0.
                return flPar.BaseVolumeFlow;
            }
            catch (Exception)
            {
                return 0;
            }
        }
        /// <summary>
        /// BetaG25喉部静压与下游静压的比
        /// </summary>
        private double BetaG25(double P0, double T0, double BetaB, ref GasCalculator.GasPropsSTRUCT ptAGA10)
        {
            // Ai and Bi are coefficients, and the four exponent arrays give powers of reduced
            // pressure and temperature for two 8-term sums. B_ve raises PR to PRi and TR to ni;
            // B_vep raises PR to the TRi entries and TR to mi.
            double[] Ai = new double[8];
            double[] Bi = new double[8];
            double[] ni = new double[8];
            double[] mi = new double[8];
            double[] PRi = new double[8];
            double[] TRi = new double[8];
            double B_vep = 0;
            double B_ve = 0;
            double PR = 0;
            double TR = 0;
            double BetaB_4 = 0;
            double G = 0;
            double Ve = 0;
            int i = 0;
            // dG25 weights the two sums, so the result is 0.35·G + 0.65·Ve.
            double dG25 = 0.65;
            Ai[0] = 1.068826E-3;
            Ai[1] = 1.199593E-2;
            Ai[2] = -1.48292E-3;
            Ai[3] = 2.764799E-4;
            Ai[4] = 7.920711E-5;
            Ai[5] = 1.11278E-3;
            Ai[6] = -6.815626E-5;
            Ai[7] = 3.86249E-8;
            Bi[0] = -3.46148E-3;
            Bi[1] = 5.28029E-3;
            Bi[2] = 1.195016E-2;
            Bi[3] = 1.664232E-3;
            Bi[4] = 1.159371E-3;
            Bi[5] = 7.260461E-3;
            Bi[6] = -7.541933E-4;
            Bi[7] = 2.613967E-7;
            PRi[0] = 0;
            PRi[1] = 0;
            PRi[2] = 0.5;
            PRi[3] = 1;
            PRi[4] = 2;
            PRi[5] = 3;
            PRi[6] = 5;
            PRi[7] = 10;
            TRi[0] = 0;
            TRi[1] = 0;
            TRi[2] = 0;
            TRi[3] = 1;
            TRi[4] = 1.5;
            TRi[5] = 3;
            TRi[6] = 5;
            TRi[7] = 10;
            ni[0] = -1;
            ni[1] = 0;
            ni[2] = -6;
            ni[3] = -1;
            ni[4] = -2;
            ni[5] = -8;
            ni[6] = -10;
            ni[7] = -18;
            mi[0] = -3;
            mi[1] = -1;
            mi[2] = 0;
            mi[3] = -2;
            mi[4] = -4;
            mi[5] = -10;
            mi[6] = -12;
            mi[7] = -15;
            // P0 arrives in Pa while CriticalPressure is multiplied by 1e6, so it is taken in MPa.
            // CriticalTemperature must be in K, like T0.
            PR = P0 / (ptAGA10.CriticalPressure * Math.Pow(10, 6));
            TR = T0 / ptAGA10.CriticalTemperature;
            for (i = 0; i <=7; i++)
            {
                // Terms with exponent 0 contribute their coefficient unchanged, since Math.Pow(x,
                // 0) is 1 even for x = 0.
                B_ve = B_ve + Ai[i] * Math.Pow(PR, PRi[i]) * Math.Pow(TR, ni[i]);
                B_vep = B_vep + Bi[i] * Math.Pow(PR, TRi[i]) * Math.Pow(TR, mi[i]);
            }
            // BetaB_4 is a sixth-degree polynomial in β; at β = 0.5 it is about 0.442, and it
            // scales each sum before that sum is added to 1.
            BetaB_4 = 25.879 * Math.Pow(BetaB, 6) - 32.693 * Math.Pow(BetaB, 5) + 34.276 * Math.Pow(BetaB, 4) - 6.0199 * Math.Pow(BetaB, 3) - 1.1156 * Math.Pow(BetaB, 2) - 0.1122 * BetaB + 0.0047;
            G = 1 + BetaB_4 * B_ve;
            Ve = 1 + BetaB_4 * B_vep;
            // Example: with B_ve = 0.01 and B_vep = 0.02 at β = 0.5, G ≈ 1.00442 and Ve ≈ 1.00884,
            // so the result is 0.35 × 1.00442 + 0.65 × 1.00884 ≈ 1.00729.
            return (1 - dG25) * G + dG25 * Ve;
        }
        #endregion
        #region '公式辅助计算
        /// <summary>
        /// Maps a material code from 0 to 14 to a linear expansion coefficient α, used as 1e-6·α
        /// per kelvin in the diameter corrections. Any other code leaves the result at 0, which
        /// makes that correction factor exactly 1.
        /// </summary>
        public static double CaiLiaoPzxs(int tempCaiLiao)
        {
            double CainLiaoPzxs = 0;
            switch (tempCaiLiao)
            {
                case 0:
                    //碳钢
                    CainLiaoPzxs = 11.75d;
                    break;
                //铸铜
                case 1:
                    CainLiaoPzxs = 11.6d;
                    break;
                //化工纯铁
                case 2:
                    CainLiaoPzxs = 11.16d;
                    break;
                //16Mn
                case 3:
                    CainLiaoPzxs = 11.59d;
                    break;
                //06Cr19Ni10
                case 4:
                    CainLiaoPzxs = 10.5d;
                    break;
                //022Cr17Ni12Mo2
                case 5:
                    CainLiaoPzxs = 10d;
                    break;
                //015Cr19Ni12Mo2Ti
                case 6:
                    CainLiaoPzxs = 10.2d;
                    break;
                //06Cr18Ni9Ti
                case 7:
                    CainLiaoPzxs = 15.5d;
                    break;
                //06Cr18Ni12Mo2Ti
                case 8:
                    CainLiaoPzxs = 11.5d;
                    break;
                //09Cr17Ni12Mo2Ti
                case 9:
                    CainLiaoPzxs = 10.8d;
                    break;
                //1Cr17Mn6Ni5N
                case 10:
                    CainLiaoPzxs = 16.6d;
                    break;
                //1Cr18Mn8Ni5N
                case 11:
                    CainLiaoPzxs = 11.4d;
                    break;
                //1Cr21Ni5Ti
                case 12:
                    CainLiaoPzxs = 16.55d;
                    break;
                //022Cr19Ni10
                case 13:
                    CainLiaoPzxs = 17.8d;
                    break;
                //022Cr18Ni10Mo2Ti
                case 14:
                    CainLiaoPzxs = 17.2d;
                    break;

            }
            return CainLiaoPzxs;
        }
        /// <summary>
        /// Returns the sample standard deviation of the first N values as a percentage of their
        /// mean, and passes the mean out through DataAver. N is the array length when Num is 0,
        /// otherwise Num, which must not exceed the length. For {9, 10, 11}: the mean is 10, the
        /// squared deviations sum to 2, √(2/2) = 1, and the result is 10.
        /// </summary>
        public static double DataEr(ref double DataAver, double[] data, int Num = 0)
        {
            double CalDataEr = 0;
            int N = 0;
            int I = 0;
            double AVG = 0;
            if (Num == 0)
            {
                N = data.GetUpperBound(0) + 1;
            }
            else
            {
                N = Num;
            }
            // With one value or none, it returns 0 before the mean is computed, so DataAver keeps
            // whatever the caller passed in.
            if ((N <= 1))
            {
                return CalDataEr;
            }
            AVG = 0;
            for (I = 0; I <= N - 1; I++)
            {
                AVG = AVG + data[I];
            }
            DataAver = AVG / N;
            AVG = 0;
            for (I = 0; I <= N - 1; I++)
            {
                AVG = AVG + Math.Pow((data[I] - DataAver), 2);
            }
            // Dividing by N − 1 gives the sample deviation. A mean of 0 on the next line divides
            // by zero and gives infinity or NaN, not an exception.
            AVG = Math.Sqrt(AVG / (N - 1));
            CalDataEr = (AVG * 100) / DataAver;
            return CalDataEr;
        }

        /// <summary>
        /// Arithmetic mean of the whole array. An empty array gives N = 0 and 0/0, which is NaN
        /// rather than an exception.
        /// </summary>
        public static double DataAVG(double[] data)
        {
            double dAVG = 0;
            int N = 0;
            int I = 0;
            double AVG = 0;
            dAVG = 0;
            N = data.GetUpperBound(0) + 1;
            AVG = 0;
            for (I = 0; I <= N - 1; I++)
            {
                AVG = AVG + data[I];
            }
            dAVG = AVG / N;
            return dAVG;
        }
        /// <summary>
        /// Sorts the caller's array in place into descending order with a bubble sort, then returns
        /// the first element as the maximum and puts the last into NumMin. {3, 1, 2} becomes {3, 2,
        /// 1}, returning 3 with NumMin 1. A one-element array returns its value for both; an empty
        /// array throws IndexOutOfRangeException at the final index.
        /// </summary>
        public static double GetMax(double[] MyArray, ref double NumMin)
        {
            int I = 0;
            int T = 0;
            double tem = 0;
            I = 0;
            while (I < MyArray.GetUpperBound(0))
            {
                T = MyArray.GetUpperBound(0);
                // Each inner pass walks from the end toward index I, swapping whenever the later
                // element is not smaller, so the largest remaining value ends up at position I.
                while (T > I)
                {
                    if (MyArray[T] >= MyArray[T - 1])
                    {
                        tem = MyArray[T];
                        MyArray[T] = MyArray[T - 1];
                        MyArray[T - 1] = tem;
                    }
                    T = T - 1;
                }
                I = I + 1;
            }
            NumMin = MyArray[MyArray.GetUpperBound(0)];
            return MyArray[0];
        }
        /// <summary>
        /// 基准流量及流量单位转换
        /// </summary>
        public static double FlowConvert_BaseToWork(ref GasCalculator.FlowParStruct flPar, ref GasCalculator.GasPropsSTRUCT ptAGA10)
        {
            double ZhuntiPs = 0;
            double ZhuntiTs = 0;

            try
            {
                // A zero compressibility on either side returns 0 before any division, and in that
                // case flPar.dVFlowf is left unchanged.
                if ((ptAGA10.FlowingCompressibility == 0) | (ptAGA10.BaseCompressibility == 0))
                {
                    return 0;
                }

                // ReferenceConditionCode picks base pressure in Pa and temperature in K: 0 →
                // 101325 Pa and 293.15 K, 1 → 288.15 K, 2 → 273.15 K, 3 → 101559.81 Pa and
                // 288.7055555 K. Any other code leaves both at 0, and the formula below then
                // computes 0/0, which is NaN.
                switch (ptAGA10.ReferenceConditionCode)
                {
                    //Ln
                    case 2:
                        ZhuntiPs = 101325;
                        ZhuntiTs = 273.15;
                        break;
                    //N
                    case 1:
                        ZhuntiPs = 101325;
                        ZhuntiTs = 288.15;
                        break;
                    //S
                    case 0:
                        ZhuntiPs = 101325;
                        ZhuntiTs = 293.15;
                        break;
                    //C
                    case 3:
                        ZhuntiPs = 101559.81;
                        ZhuntiTs = 288.7055555;
                        break;
                }
                // Qf = Qb·(Pb·Tf·Zf)/(Pf·Tb·Zb), with FlowPressure in Pa. With code 0, Tf = 293.15
                // K, equal Z values and Pf = 1013250 Pa, a base flow of 100 becomes 10.
                flPar.dVFlowf = flPar.BaseVolumeFlow * (ZhuntiPs * flPar.FlowTemperature * ptAGA10.FlowingCompressibility) / (flPar.FlowPressure * ZhuntiTs * ptAGA10.BaseCompressibility);
                return flPar.dVFlowf;

            }
            catch (Exception)
            {
                return 0;
            }
        }
        /// <summary>
        /// 工况流量和流量单位转换,工转基
        /// </summary>
        public static double FlowConvert_WorkToBase(ref GasCalculator.FlowParStruct flPar, ref GasCalculator.GasPropsSTRUCT ptAGA10)
        {
            double ZhuntiPs = 0;
            double ZhuntiTs = 0;

            try
            {
                // Uses the same reference table as FlowConvert_BaseToWork; an unknown code again
                // leaves both values at 0 and the result is 0/0.
                switch (ptAGA10.ReferenceConditionCode)
                {
                    //Ln
                    case 2:
                        ZhuntiPs = 101325;
                        ZhuntiTs = 273.15;
                        break;
                    //N
                    case 1:
                        ZhuntiPs = 101325;
                        ZhuntiTs = 288.15;
                        break;
                    //S
                    case 0:
                        ZhuntiPs = 101325;
                        ZhuntiTs = 293.15;
                        break;
                    //C
                    case 3:
                        ZhuntiPs = 101559.81;
                        ZhuntiTs = 288.7055555;
                        break;
                }
                // Qb = Qf·(Pf·Tb·Zb)/(Pb·Tf·Zf), the inverse of the base-to-work formula, so a
                // working flow of 10 under the conditions of that example returns 100. No zero
                // check runs first, so a zero FlowingCompressibility gives infinity, or NaN when
                // the flow is also 0.
                flPar.BaseVolumeFlow = flPar.dVFlowf * (flPar.FlowPressure * ZhuntiTs * ptAGA10.BaseCompressibility) / (ZhuntiPs * flPar.FlowTemperature * ptAGA10.FlowingCompressibility);
                return flPar.BaseVolumeFlow;
            }
            catch (Exception)
            {
                return 0;
            }
        }
        /// 压力损失计算
        public double PressureLoss(double tempLiuChuXiShu, double tempZjb, double tempDp, int JieLiuZhuangZhi)
        {
            // All three device codes use the same expression. Any other code returns 0. Example: β
            // = 0.5, C = 0.6: (0.9798 − 0.15)/(0.9798 + 0.15) ≈ 0.7345 of the differential pressure.
            double PressLost = 0;
            switch (JieLiuZhuangZhi)
            {
                case 0:
                    PressLost = tempDp * (Math.Sqrt(1 - Math.Pow(tempZjb, 4) * (1 - Math.Pow(tempLiuChuXiShu, 2))) - tempLiuChuXiShu * Math.Pow(tempZjb, 2)) / (Math.Sqrt(1 - Math.Pow(tempZjb, 4) * (1 - Math.Pow(tempLiuChuXiShu, 2))) + tempLiuChuXiShu * Math.Pow(tempZjb, 2));
                    break;
                case 1:
                    PressLost = tempDp * (Math.Sqrt(1 - Math.Pow(tempZjb, 4) * (1 - Math.Pow(tempLiuChuXiShu, 2))) - tempLiuChuXiShu * Math.Pow(tempZjb, 2)) / (Math.Sqrt(1 - Math.Pow(tempZjb, 4) * (1 - Math.Pow(tempLiuChuXiShu, 2))) + tempLiuChuXiShu * Math.Pow(tempZjb, 2));
                    break;
                case 2:
                    PressLost = tempDp * (Math.Sqrt(1 - Math.Pow(tempZjb, 4) * (1 - Math.Pow(tempLiuChuXiShu, 2))) - tempLiuChuXiShu * Math.Pow(tempZjb, 2)) / (Math.Sqrt(1 - Math.Pow(tempZjb, 4) * (1 - Math.Pow(tempLiuChuXiShu, 2))) + tempLiuChuXiShu * Math.Pow(tempZjb, 2));
                    break;
            }
            return PressLost;
        }

        /// <summary>
        /// 将按压力分列的表格数据写入[温度,压力]二维表
        /// </summary>
        private static void FillTable(double[,] table, double[][] columns)
        {
            // columns[p] holds the values at one pressure point for every temperature, and each is
            // written down column p of the [temperature, pressure] table. Each inner array must
            // fit the table's first dimension and the outer array its second, or the write throws
            // IndexOutOfRangeException.
            for (int p = 0; p < columns.Length; p++)
            {
                for (int t = 0; t < columns[p].Length; t++)
                {
                    table[t, p] = columns[p][t];
                }
            }
        }

        /// <summary>
        /// 温度压力二次插值计算
        /// </summary>
        public double InterpolateViscosity(double tempP_jy, double tempT, int PU, int TU)
        {
            // Looks up the value OFlowCal uses as dynamic viscosity by bilinear interpolation in
            // an 8-temperature by 11-pressure table held in instance fields. The axes and data are
            // rewritten on every call before use. Pressure is in MPa and temperature in K, as
            // OFlowCal passes them.
            double Dlndjs = 0;
            double Dlndjs1 = 0;
            double Dlndjs2 = 0;
            double aa = 0;
            double bb = 0;
            long li_Temp = 0;
            long li_Temp1 = 0;
            long li_Temp2 = 0;

            Dlndjs_Dlnd_T[0] = 258.15;
            Dlndjs_Dlnd_T[1] = 273.15;
            Dlndjs_Dlnd_T[2] = 288.15;
            Dlndjs_Dlnd_T[3] = 303.15;
            Dlndjs_Dlnd_T[4] = 318.15;
            Dlndjs_Dlnd_T[5] = 333.15;
            Dlndjs_Dlnd_T[6] = 348.15;
            Dlndjs_Dlnd_T[7] = 363.15;

            Dlndjs_Dlnd_P[0] = 0.1f;
            Dlndjs_Dlnd_P[1] = 1;
            Dlndjs_Dlnd_P[2] = 2;
            Dlndjs_Dlnd_P[3] = 3;
            Dlndjs_Dlnd_P[4] = 4;
            Dlndjs_Dlnd_P[5] = 5;
            Dlndjs_Dlnd_P[6] = 6;
            Dlndjs_Dlnd_P[7] = 7;
            Dlndjs_Dlnd_P[8] = 8;
            Dlndjs_Dlnd_P[9] = 9;
            Dlndjs_Dlnd_P[10] = 10;

            //每行为一个压力点下各温度的数据
            FillTable(Dlndjs_Dlnd_Data, new double[][]
            {
                new double[] { 976, 1027, 1071, 1123, 1167, 1213, 1260, 1303 },
                new double[] { 991, 1040, 1082, 1135, 1178, 1224, 1270, 1312 },
                new double[] { 1014, 1063, 1106, 1153, 1196, 1239, 1281, 1323 },
                new double[] { 1044, 1091, 1127, 1174, 1216, 1257, 1297, 1338 },
                new double[] { 1073, 1118, 1149, 1195, 1236, 1275, 1313, 1352 },
                new double[] { 1114, 1151, 1180, 1224, 1261, 1297, 1333, 1372 },
                new double[] { 1156, 1185, 1211, 1253, 1287, 1320, 1352, 1391 },
                new double[] { 1207, 1230, 1250, 1289, 1318, 1346, 1374, 1412 },
                new double[] { 1261, 1276, 1289, 1324, 1350, 1373, 1396, 1432 },
                new double[] { 1331, 1331, 1335, 1366, 1385, 1403, 1424, 1456 },
                new double[] { 1405, 1389, 1383, 1409, 1421, 1435, 1451, 1482 }
            });

            // Inputs outside the grid, 258.15–363.15 K and 0.1–10 MPa, are moved to its edges, so
            // the result never extrapolates. The clamped values stay local because these
            // parameters are passed by value.
            if (tempT < Dlndjs_Dlnd_T[0])
            {
                tempT = Dlndjs_Dlnd_T[0];
            }
            if (tempT > Dlndjs_Dlnd_T[7])
            {
                tempT = Dlndjs_Dlnd_T[7];
            }
            if (tempP_jy < Dlndjs_Dlnd_P[0])
            {
                tempP_jy = Dlndjs_Dlnd_P[0];
            }
            if (tempP_jy > Dlndjs_Dlnd_P[10])
            {
                tempP_jy = Dlndjs_Dlnd_P[10];
            }

            // The first bracket that contains the value wins, so a value exactly on an inner grid
            // point takes the lower interval with a weight of 1.
            for (li_Temp = 0; li_Temp <= 6; li_Temp++)
            {
                if ((tempT >= Dlndjs_Dlnd_T[li_Temp]) && (tempT <= Dlndjs_Dlnd_T[li_Temp + 1]))
                {
                    li_Temp1 = li_Temp;
                    break;
                }
            }
            for (li_Temp = 0; li_Temp <= 9; li_Temp++)
            {
                if ((tempP_jy >= Dlndjs_Dlnd_P[li_Temp]) && (tempP_jy <= Dlndjs_Dlnd_P[li_Temp + 1]))
                {
                    li_Temp2 = li_Temp;
                    break;
                }
            }

            // aa is the fractional position between the two bracketing pressures, and bb is the
            // fractional position between the two bracketing temperatures.
            if ((Dlndjs_Dlnd_P[li_Temp2 + 1] - Dlndjs_Dlnd_P[li_Temp2]) != 0)
            {
                aa = (tempP_jy - Dlndjs_Dlnd_P[li_Temp2]) / (Dlndjs_Dlnd_P[li_Temp2 + 1] - Dlndjs_Dlnd_P[li_Temp2]);
            }
            else
            {
                aa = 0;
            }
            if (Dlndjs_Dlnd_T[li_Temp1 + 1] - Dlndjs_Dlnd_T[li_Temp1] != 0)
            {
                bb = (tempT - Dlndjs_Dlnd_T[li_Temp1]) / (Dlndjs_Dlnd_T[li_Temp1 + 1] - Dlndjs_Dlnd_T[li_Temp1]);
            }
            else
            {
                bb = 0;
            }
            // Interpolation runs along pressure at the lower and upper temperature rows, then
            // between those two results along temperature, and the table value is divided by
            // 100000. At 280.65 K and 1.5 MPa both weights are 0.5: the rows give 1051.5 and 1094,
            // which blend to 1072.75, returned as 0.0107275.
            Dlndjs1 = Dlndjs_Dlnd_Data[li_Temp1, li_Temp2] + (Dlndjs_Dlnd_Data[li_Temp1, li_Temp2 + 1] - Dlndjs_Dlnd_Data[li_Temp1, li_Temp2]) * aa;
            Dlndjs2 = Dlndjs_Dlnd_Data[li_Temp1 + 1, li_Temp2] + (Dlndjs_Dlnd_Data[li_Temp1 + 1, li_Temp2 + 1] - Dlndjs_Dlnd_Data[li_Temp1 + 1, li_Temp2]) * aa;
            Dlndjs = (Dlndjs1 + (Dlndjs2 - Dlndjs1) * bb) / 100000;
            return Dlndjs;
        }
        /// <summary>
        /// Returns the expansion factor ε for a device type and a standard code (0 ISO, 1 AGA).
        /// Pressure comes in MPa and differential pressure in Pa, and N2 is the pressure ratio (p −
        /// Δp)/p. Type or standard codes not listed leave ε at 0.
        /// </summary>
        private double KePenZhang_JiSuan(double tempP_jy_MPa, double tempDp_Pa, double tempZjb, double tempDszs, int JIeliuType, int JiSuanBiaoZhun)
        {
            double Epsilon = 0;
            double N2 = 0;
            switch (JIeliuType)
            {
                case 0: //孔板
                    switch (JiSuanBiaoZhun)
                    {
                        case 0: //ISO
                            // Example: 1 MPa, Δp = 10000 Pa, β = 0.5 and κ = 1.3 give N2 = 0.99, a
                            // bracket of about 0.3706 and 1 − 0.99^(1/1.3) ≈ 0.0077, so ε ≈
                            // 0.9971.
                            N2 = (tempP_jy_MPa * 1000000 - tempDp_Pa) / (tempP_jy_MPa * 1000000);
                            Epsilon = 1 - (0.351 + 0.256 * Math.Pow(tempZjb, 4) + 0.93 * Math.Pow(tempZjb, 8)) * (1 - Math.Pow(N2, 1 / tempDszs));
                            break;
                        case 1: //AGA
                            // The AGA form is linear in Δp/(p·κ): the same inputs give 1 − 0.4319
                            // × 0.00769 ≈ 0.9967.
                            Epsilon = 1 - (0.41 + 0.35 * Math.Pow(tempZjb, 4)) * tempDp_Pa / (1000000 * tempP_jy_MPa * tempDszs);
                            break;
                    }
                    break;
                case 1:
                case 2:
                case 3:
                case 4:
                case 5:
                case 6:
                    switch (JiSuanBiaoZhun)
                    {
                        case 0: //ISO
                            N2 = (tempP_jy_MPa * 1000000 - tempDp_Pa) / (tempP_jy_MPa * 1000000);
                            // This form divides by 1 − N2 and by κ − 1, so a zero differential
                            // pressure or κ = 1 yields NaN or infinity. With N2 = 0.99, β = 0.5
                            // and κ = 1.3 it gives about 0.9937.
                            Epsilon = Math.Pow((tempDszs * Math.Pow(N2, 2 / tempDszs) / (tempDszs - 1) * ((1 - Math.Pow(tempZjb, 4)) / (1 - Math.Pow(tempZjb, 4) * Math.Pow(N2, 2 / tempDszs))) * ((1 - Math.Pow(N2, (tempDszs - 1) / tempDszs)) / (1 - N2))), 0.5);
                            break;
                        case 1: //AGA
                            Epsilon = 1 - (0.41 + 0.35 * Math.Pow(tempZjb, 4)) * tempDp_Pa / (1000000 * tempP_jy_MPa * tempDszs);
                            break;
                    }
                    break;
                case 7: //长径喷嘴
                    Epsilon = 1 - (0.41 + 0.35 * Math.Pow(tempZjb, 4)) * tempDp_Pa / (1000000 * tempP_jy_MPa * tempDszs);
                    break;
                case 8: //零级喷嘴
                    N2 = (tempP_jy_MPa * 1000000 - tempDp_Pa) / (tempP_jy_MPa * 1000000);
                    Epsilon = 1 - (0.351 + 0.256 * Math.Pow(tempZjb, 4) + 0.93 * Math.Pow(tempZjb, 8)) * (1 - Math.Pow(N2, 1 / tempDszs));
                    N2 = (tempP_jy_MPa * 1000000 - tempDp_Pa) / (tempP_jy_MPa * 1000000);
                    // Type 8 averages the orifice-style and nozzle-style results from the same N2.
                    // Types 7, 8 and 9 ignore the standard code.
                    Epsilon = 0.5 * (Epsilon + Math.Pow((tempDszs * Math.Pow(N2, 2 / tempDszs) / (tempDszs - 1) * ((1 - Math.Pow(tempZjb, 4)) / (1 - Math.Pow(tempZjb, 4) * Math.Pow(N2, 2 / tempDszs))) * ((1 - Math.Pow(N2, (tempDszs - 1) / tempDszs)) / (1 - N2))), 0.5));
                    break;
                case 9: //椭圆孔板
                    Epsilon = 1 - (0.41 + 0.35 * Math.Pow(tempZjb, 4)) * tempDp_Pa / (1000000 * tempP_jy_MPa * tempDszs);
                    break;
            }
            return Epsilon;
        }
        /// <summary>
        /// 孔板流量系数C的计算
        /// </summary>
        /// <param name="tempReD">管道雷诺数</param>
        /// <param name="JiSuanBiaoZhun">0----ISO，1----AGA</param>
        public double C_JiSuan(double tempGj, double tempZjb, double tempReD, double tempconQvA, int tempQyfs, int JieLiuType, int JiSuanBiaoZhun)
        {
            // Computes the discharge coefficient for the device type at Reynolds number tempReD,
            // then checks tempconQvA × C, which in OFlowCal is the Reynolds number that C implies,
            // against the type's range. tempGj is the pipe diameter in mm, and unknown type codes
            // leave C at 0.
            double CalmedC = 0;
            double L1 = 0;
            double L2 = 0;
            //压力取法
            switch (JieLiuType)
            {
                case 0:
                    // L1 and L2 are the upstream and downstream tap distances relative to D. A tap
                    // code not listed keeps both at 0, the same as corner taps.
                    switch (tempQyfs)
                    {
                        //角接取压
                        case 0:
                            // Corner taps use 0. For flange taps L1 = L2 = 25.4/D, so a 100 mm
                            // pipe gives 0.254, and the third option uses the fixed pair 1 and
                            // 0.47.
                            L1 = 0;
                            L2 = 0;
                            break;
                        //法兰取压
                        case 1:
                            L1 = 25.4 / tempGj;
                            L2 = L1;
                            break;
                        //德兰法兰
                        case 2:
                            L1 = 1;
                            L2 = 0.47f;
                            break;
                    }
                    switch (JiSuanBiaoZhun)
                    {
                        //ISO推荐
                        case 0:
                            // Pipes below 71.12 mm add the small-pipe term 0.011(0.75 − β)(2.8 −
                            // D/25.4). At D = 50 mm and β = 0.5 that term is about 0.0049.
                            if (tempGj >= 71.12)
                            {
                                // With corner taps, both tap terms vanish because 0.043 + 0.08 −
                                // 0.123 = 0 and L2 = 0. Example at β = 0.5 and Re = 1e6: the
                                // β-only part is 0.5961 + 0.006525 − 0.000844 ≈ 0.6018, and the
                                // two Reynolds terms add about 0.0003 and 0.0017, for C ≈ 0.6038.
                                CalmedC = ((0.5961 + 0.0261 * Math.Pow(tempZjb, 2) - 0.216 * Math.Pow(tempZjb, 8)) + 0.000521 * Math.Pow(tempZjb * 1000000 / tempReD, 0.7) + (0.0188 + 0.0063 * Math.Pow(tempZjb * 19000 / tempReD, 0.8)) * Math.Pow(tempZjb, 3.5) * Math.Pow(1000000 / tempReD, 0.3) + (0.043 + 0.08 * Math.Exp(-10 * L1) - 0.123 * Math.Exp(-7 * L1)) * (1 - 0.11 * Math.Pow(tempZjb * 19000 / tempReD, 0.8)) * (Math.Pow(tempZjb, 4) * Math.Pow(1 - Math.Pow(tempZjb, 4), -1)) - 0.031 * (2 * L2 / (1 - tempZjb) - 0.8 * Math.Pow(2 * L2 / (1 - tempZjb), 1.1)) * Math.Pow(tempZjb, 1.3));
                            }
                            else if (tempGj < 71.12)
                            {
                                CalmedC = 0.5961 + 0.0261 * Math.Pow(tempZjb, 2) - 0.216 * Math.Pow(tempZjb, 8) + 0.000521 * Math.Pow(tempZjb * 1000000 / tempReD, 0.7) + (0.0188 + 0.0063 * Math.Pow(tempZjb * 19000 / tempReD, 0.8)) * Math.Pow(tempZjb, 3.5) * Math.Pow(1000000 / tempReD, 0.3) + (0.043 + 0.08 * Math.Exp(-10 * L1) - 0.123 * Math.Exp(-7 * L1)) * (1 - 0.11 * Math.Pow(tempZjb * 19000 / tempReD, 0.8)) * Math.Pow(tempZjb, 4) * Math.Pow(1 - Math.Pow(tempZjb, 4), -1) - 0.031 * (2 * L2 / (1 - tempZjb) - 0.8 * Math.Pow(2 * L2 / (1 - tempZjb), 1.1)) * Math.Pow(tempZjb, 1.3) + 0.011 * (0.75 - tempZjb) * (2.8 - tempGj / 25.4);
                            }
                            break;
                        //AGA
                        case 1:
                            // With L1 = 0, as for corner taps, the second formula applies and its
                            // β⁴ term drops out.
                            if (0.09 * L1 >= 0.039)
                            {
                                // The threshold 0.09·L1 ≥ 0.039 means L1 ≥ about 0.433. Flange
                                // taps reach it only when D ≤ about 58.6 mm; for example, D = 50
                                // mm gives L1 = 0.508.
                                CalmedC = (0.5959 + 0.0312 * Math.Pow(tempZjb, 2.1) - 0.184 * Math.Pow(tempZjb, 8) + 0.0029 * Math.Pow(tempZjb, 2.5) * Math.Pow(1000000 / tempReD, 0.75) + 0.039 * Math.Pow(tempZjb, 4) * Math.Pow(1 - Math.Pow(tempZjb, 4), -1) - 0.0337 * L1 * Math.Pow(tempZjb, 3));
                            }
                            else if (0.09 * L1 < 0.039)
                            {
                                CalmedC = 0.5959 + 0.0312 * Math.Pow(tempZjb, 2.1) - 0.184 * Math.Pow(tempZjb, 8) + 0.0029 * Math.Pow(tempZjb, 2.5) * Math.Pow(1000000 / tempReD, 0.75) + 0.09 * L1 * Math.Pow(tempZjb, 4) * Math.Pow(1 - Math.Pow(tempZjb, 4), -1) - 0.0337 * L1 * Math.Pow(tempZjb, 3);
                            }
                            break;
                    }
                    break;
                //长径喷嘴计算
                case 1:
                    CalmedC = 0.99d - 0.2262d * Math.Pow(tempZjb, 4.1) - (0.00175 * Math.Pow(tempZjb, 2) - 0.0033 * Math.Pow(tempZjb, 4.15)) * (1000000 / Math.Pow(tempReD, 1.15));
                    break;
                //零级喷嘴
                case 2:
                    // Example: at β = 0.25 and Re = 1e6, C = 0.9965 − 0.00653 × 0.5 × 1 ≈ 0.9932.
                    CalmedC = 0.9965d - 0.00653 * Math.Pow(tempZjb, 0.5) * Math.Pow(1000000 / tempReD, 0.5);
                    break;
                //文丘里管计算
                case 3:
                    // Types 3 to 9 do not depend on Reynolds number: 3, 7 and 9 are polynomials in
                    // β, and 4, 5, 6 and 8 are fixed values.
                    CalmedC = 0.9858d - 0.196d * Math.Pow(tempZjb, 4.5);
                    break;
                //粗铸文丘里管
                case 4:
                    CalmedC = 0.984f;
                    break;
                //机加文丘里管
                case 5:
                    CalmedC = 0.995f;
                    break;
                //粗焊铁板文丘里管
                case 6:
                    CalmedC = 0.985f;
                    break;
                //椭圆孔板
                case 7:
                    CalmedC = 0.73823 - 0.3309 * tempZjb - 1.1615 * Math.Pow(tempZjb, 2) + 1.5084 * Math.Pow(tempZjb, 3);
                    break;
                //1/8圆孔板
                case 8:
                    CalmedC = 0.734f;
                    break;
                //1/4圆孔板
                case 9:
                    CalmedC = 0.9355 - 1.6889 * tempZjb + 3.0428 * Math.Pow(tempZjb, 2) - 1.7989 * Math.Pow(tempZjb, 3);
                    break;
            }
            // ConReD is tempconQvA × C for types 0 to 6, and types 7 to 9 skip the check. Types 0
            // and 4 return straight after their message while the others fall through, but every
            // path returns the same CalmedC, so a message never changes the result. Each
            // MessageBox.Show blocks the calculating thread until it is dismissed.
            double ConReD = 0;
            //雷诺数适用范围检查
            switch (JieLiuType)
            {
                case 0:
                    //对直管段ReD进行校正
                    ConReD = tempconQvA * CalmedC;
                    switch (JiSuanBiaoZhun)
                    {
                        //GERG-2004
                        case 0:
                            // ISO check for type 0: the Reynolds number must be at least 170·β²·D,
                            // which is 4250 for β = 0.5 and D = 100 mm.
                            if (ConReD < 170 * Math.Pow(tempZjb, 2) * tempGj)
                            {
                                MessageBox.Show("雷诺数超过标准孔板的使用范围！停止计算！", "提示");
                                return CalmedC;
                            }
                            break;
                        //AGA-3
                        case 1:
                            // AGA check for type 0: for 0.1 ≤ β ≤ 0.56 the floor is 5000, and
                            // above 0.56 it is 16000·β²·D, for example 576000 at β = 0.6 and D =
                            // 100 mm. β below 0.1 is not checked.
                            if (tempZjb >= 0.1 & tempZjb <= 0.56)
                            {
                                if (ConReD < 5000)
                                {
                                    MessageBox.Show("雷诺数超过标准喷嘴的使用范围！停止计算！", "提示");
                                    return CalmedC;
                                }
                            }
                            if (tempZjb > 0.56)
                            {
                                if (ConReD < 16000 * Math.Pow(tempZjb, 2) * tempGj)
                                {
                                    MessageBox.Show("雷诺数超过标准喷嘴的使用范围！停止计算！", "提示");
                                    return CalmedC;
                                }
                            }
                            break;
                    }
                    break;

                //ISO5167范围内
                case 1:
                    ConReD = tempconQvA * CalmedC;
                    // Type 1 limits depend on β: 70000 to 1e7 for 0.3 ≤ β < 0.44, and 20000 to 1e7
                    // for 0.44 ≤ β < 0.8. No limit applies outside those bands.
                    if (tempZjb >= 0.3 & tempZjb < 0.44)
                    {
                        if (ConReD < 70000 | ConReD > 10000000)
                        {
                            MessageBox.Show("雷诺数超过标准喷嘴的使用范围！停止计算！", "提示");
                        }
                    }
                    if (tempZjb >= 0.44 & tempZjb < 0.8)
                    {
                        if (ConReD < 20000 | ConReD > 10000000)
                        {
                            MessageBox.Show("雷诺数超过标准喷嘴的使用范围！停止计算！", "提示");
                        }
                    }
                    break;
                //长径喷嘴
                case 2:
                    ConReD = tempconQvA * CalmedC;
                    if (ConReD < 10000 | ConReD > 10000000)
                    {
                        MessageBox.Show("雷诺数超过长径喷嘴的使用范围！停止计算！", "提示");
                    }
                    break;
                //文丘里喷嘴
                case 3:
                    ConReD = tempconQvA * CalmedC;
                    if (ConReD < 150000 | ConReD > 2000000)
                    {
                        MessageBox.Show("雷诺数超过文丘里喷嘴的使用范围！停止计算！", "提示");
                    }
                    break;
                //文丘里
                case 4:
                    ConReD = tempconQvA * CalmedC;
                    if (ConReD < 200000 | ConReD > 2000000)
                    {
                        MessageBox.Show("雷诺数超过粗铸收缩段经典文丘里管的使用范围！停止计算！", "提示");
                        return CalmedC;
                    }
                    break;
                case 5:
                    ConReD = tempconQvA * CalmedC;
                    if (ConReD < 200000 | ConReD > 1000000)
                    {
                        MessageBox.Show("雷诺数超过机械加工收缩段经典文丘里管的使用范围！停止计算！", "提示");
                    }
                    break;
                case 6:
                    ConReD = tempconQvA * CalmedC;
                    if (ConReD < 200000 | ConReD > 2000000)
                    {
                        MessageBox.Show("雷诺数超过粗焊铁板收缩段经典文丘里管的使用范围！停止计算！", "提示");
                    }
                    break;
            }
            return CalmedC;
        }
        /// <summary>
        /// 孔板流动修正系数
        /// </summary>
        private double BkTable(double temPrk, double tempKj, int tempBkjsff)
        {
            // Linear lookup of an edge correction factor against UD = temPrk / tempKj over a
            // 10-point table from 0.0004 to 0.015. At or below 0.0004 it returns 1, above 0.015 it
            // returns 1.065, and tempBkjsff other than 1 returns 0. Example: UD = 0.005 lies
            // between 0.004 and 0.006, giving about 1.022 + 0.001 × 0.010 / 0.002 = 1.027.
            double[] x = new double[10];
            double[] Y = new double[10];
            double UD = 0;
            if (tempBkjsff == 1)
            {
                UD = temPrk / tempKj;
                long i = 0;
                long j = 0;
                x[0] = 0.0004f;
                x[1] = 0.001f;
                x[2] = 0.002f;
                x[3] = 0.004f;
                x[4] = 0.006f;
                x[5] = 0.008f;
                x[6] = 0.01f;
                x[7] = 0.012f;
                x[8] = 0.014f;
                x[9] = 0.015f;
                Y[0] = 1;
                Y[1] = 1.005f;
                Y[2] = 1.012f;
                Y[3] = 1.022f;
                Y[4] = 1.032f;
                Y[5] = 1.04f;
                Y[6] = 1.048f;
                Y[7] = 1.055f;
                Y[8] = 1.062f;
                Y[9] = 1.065f;
                if (UD <= 0.0004)
                {
                    return 1;
                }
                else if (UD > 0.015)
                {
                    return 1.065f;
                }
                else
                {
                    for (i = 0; i <= 8; i++)
                    {
                        if (UD >= x[i] && UD <= x[i + 1])
                        {
                            j = i;
                            break;
                        }
                    }
                    return Y[j] + (UD - (x[j])) * (Y[j + 1] - Y[j]) / (x[j + 1] - x[j]);
                }
            }
            else
                return 0;
        }
        /// <summary>
        ///  节流件前上游侧管道内壁粗糙度修正系数
        /// </summary>
        private double CcdXsjs(double tempPipeType, double tempGj, double tempZjb, double TempRed)
        {
            // Computes a roughness factor for the discharge coefficient. It picks a wall roughness
            // K, in the same unit as D, from the pipe type code, forms D/K, and interpolates a
            // table over D/K and β². At lower Reynolds numbers it then scales down the amount by
            // which the factor exceeds 1.
            double XiShu = 0;
            double glhd = 0;
            double CunWei1 = 0;
            double CunWei2 = 0;
            double CunWei3 = 0;
            double TreatZ = 0;
            double TreatX = 0;
            long i = 0;
            long j = 0;
            long k = 0;
            // Codes 0, 2, 4, 6, 8 and 10 set K. Any other code leaves K at 0, so D/K becomes
            // infinite for a positive diameter, is held at 3400 below, and the factor ends up 1.
            if (tempPipeType == 0)
            {
                glhd = 0.075f;
            }
            else if (tempPipeType == 2)
            {
                glhd = 0.075f;
            }
            else if (tempPipeType == 4)
            {
                glhd = 0.15f;
            }
            else if (tempPipeType == 6)
            {
                glhd = 2.1f;
            }
            else if (tempPipeType == 8)
            {
                glhd = 0.15f;
            }
            else if (tempPipeType == 10)
            {
                glhd = 0.25f;
            }
            // D/K below 400 is raised to 400 after a modal warning, and any D/K from 3400 up is
            // held at 3400.
            CunWei1 = tempGj / glhd;
            if (CunWei1 < 400)
            {
                MessageBox.Show("粗糙度取得太高,粗略计算", "提示");
                CunWei1 = 400;
            }
            if (CunWei1 >= 3400)
            {
                CunWei1 = 3400;
            }
            //当D/K<3200时公式才成立
            if (CunWei1 < 3200 & Math.Pow(tempZjb, 2) > 0.1 & Math.Pow(tempZjb, 2) < 0.64)
            {
                //表中的D/K值
                int[] CunWei = new int[10];
                //表中的孔板开孔直径比
                double[] BiJiao = new double[8];
                //管内壁粗糙度修正系数
                double[,] XiuZheng = new double[10, 8];
                // This branch runs only for D/K < 3200 and 0.1 < β² < 0.64; everywhere else the
                // factor is 1. D/K steps by 400 from 400 to 3200 and then reaches 3400, β² runs
                // from 0.1 to 0.64, and XiuZheng is indexed [D/K, β²].
                CunWei[0] = 400;
                CunWei[1] = 800;
                CunWei[2] = 1200;
                CunWei[3] = 1600;
                CunWei[4] = 2000;
                CunWei[5] = 2400;
                CunWei[6] = 2800;
                CunWei[7] = 3200;
                CunWei[8] = 3400;
                BiJiao[0] = 0.1f;
                BiJiao[1] = 0.2f;
                BiJiao[2] = 0.3f;
                BiJiao[3] = 0.4f;
                BiJiao[4] = 0.5f;
                BiJiao[5] = 0.6f;
                BiJiao[6] = 0.64f;
                XiuZheng[0, 0] = 1.002f;
                XiuZheng[1, 0] = 1;
                XiuZheng[2, 0] = 1;
                XiuZheng[3, 0] = 1;
                XiuZheng[4, 0] = 1;
                XiuZheng[5, 0] = 1;
                XiuZheng[6, 0] = 1;
                XiuZheng[7, 0] = 1;
                XiuZheng[8, 0] = 1;
                XiuZheng[0, 1] = 1.003f;
                XiuZheng[1, 1] = 1.002f;
                XiuZheng[2, 1] = 1.001f;
                XiuZheng[3, 1] = 1;
                XiuZheng[4, 1] = 1;
                XiuZheng[5, 1] = 1;
                XiuZheng[6, 1] = 1;
                XiuZheng[7, 1] = 1;
                XiuZheng[8, 0] = 1;
                XiuZheng[0, 2] = 1.006f;
                XiuZheng[1, 2] = 1.004f;
                XiuZheng[2, 2] = 1.002f;
                XiuZheng[3, 2] = 1.001f;
                XiuZheng[4, 2] = 1;
                XiuZheng[5, 2] = 1;
                XiuZheng[6, 2] = 1;
                XiuZheng[7, 2] = 1;
                XiuZheng[8, 0] = 1;
                XiuZheng[0, 3] = 1.009f;
                XiuZheng[1, 3] = 1.006f;
                XiuZheng[2, 3] = 1.004f;
                XiuZheng[3, 3] = 1.002f;
                XiuZheng[4, 3] = 1.001f;
                XiuZheng[5, 3] = 1;
                XiuZheng[6, 3] = 1;
                XiuZheng[7, 3] = 1;
                XiuZheng[8, 0] = 1;
                XiuZheng[0, 4] = 1.014f;
                XiuZheng[1, 4] = 1.009f;
                XiuZheng[2, 4] = 1.006f;
                XiuZheng[3, 4] = 1.004f;
                XiuZheng[4, 4] = 1.002f;
                XiuZheng[5, 4] = 1.001f;
                XiuZheng[6, 4] = 1;
                XiuZheng[7, 4] = 1;
                XiuZheng[8, 0] = 1;
                XiuZheng[0, 5] = 1.02f;
                XiuZheng[1, 5] = 1.013f;
                XiuZheng[2, 5] = 1.009f;
                XiuZheng[3, 5] = 1.006f;
                XiuZheng[4, 5] = 1.003f;
                XiuZheng[5, 5] = 1.002f;
                XiuZheng[6, 5] = 1;
                XiuZheng[7, 5] = 1;
                XiuZheng[8, 0] = 1;
                XiuZheng[0, 6] = 1.024f;
                XiuZheng[1, 6] = 1.016f;
                XiuZheng[2, 6] = 1.011f;
                XiuZheng[3, 6] = 1.007f;
                XiuZheng[4, 6] = 1.004f;
                XiuZheng[5, 6] = 1.002f;
                XiuZheng[6, 6] = 1.002f;
                XiuZheng[7, 6] = 1;
                XiuZheng[8, 0] = 1;
                // j and k bracket D/K and β² on their axes, each taking the first interval that
                // contains the value.
                for (i = 0; i <= 8; i++)
                {
                    if (CunWei1 >= CunWei[i] && CunWei1 <= CunWei[i + 1])
                    {
                        j = i;
                        break;
                    }
                }
                for (i = 0; i <= 6; i++)
                {
                    if (Math.Pow(tempZjb, 2) >= BiJiao[i] && Math.Pow(tempZjb, 2) <= BiJiao[i + 1])
                    {
                        k = i;
                        break;
                    }
                }
                // Example: D = 100 mm with type 0 gives D/K ≈ 1333 (j = 2, TreatX ≈ 0.33), and β =
                // 0.6 gives β² = 0.36 (k = 2, TreatZ ≈ 0.6). The two rows blend to about 1.0032
                // and 1.0016, and D/K then gives about 1.0027 before the Reynolds adjustment.
                TreatZ = (BiJiao[k + 1] - BiJiao[k]) != 0 ? (Math.Pow(tempZjb, 2) - BiJiao[k]) / (BiJiao[k + 1] - BiJiao[k]) : 0;
                TreatX = (CunWei[j + 1] - CunWei[j]) != 0 ? (CunWei1 - CunWei[j]) / (CunWei[j + 1] - CunWei[j]) : 0;
                CunWei2 = XiuZheng[j, k] + (XiuZheng[j, k + 1] - XiuZheng[j, k]) * TreatZ;
                CunWei3 = XiuZheng[j + 1, k] + (XiuZheng[j + 1, k + 1] - XiuZheng[j + 1, k]) * TreatZ;
                XiShu = CunWei2 + (CunWei3 - CunWei2) * TreatX;
                // At or below Re = 1e6 the excess over 1 is scaled by (log10 Re / 6)². For Re =
                // 1e5 that is (5/6)² ≈ 0.69.
                XiShu = (TempRed > 1000000) ? XiShu : (XiShu - 1) * Math.Pow(Math.Log10(TempRed) / 6, 2) + 1;
            }
            else
            {
                XiShu = 1;
            }
            return XiShu;
        }
        /// <summary>
        /// 系数转换
        /// </summary>
        /// <param name="ZhuanHuanFangXiang">0-工况到基准，1-基准到工况</param>
        public double LiuLiang_Zhuanghuan(double tempQ, double tempP_jy_MPa, double tempT_Kai, double tempZn, double tempZ, int ZhuanHuanFangXiang, double tempPn, double tempTn)
        {
            // Direction 0 turns a working flow into a base flow, direction 1 does the reverse, and
            // any other value returns 0. The two pressures must share a unit. Example: 10 at 1 MPa
            // with tempPn = 0.101325 and equal temperatures and Z gives about 98.69 in direction
            // 0.
            double ZhuanHuanLiuLiang = 0;
            switch (ZhuanHuanFangXiang)
            {
                //根据工况流量，求基准流量
                case 0:
                    ZhuanHuanLiuLiang = tempQ * (tempP_jy_MPa * tempTn * tempZn) / (tempPn * tempT_Kai * tempZ);
                    break;
                //根据基准流量，求工况流量
                case 1:
                    ZhuanHuanLiuLiang = tempQ * (tempPn * tempT_Kai * tempZ) / (tempP_jy_MPa * tempTn * tempZn);
                    break;
            }
            return ZhuanHuanLiuLiang;
        }
        /// <summary>
        /// 实验室压力温度下混合气体等熵值指数计算
        /// </summary>
        /// <param name="PU">压力单位</param>
        /// <param name="TU">温度单位</param>
        public double GetIsentropicExponent(ref double Pjy, ref double T, ref int PU, ref int TU)
        {
            // κ = Cp/Cv from the two interpolated tables. The Cp lookup runs first and clamps Pjy
            // and T through ref, so the Cv lookup and the caller both see the clamped values. At
            // 293.15 K and 0.1 MPa the tables give 2.231 / 1.704 ≈ 1.309.
            return GetHeatCapacityCp(ref Pjy, ref T, PU, TU) / GetHeatCapacityCv(ref Pjy, ref T, PU, TU);
        }
        /// <summary>
        /// 温度压力二次插值求解Cv
        /// </summary>
        public double GetHeatCapacityCv(ref double tempP_jy, ref double tempT, int PU, int TU)
        {
            // Same clamping and bilinear scheme as InterpolateViscosity, on a 253.15–323.15 K by
            // 0.1–10 MPa grid, with no scaling. Clamped values are written back to the caller
            // through ref.
            double Cvjs = 0;

            double Cvjs1 = 0;
            double Cvjs2 = 0;
            double aa = 0;
            double bb = 0;
            long li_Temp = 0;
            long li_Temp1 = 0;
            long li_Temp2 = 0;

            Cvjs_Cv_T[0] = 253.15;
            Cvjs_Cv_T[1] = 263.15;
            Cvjs_Cv_T[2] = 273.15;
            Cvjs_Cv_T[3] = 283.15;
            Cvjs_Cv_T[4] = 293.15;
            Cvjs_Cv_T[5] = 303.15;
            Cvjs_Cv_T[6] = 313.15;
            Cvjs_Cv_T[7] = 323.15;

            Cvjs_Cv_P[0] = 0.1f;
            Cvjs_Cv_P[1] = 1;
            Cvjs_Cv_P[2] = 2;
            Cvjs_Cv_P[3] = 3;
            Cvjs_Cv_P[4] = 4;
            Cvjs_Cv_P[5] = 5;
            Cvjs_Cv_P[6] = 6;
            Cvjs_Cv_P[7] = 7;
            Cvjs_Cv_P[8] = 8;
            Cvjs_Cv_P[9] = 9;
            Cvjs_Cv_P[10] = 10;

            //每行为一个压力点下各温度的数据
            FillTable(Cvjs_Cv_Data, new double[][]
            {
                new double[] { 1.537, 1.583, 1.624, 1.666, 1.704, 1.746, 1.788, 1.825 },
                new double[] { 1.5491, 1.5951, 1.641, 1.683, 1.725, 1.771, 1.804, 1.842 },
                new double[] { 1.5492, 1.5952, 1.649, 1.695, 1.745, 1.787, 1.825, 1.859 },
                new double[] { 1.5493, 1.599, 1.6621, 1.712, 1.766, 1.808, 1.842, 1.871 },
                new double[] { 1.581, 1.623, 1.6622, 1.716, 1.775, 1.817, 1.854, 1.887 },
                new double[] { 1.614, 1.632, 1.678, 1.732, 1.783, 1.821, 1.859, 1.892 },
                new double[] { 1.616, 1.644, 1.687, 1.753, 1.803, 1.841, 1.871, 1.9 },
                new double[] { 1.769, 1.645, 1.672, 1.735, 1.785, 1.831, 1.864, 1.901 },
                new double[] { 1.746, 1.619, 1.648, 1.722, 1.784, 1.833, 1.871, 1.905 },
                new double[] { 1.708, 1.549, 1.627, 1.71, 1.78, 1.834, 1.875, 1.912 },
                new double[] { 1.767, 1.566, 1.603, 1.697, 1.779, 1.837, 1.883, 1.917 }
            });

            if (tempT < Cvjs_Cv_T[0])
            {
                tempT = Cvjs_Cv_T[0];
            }
            if (tempT > Cvjs_Cv_T[7])
            {
                tempT = Cvjs_Cv_T[7];
            }
            if (tempP_jy < Cvjs_Cv_P[0])
            {
                tempP_jy = Cvjs_Cv_P[0];
            }
            if (tempP_jy > Cvjs_Cv_P[10])
            {
                tempP_jy = Cvjs_Cv_P[10];
            }
            // At exactly 293.15 K the first matching bracket is 283.15–293.15 with a weight of 1,
            // so values on grid points are read straight from the table.
            for (li_Temp = 0; li_Temp <= 6; li_Temp++)
            {
                if ((tempT >= Cvjs_Cv_T[li_Temp]) && (tempT <= Cvjs_Cv_T[li_Temp + 1]))
                {
                    li_Temp1 = li_Temp;
                    break;
                }
            }
            for (li_Temp = 0; li_Temp <= 9; li_Temp++)
            {
                if ((tempP_jy >= Cvjs_Cv_P[li_Temp]) && (tempP_jy <= Cvjs_Cv_P[li_Temp + 1]))
                {
                    li_Temp2 = li_Temp;
                    break;
                }
            }
            if ((Cvjs_Cv_P[li_Temp2 + 1] - Cvjs_Cv_P[li_Temp2]) != 0)
            {
                aa = (tempP_jy - Cvjs_Cv_P[li_Temp2]) / (Cvjs_Cv_P[li_Temp2 + 1] - Cvjs_Cv_P[li_Temp2]);
            }
            else
            {
                aa = 0;
            }
            if (Cvjs_Cv_T[li_Temp1 + 1] - Cvjs_Cv_T[li_Temp1] != 0)
            {
                bb = (tempT - Cvjs_Cv_T[li_Temp1]) / (Cvjs_Cv_T[li_Temp1 + 1] - Cvjs_Cv_T[li_Temp1]);
            }
            else
            {
                bb = 0;
            }
            // Pressure is interpolated within each of the two bracketing temperature rows first,
            // and temperature between them second.
            Cvjs1 = Cvjs_Cv_Data[li_Temp1, li_Temp2] + (Cvjs_Cv_Data[li_Temp1, li_Temp2 + 1] - Cvjs_Cv_Data[li_Temp1, li_Temp2]) * aa;
            Cvjs2 = Cvjs_Cv_Data[li_Temp1 + 1, li_Temp2] + (Cvjs_Cv_Data[li_Temp1 + 1, li_Temp2 + 1] - Cvjs_Cv_Data[li_Temp1 + 1, li_Temp2]) * aa;
            Cvjs = Cvjs1 + (Cvjs2 - Cvjs1) * bb;
            return Cvjs;
        }
        /// <summary>
        /// 温度压力二次插值求解Cp
        /// </summary>
        public double GetHeatCapacityCp(ref double tempP_jy, ref double tempT, int PU, int TU)
        {
            // Uses the same grid and the same sequence as GetHeatCapacityCv, with its own Cp table
            // and no scaling: clamp the inputs, find the first bracket on each axis, then
            // interpolate along pressure and then along temperature.
            double Cpjs = 0;
            double Cpjs1 = 0;
            double Cpjs2 = 0;
            double aa = 0;
            double bb = 0;
            long li_Temp = 0;
            long li_Temp1 = 0;
            long li_Temp2 = 0;

            Cpjs_Cp_T[0] = 253.15;
            Cpjs_Cp_T[1] = 263.15;
            Cpjs_Cp_T[2] = 273.15;
            Cpjs_Cp_T[3] = 283.15;
            Cpjs_Cp_T[4] = 293.15;
            Cpjs_Cp_T[5] = 303.15;
            Cpjs_Cp_T[6] = 313.15;
            Cpjs_Cp_T[7] = 323.15;

            Cpjs_Cp_P[0] = 0.1f;
            Cpjs_Cp_P[1] = 1;
            Cpjs_Cp_P[2] = 2;
            Cpjs_Cp_P[3] = 3;
            Cpjs_Cp_P[4] = 4;
            Cpjs_Cp_P[5] = 5;
            Cpjs_Cp_P[6] = 6;
            Cpjs_Cp_P[7] = 7;
            Cpjs_Cp_P[8] = 8;
            Cpjs_Cp_P[9] = 9;
            Cpjs_Cp_P[10] = 10;

            //每行为一个压力点下各温度的数据
            FillTable(Cpjs_Cp_Data, new double[][]
            {
                new double[] { 2.064, 2.11, 2.152, 2.194, 2.231, 2.273, 2.315, 2.357 },
                new double[] { 2.147, 2.184, 2.222, 2.26, 2.298, 2.335, 2.369, 2.403 },
                new double[] { 2.242, 2.267, 2.305, 2.338, 2.376, 2.406, 2.435, 2.46 },
                new double[] { 2.357, 2.366, 2.391, 2.421, 2.455, 2.48, 2.501, 2.518 },
                new double[] { 2.492, 2.481, 2.486, 2.507, 2.533, 2.55, 2.563, 2.576 },
                new double[] { 2.664, 2.604, 2.593, 2.606, 2.615, 2.624, 2.629, 2.638 },
                new double[] { 2.868, 2.728, 2.696, 2.696, 2.696, 2.695, 2.694, 2.692 },
                new double[] { 3.311, 3.001, 2.906, 2.872, 2.849, 2.834, 2.814, 2.803 },
                new double[] { 3.485, 3.128, 3.005, 2.956, 2.924, 2.9, 2.875, 2.859 },
                new double[] { 3.633, 3.236, 3.092, 3.034, 2.994, 2.954, 2.932, 2.904 },
                new double[] { 3.778, 3.347, 3.179, 3.109, 3.06, 3.018, 2.986, 2.953 }
            });

            // Temperatures outside 253.15–323.15 K and pressures outside 0.1–10 MPa are replaced
            // by the nearest edge. Because both are ref parameters, the caller's variables change
            // too.
            if (tempT < Cpjs_Cp_T[0])
            {
                tempT = Cpjs_Cp_T[0];
            }
            if (tempT > Cpjs_Cp_T[7])
            {
                tempT = Cpjs_Cp_T[7];
            }
            if (tempP_jy < Cpjs_Cp_P[0])
            {
                tempP_jy = Cpjs_Cp_P[0];
            }
            if (tempP_jy > Cpjs_Cp_P[10])
            {
                tempP_jy = Cpjs_Cp_P[10];
            }
            for (li_Temp = 0; li_Temp <= 6; li_Temp++)
            {
                if ((tempT >= Cpjs_Cp_T[li_Temp]) && (tempT <= Cpjs_Cp_T[li_Temp + 1]))
                {
                    li_Temp1 = li_Temp;
                    break;
                }
            }
            for (li_Temp = 0; li_Temp <= 9; li_Temp++)
            {
                if ((tempP_jy >= Cpjs_Cp_P[li_Temp]) && (tempP_jy <= Cpjs_Cp_P[li_Temp + 1]))
                {
                    li_Temp2 = li_Temp;
                    break;
                }
            }
            if ((Cpjs_Cp_P[li_Temp2 + 1] - Cpjs_Cp_P[li_Temp2]) != 0)
            {
                aa = (tempP_jy - Cpjs_Cp_P[li_Temp2]) / (Cpjs_Cp_P[li_Temp2 + 1] - Cpjs_Cp_P[li_Temp2]);
            }
            else
            {
                aa = 0;
            }
            if (Cpjs_Cp_T[li_Temp1 + 1] - Cpjs_Cp_T[li_Temp1] != 0)
            {
                bb = (tempT - Cpjs_Cp_T[li_Temp1]) / (Cpjs_Cp_T[li_Temp1 + 1] - Cpjs_Cp_T[li_Temp1]);
            }
            else
            {
                bb = 0;
            }
            // Example: 298.15 K at 0.1 MPa sits halfway between 293.15 and 303.15 at the first
            // pressure point, so Cp = 2.231 + (2.273 − 2.231) × 0.5 = 2.252.
            Cpjs1 = Cpjs_Cp_Data[li_Temp1, li_Temp2] + (Cpjs_Cp_Data[li_Temp1, li_Temp2 + 1] - Cpjs_Cp_Data[li_Temp1, li_Temp2]) * aa;
            Cpjs2 = Cpjs_Cp_Data[li_Temp1 + 1, li_Temp2] + (Cpjs_Cp_Data[li_Temp1 + 1, li_Temp2 + 1] - Cpjs_Cp_Data[li_Temp1 + 1, li_Temp2]) * aa;
            Cpjs = Cpjs1 + (Cpjs2 - Cpjs1) * bb;
            return Cpjs;
        }
        #endregion

        /// <summary>
        /// The three property tables are laid out as [temperature index, pressure index], with 8
        /// temperatures and 11 pressures. Each lookup rewrites its own table and axes before
        /// reading them, so a result never depends on an earlier call.
        /// </summary>
        private double[,] Dlndjs_Dlnd_Data = new double[8, 11];
        private double[] Dlndjs_Dlnd_T = new double[8];
        private double[] Dlndjs_Dlnd_P = new double[11];
        private double[,] Cvjs_Cv_Data = new double[8, 11];
        private double[] Cvjs_Cv_T = new double[8];
        private double[] Cvjs_Cv_P = new double[11];
        private double[,] Cpjs_Cp_Data = new double[8, 11];
        private double[] Cpjs_Cp_T = new double[8];
        private double[] Cpjs_Cp_P = new double[11];
    }
}
