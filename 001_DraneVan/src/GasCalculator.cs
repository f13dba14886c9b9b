using System;
using System.Windows.Forms;
using DraneVan;

/// <summary>
/// 天然气热力学计算类
/// </summary>
public class GasCalculator
{

    // STATUS CODES
    public const int NORMAL = 9000;
    public const int NG_Cal_INITIALIZED = 9001;
    public const int MEMORY_ALLOCATION_ERROR = 9002;
    public const int GENERAL_CALCULATION_FAILURE = 9003;
    public const int MAX_NUM_OF_ITERATIONS_EXCEEDED = 9004;
    public const int NEGATIVE_DENSITY_DERIVATIVE = 9005;
    public const int MAX_DENSITY_IN_BRAKET_EXCEEDED = 9006;
    // CONSTANTS
    public const int NUMBEROFCOMPONENTS = 21;                //气体组成数量
    public const int MAX_NUM_OF_ITERATIONS = 100;           //迭代最大次数
    public const double P_CHG_TOL = 0.001;                  //压力阈值，用于临界流和音速
    public const double T_CHG_TOL = 0.001; 	                //温度阈值，用于临界流和音速
    /// <summary>
    /// Limits are in SI units: Pa for pressure and K for temperature. 137.9e6 Pa is 137.9 MPa, and
    /// 473.15 K is 200°C.
    /// </summary>
    public const double P_MAX = 137.9e6; 	                //最高压力阈值
    public const double P_MIN = 0;                          //最低压力阈值
    public const double T_MAX = 473.15;                     //最高温度阈值
    public const double T_MIN = 143;                        //最低温度阈值
    public const double RGASKJ = 0.00831451;                //理想气体常数(kJ)
    public const double RGAS = 8.31451;                     //理想气体常量(J)
    // 天然气热力学参数结构体
    public struct GasPropsSTRUCT
    {
        
        public int lStatus;                                         //error status
        public bool bForceUpdate;                                   //计算标志

        public double[] adMixture;                                  // 天然气组成      
        public double[] adMixtureV;					                // 气体体积组成，%
        public double[] adMixtureD;					                // 气体密度，kg/m^3

        /// <summary>
        /// The three reference codes map to fixed base conditions. Any other value leaves
        /// BasePressure and BaseTemperature unchanged.
        /// </summary>
        public int ReferenceConditionCode;                          //参比条件，0为20度，1为15度，2为0度
        public double BasePressure;                                 // 标况压力       
        public double BaseTemperature;				                // 标况温度                	
        public double FlowingPressure;				                // 上游压力                
        public double FlowingTemperature;				            // 上游温度                
        public double MolecularWeight;                              // 相对分子质量，总之摩尔量除以密度 
        public double BaseCompressibility;				            // 标况时压缩因子             	
        public double FlowingCompressibility;				        // 上游压缩因子             	
        public double SupercompressibilityFactor;                   // 实际气体修正器           
        public double BaseMolarDensity;				                // 参考状态摩尔密度，mol/dm3          	
        public double FlowingMolarDensity;				            // 上游状态摩尔密度，mol/dm3          	
        public double BaseDensity;			                        // 参考密度			
        public double FlowingDensity;			                    // 上游密度			
        public double dRD_Ideal;		                            // 理想相对密度、密度		
        public double dRD_Real;			                            // 实际相对密度、密度		
        public double IdealEnthalpy;				                // 基准焓、约等于0kg/kg     
        public double Enthalpy;				                        // 焓			
        public double Entropy;				                        // 熵			
        public double IdealHeatCapacityPressure;				        // 理想定压比热容           
        public double HeatCapacityPressure;				            // 实际定压比热容          	
        public double HeatCapacityVolume;				            // 实际体积比热容          	
        public double HeatCapacityRatio;				            // cp/cv的比值，绝热指数    
        public double dKappa;				                        // 等熵指数   	
        public double SpeedOfSoundValue;				            // 音速			
        public double dCstar;     		                            // 临界流函数			
        public double MolarHigherHeatingValue;				        // 摩尔高热值               
        public double MolarLowerHeatingValue;				        // 摩尔低热值               
        public double VolumetricHigherHeatingValue;				    // 体积高热值               
        public double VolumetricLowerHeatingValue;				    // 体积低热值               
        public double MassHigherHeatingValue;				        // 质量高热值               
        public double MassLowerHeatingValue;				        // 质量低热值              
        public double BaseCompressibility11062;                    	//11062压缩因子			
        public double BaseDensity11062;			                    //11062参准密度
        public double FlowingDensity11062;			                //11062上游密度
        public double dRD_Ideal11062;		                        //11062理想相对密度
        public double dRD_Real11062;		                        //11062实际相对密度
        public double dWobbeIndex;			                        //WI王伯指数



        public double CriticalPressure; //-------伪临界压力/MPa
        public double CriticalTemperature;//-------伪临界温度/K  
        public double BzsxCoefficient;//-------ISO 12213-3 GERG压缩系数，式一所给
        public double BzxxCoefficient;//-------ISO 12213-3,式二所给
        public double TotalC;//--------总摩尔量，不累计H20
        public double TotalCWithWater;//--------总摩尔量，累积H20
        public double C2jFraction;// --------C2组分的摩尔浓度
        public double C3jFraction;// --------C3组分的摩尔浓度
        public double C4jFraction;// --------C4组分的摩尔浓度
        public double C5jFraction;// --------C5组分的摩尔浓度
        public double C6jFraction;// --------C6组分的摩尔浓度
        public double C3C4Fraction;// --------C3C4组分的摩尔浓度总和



    };

    

    public struct FlowParStruct
    {
//公用参数

        public int dFlowCalbz; //流量计算标准,ISO 5167-1:2003,ISO 5167-1:1991,ISO 5167-2 2003
        public int CompressibilityType; //压缩因子算法 ,AGA8-1992, ISO 12213-3
        public int ReferenceCondition; //计量状态,标况,
        /// <summary>
        /// 标况压力
        /// </summary>
        public double MeasuredBasePressure; //标况压力
        /// <summary>
        /// 标况温度
        /// </summary>
        public double MeasuredBaseTemperature; //标况温度
        /// <summary>
        /// 参比压力
        /// </summary>
        public double ExpectedBasePressure; 
        /// <summary>
        /// 参比温度
        /// </summary>
        public double ExpectedBaseTemperature;
        /// <summary>
        /// 当地大气压
        /// </summary>
        public double dPatm;
        /// <summary>
        /// 当地大气压单位制
        /// </summary>
        public int dPatmUnit;

        /// <summary>
        /// 天然气气体组分
        /// </summary>
        public double[] dNG_Compents;
        /// <summary>
        /// 仪表类型
        /// </summary>
        public int dMeterType;
        /// <summary>
        /// 孔板节流装置类型
        /// </summary>
        public int dCoreType;


                                           



        /// <summary>
        /// 上游取压类型，角接取压，法兰取压，D和D/2取压
        /// </summary>
        public int dPtmode;
        /// <summary>
        /// 管道类型，有法兰，无法兰
        /// </summary>
        public int dPipeType;
        /// <summary>
        /// 管道参比内径
        /// </summary>
        public double dPipeD;
        /// <summary>
        /// 管道内径单位
        /// </summary>
        public int dLenUnit;
        /// <summary>
        /// 管道工况内径
        /// </summary>
        public double dPipeDtemp;
        /// <summary>
        /// 管道工况内径单位
        /// </summary>
        public int dPileDtempUint;
        /// <summary>
        /// 管道材质
        /// </summary>
        public int dPipeMaterial;
        /// <summary>
        /// 孔板内径
        /// </summary>
        public double dOrificeD;
        /// <summary>
        /// 孔板内径单位
        /// </summary>
        public int dOrificeUnit;
        /// <summary>
        /// 孔板工况内径
        /// </summary>
        public double dOrificeDtemp;
        /// <summary>
        /// 孔板工况内径单位
        /// </summary>
        public int dOrificeDtempUnit;
        /// <summary>
        /// 孔板材质
        /// </summary>
        public int dOrificeMaterial;
        /// <summary>
        /// 孔板锐利度
        /// </summary>
        public int dOrificeSharpness;
        /// <summary>
        /// 上游管道平均粗糙度
        /// </summary>
        public double dOrificeRk;
        /// <summary>
        /// 上游管道平均粗糙度单位
        /// </summary>
        public int dOrificeRkLenUint;
        /// <summary>
        /// 上游压力
        /// </summary>
        public double FlowPressure; //P3
        /// <summary>
        /// 上游压力单位码
        /// </summary>
        public int dPfUnit;
        /// <summary>
        /// 上游压力方式
        /// </summary>
        public int dPfType; //gauge or  absolute
        /// <summary>
        /// 上游温度
        /// </summary>
        public double FlowTemperature; //TK
        /// <summary>
        /// 上游温度单位
        /// </summary>
        public int dTfUnit;
        /// <summary>
        /// 差压 ds
        /// </summary>
        public double DifferentialPressure;
        /// <summary>
        /// 差压单位
        /// </summary>
        public int dDpUnit;
        /// <summary>
        /// 工况体积流量单位
        /// </summary>
        public int dVFlowUnit;
        /// <summary>
        /// 质量流量单位
        /// </summary>
        public int dMFlowUnit;
        /// <summary>
        /// 能量流量单位
        /// </summary>
        public int dEFlowUnit;
        /// <summary>
        /// 计算结果参数；
        /// </summary>
        public double DischargeCoefficient;  
        public double dMeterFactor;
        public double dPulseNum;
        /// <summary>
        /// 最大体积流量
        /// </summary>
        public double dVFlowMax;
        /// <summary>
        /// 最小体积流量
        /// </summary>
        public double dVFlowMin;
        /// <summary>
        /// 常用体积流量
        /// </summary>
        public double dVFlowCon;
        /// <summary>
        /// 允许的上游压力波动
        /// </summary>
        public double dPfRange;
        /// <summary>
        /// 允许的差压波动
        /// </summary>
        public double dDpRange;
        /// <summary>
        /// 允许温度的波动范围
        /// </summary>
        public double dTfRange;
        public double VelocityOfApproachFactor; //渐近速度系数
        public double GravityFactor; //相对密度系数
        public double TemperatureFactor; //流动温度系数
        public double dDViscosity; //动力粘度 Pa.s
        public double dDExpCoefficient; //可膨胀性系数
        public double dRnPipe; //管道的雷诺数
        public double EdgeSharpnessFactor; //孔板锐利度修正系数
        public double dRoughNessPipe; //上游管道粗糙度修正系数
//标准孔板流量计算参数
        public double dCdCorrect; //标况Cd修正系数
        public double dCdNozell;  //临界流喷嘴修正系数
//体积流量校正参数-- 
        public double BaseVolumeFlow;
        public double dVFlowf;
        public double dMFlowb;
        public double dEFlowb;
//体积流量校正参数--结束
   

//计量装置计算结果
        public double dVelocityFlow;
        public double dPressLost;
        public double dBeta; //开口比

        //其他介质参数
        public double dKappa; //等熵指数

    };


    /// <summary>
    /// 气体组分
    /// </summary>
    private enum gascomp
    {
        /// <summary>
        /// Enum values serve as indices into the 21-entry composition arrays, so the order must not
        /// change.
        /// </summary>
        Methane,   //甲烷,0
        Nitrogen,   //N2,1
        CarbonDioxide,  //CO2,2
        Ethane,   //乙烷,3
        Propane,   //丙烷,...
        Water,
        HydrogenSulfide,
        Hydrogen,
        CarbonMonoxide,
        Oxygen,
        Isobutane,
        Butane,
        Isopentane,
        Pentane,
        Hexane,
        Heptane,
        Octane,
        Nonane,
        Decane,
        Helium,
        Argon,
    }
 

    public Therm ptTherm;
    public Detail ptDetail;

    /// <summary>
    /// Returns NG_Cal_INITIALIZED on success, not NORMAL. Callers compare against
    /// NG_Cal_INITIALIZED.
    /// </summary>
    public int NG_Cal_Init()
    {
       


        if ((ptDetail = new Detail()) == null)
        {
            return MEMORY_ALLOCATION_ERROR;
        }

        if ((ptTherm = new Therm()) == null)
        {
            return MEMORY_ALLOCATION_ERROR;
        }

        return NG_Cal_INITIALIZED;
    }

    /// <summary>
    /// Drops both calculation objects. The next call to a calculation routine recreates them
    /// through NG_Cal_Init.
    /// </summary>
    public int NG_Cal_UnInit()
    {
        ptDetail = null;
        ptTherm = null;


        return 0;
    }

    /// <summary>
    /// 音速计算函数
    /// </summary>
    public double SpeedOfSound(ref GasPropsSTRUCT ptAGA10)
    {
        // Lazy re-creation of the Detail and Therm objects. Unlike Crit and Zcal, this path does
        // not check the result of NG_Cal_Init.
        if ((ptDetail == null) || (ptTherm == null))
        {
            NG_Cal_UnInit();
            NG_Cal_Init();
        }
        /* Set reference state conditions based on the reference condition code */
        switch (ptAGA10.ReferenceConditionCode)
        {
            // All three reference conditions use 101325 Pa. They differ only in temperature:
            // 273.15 K for 0°C, 288.15 K for 15°C, and 293.15 K for 20°C.
            case 2:
                ptAGA10.BasePressure = 101325.000;			// 101.325 kPa
                ptAGA10.BaseTemperature = 273.15;					//0度
                break;

            case 1:
                ptAGA10.BasePressure = 101325.000;			// 101.325 kPa
                ptAGA10.BaseTemperature = 288.15;					//15度
                break;

            case 0:
                ptAGA10.BasePressure = 101325.000;			// 101.325 kPa
                ptAGA10.BaseTemperature = 293.15;					//20度
                break;
        }

        ptTherm.Run(ref ptAGA10, ref ptDetail);


        // SpeedOfSound does not run the throat iteration, so any C* left over from an earlier Crit
        // call is cleared. This keeps stale results from being read.
        ptAGA10.dCstar = 0; // THIS IS NOT SET BY THIS ROUTINE, SO RESET TOZERO

        return ptAGA10.SpeedOfSoundValue;
    }

    /// <summary>
    /// 临界流计算函数
    /// </summary>
    public double Crit(ref GasPropsSTRUCT ptAGA10, double dPlenumVelocity)
    {
        double dHdiff, dhdiff_prev;

        double dTolerance = 1;

         /* Check flags and structures */
        if ((ptDetail == null) || (ptTherm == null))
        {
            NG_Cal_UnInit();
            if (NG_Cal_INITIALIZED != NG_Cal_Init())
            {
                ptAGA10.lStatus = MEMORY_ALLOCATION_ERROR;

                return 0;
            }
        }

        switch (ptAGA10.ReferenceConditionCode)					/* Set reference state conditions based on the reference condition code */
        {
            case 2:
                ptAGA10.BasePressure = 101325.000;				// 101.325 kPa
                ptAGA10.BaseTemperature = 273.15;					//0度
                break;

            case 1:
                ptAGA10.BasePressure = 101325.000;				// 101.325 kPa
                ptAGA10.BaseTemperature = 288.15;					//15度
                break;

            case 0:
                ptAGA10.BasePressure = 101325.000;				// 101.325 kPa
                ptAGA10.BaseTemperature = 293.15;					//20度
                break;
        }

        ptTherm.Run(ref ptAGA10, ref ptDetail);
        
        /* Start iteration at upstream state */
        dHdiff = (Math.Pow(ptAGA10.SpeedOfSoundValue, 2) - Math.Pow(dPlenumVelocity, 2)) / 2.0;


        // Upstream entropy and enthalpy are read here, before any iteration. Each pass of HS_Mode
        // overwrites the state held in ptAGA10, so these two values must be taken first.
        double p1_S = ptAGA10.Entropy;
        double p1_H = ptAGA10.Enthalpy;

        /* Locals to retain upstream values */
        double p1_rho = ptAGA10.FlowingDensity;
        double p1_P = ptAGA10.FlowingPressure;
        double p1_Z = ptAGA10.FlowingCompressibility;
        double p1_T = ptAGA10.FlowingTemperature;

        /* Iterate on static values */
        dhdiff_prev = 10.0;


         // At most MAX_NUM_OF_ITERATIONS - 1 passes, which is 99. If the tolerance is never met,
         // the loop ends silently, lStatus is not set, and C* is computed from the last throat
         // state.
         for (int i = 1; i < MAX_NUM_OF_ITERATIONS; i++)
         {
             /* Calculate throat properties (holding entropy constant) */
             ptTherm.HS_Mode(ref ptAGA10, ref ptDetail, (p1_H - dHdiff), p1_S, true);
             ptTherm.Run(ref ptAGA10, ref ptDetail);

             /* Check sound speed at static state */
             dhdiff_prev = dHdiff;

             // The new drop comes from the throat speed of sound. Convergence means the kinetic
             // energy at the throat matches the enthalpy drop.
             dHdiff = (Math.Pow(ptAGA10.SpeedOfSoundValue, 2) - Math.Pow(dPlenumVelocity, 2)) / 2.0;

            // dTolerance is 1, so the loop stops once successive enthalpy drops differ by less than
            // 1 in the units Therm uses. This is an absolute tolerance, not a relative one.
            if (Math.Abs(dhdiff_prev - dHdiff) < dTolerance)
            {
                 break;
             }
         }
        /* Calculate sonic flow rate coefficient */
        ptAGA10.dCstar = ptAGA10.FlowingDensity * ptAGA10.SpeedOfSoundValue / Math.Sqrt(p1_rho * p1_P * p1_Z);
        /* Restore upstream values and state conditions */
        ptAGA10.FlowingPressure = p1_P;
        ptAGA10.FlowingTemperature = p1_T;
        ptTherm.Run(ref ptAGA10, ref ptDetail);

       // The GB/T 11062 results are computed after the upstream state is rebuilt, so they refer to
       // upstream conditions.
       Gb11062Compressibility g= new Gb11062Compressibility();
  
       
        

        g.Run(ref ptAGA10);

        return (ptAGA10.dCstar);
    }
    /// <summary>
    /// 压缩因子，调用aga8
    /// </summary>
    public double Zcal(ref GasPropsSTRUCT ptAGA10, double dPlenumVelocity)
    {


        if ((ptDetail == null) || (ptTherm == null))
        {
            NG_Cal_UnInit();
            if (NG_Cal_INITIALIZED != NG_Cal_Init())
            {
                ptAGA10.lStatus = MEMORY_ALLOCATION_ERROR;

                return 0;
            }
        }

        switch (ptAGA10.ReferenceConditionCode)					/* Set reference state conditions based on the reference condition code */
        {
            case 2:
                ptAGA10.BasePressure = 101325.000;				// 101.325 kPa
                ptAGA10.BaseTemperature = 273.15;					//0度
                break;

            case 1:
                ptAGA10.BasePressure = 101325.000;				// 101.325 kPa
                ptAGA10.BaseTemperature = 288.15;					//15度
                break;

            case 0:
                ptAGA10.BasePressure = 101325.000;				// 101.325 kPa
                ptAGA10.BaseTemperature = 293.15;					//20度
                break;
        }
        ptTherm.Run(ref ptAGA10, ref ptDetail);

        Gb11062Compressibility g = new Gb11062Compressibility();
        g.Run(ref ptAGA10);
        return ptAGA10.FlowingCompressibility;
    }


    /// <summary>
    /// Ideal-gas critical flow factor: sqrt(k * (2/(k+1))^((k+1)/(k-1))). For example, k = 1.3
    /// gives about 0.667. k = 1 divides by zero in the exponent.
    /// </summary>
    private double Cperf(ref GasPropsSTRUCT ptAGA10)
    {
        double dKappa = ptAGA10.dKappa;
        double fPow1, fPow2;
        fPow1 = (2.0 / (dKappa + 1.0));
        fPow2 = (dKappa + 1.0) / (dKappa - 1.0);

        return Math.Sqrt(dKappa * Math.Pow(fPow1, fPow2));
    }

    /// <summary>
    /// Real-gas estimate of the critical flow factor, obtained by dividing the ideal factor by sqrt
    /// of the flowing Z. For example, Z = 0.9 turns 0.667 into about 0.703.
    /// </summary>
    private double CRi(ref GasPropsSTRUCT ptAGA10)
    {
        return (Cperf(ref ptAGA10) / Math.Sqrt(ptAGA10.FlowingCompressibility));
    }
}
