/*
 * Handles action=Cal for a flow calculation from a pulse count and meter factor, done by
 * FlowCal.SdFlowCal, and returns the 110-slot parameter array as JSON. The slot layout matches the
 * other flow pages, except that slot 32 is a pulse count, slot 37 a meter factor, and no
 * differential pressure is converted. After Crit fills GasProp, SdFlowCal fills _FlowPar, and six
 * result slots are copied back.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using DraneVan;
using DraneVan;
using System.Text;
namespace DraneVan.Pages.A_FLowCal
{
    public partial class suduCal : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // Only action=Cal triggers the calculation; a missing Par throws on Split.
            if (Request.QueryString["action"] == "Cal")
            {
                string[] Par = Request["Par"].Split(',');
                Flowcal(Par);

            }

        }
        private void Flowcal(string[] par)
        {
            double[] 组分 = new double[GasCalculator.NUMBEROFCOMPONENTS];
            double[] 计算参数 = new double[110];
            // Par may hold at most 110 items; each except item 11 must parse as a number.
            for (int i = 0; i < par.Length; i++)
            {
                if (i != 11)
                {
                    计算参数[i] = double.Parse(par[i]);
                }
                else//特殊对待11
                {
                    // Item 11 is underscore-separated percentages per component, divided by 100;
                    // fewer parts than NUMBEROFCOMPONENTS throws.
                    for (int j = 0; j < GasCalculator.NUMBEROFCOMPONENTS; j++)
                    {
                        组分[j] = double.Parse(par[11].Split('_')[j]) / 100;
                    }
                }
            }
            // par-计算参数

            FlowCal _FlowCal = new FlowCal();
            GasCalculator.FlowParStruct _FlowPar = new GasCalculator.FlowParStruct();
            GasCalculator.GasPropsSTRUCT GasProp = new GasCalculator.GasPropsSTRUCT();
            GasProp.adMixture = 组分;
            UnitConvert UC = new UnitConvert();
            _FlowPar.dMeterType = (int)计算参数[0];
            _FlowPar.dCoreType = (int)计算参数[1];
            _FlowPar.dFlowCalbz = (int)计算参数[2];
            _FlowPar.CompressibilityType = (int)计算参数[3];
            _FlowPar.ReferenceCondition = (int)计算参数[4];
            _FlowPar.MeasuredBasePressure = 计算参数[5];
            _FlowPar.MeasuredBaseTemperature = 计算参数[6];
            _FlowPar.ExpectedBasePressure = 计算参数[7];
            _FlowPar.ExpectedBaseTemperature = 计算参数[8];
            _FlowPar.dPatmUnit = (int)计算参数[10];
            _FlowPar.dPatm = UC.Converter("yl", 计算参数[9], _FlowPar.dPatmUnit, 0, 4);
            _FlowPar.dNG_Compents = GasProp.adMixture;
            _FlowPar.dPtmode = (int)计算参数[12];
            _FlowPar.dPipeType = (int)计算参数[13];
            _FlowPar.dPipeD = 计算参数[14];
            _FlowPar.dLenUnit = (int)计算参数[15];
            _FlowPar.dPipeDtemp = 计算参数[16];
            _FlowPar.dPileDtempUint = (int)计算参数[17];
            _FlowPar.dPipeMaterial = (int)计算参数[18];
            _FlowPar.dOrificeD = 计算参数[19];
            _FlowPar.dOrificeUnit = (int)计算参数[20];
            _FlowPar.dOrificeDtemp = 计算参数[21];
            _FlowPar.dOrificeDtempUnit = (int)计算参数[22];
            _FlowPar.dOrificeMaterial = (int)计算参数[23];
            _FlowPar.dOrificeSharpness = (int)计算参数[24];
            _FlowPar.dOrificeRk = 计算参数[25];
            _FlowPar.dOrificeRkLenUint = (int)计算参数[26];
            _FlowPar.dPfUnit = (int)计算参数[28];
            _FlowPar.FlowPressure = UC.Converter("yl", 计算参数[27], _FlowPar.dPfUnit, 0, 4);
            _FlowPar.dPfType = (int)计算参数[29];
            _FlowPar.dTfUnit = (int)计算参数[31];
            _FlowPar.FlowTemperature = UC.Converter("wd", 计算参数[30], _FlowPar.dTfUnit, 1, 4);
            _FlowPar.dMeterFactor = 计算参数[37];//脉冲因子
            // Slot 32, which the other flow pages convert as differential pressure, holds the
            // pulse count here and is stored without unit conversion.
            _FlowPar.dPulseNum = 计算参数[32];
            _FlowPar.dVFlowUnit = (int)计算参数[34];
            _FlowPar.dMFlowUnit = (int)计算参数[35];
            _FlowPar.dEFlowUnit = (int)计算参数[36];

            // Pressure type 0 adds atmospheric pressure to the converted flow pressure.
            if (_FlowPar.dPfType == 0)
            {
                _FlowPar.FlowPressure = _FlowPar.FlowPressure + _FlowPar.dPatm;
            }

            GasProp.ReferenceConditionCode = _FlowPar.ReferenceCondition;
            GasProp.FlowingPressure = _FlowPar.FlowPressure;
            GasProp.FlowingTemperature = _FlowPar.FlowTemperature;
            // Codes 2, 1 and 0 set 101325 with 273.15, 288.15 or 293.15 K; other codes leave the
            // base values unset.
            switch (GasProp.ReferenceConditionCode)//参比状态
            {
                case 2:
                    GasProp.BasePressure = 101325;
                    GasProp.BaseTemperature = 273.15;
                    break;
                case 1:
                    GasProp.BasePressure = 101325;
                    GasProp.BaseTemperature = 288.15;
                    break;
                case 0:
                    GasProp.BasePressure = 101325;
                    GasProp.BaseTemperature = 293.15;
                    break;

            }

            GasCalculator _NG_Cal = new GasCalculator();
            // Crit fills GasProp by ref first, so SdFlowCal receives computed gas properties.
            _NG_Cal.Crit(ref GasProp, 0);//计算

            _FlowCal.SdFlowCal(ref GasProp, ref _FlowPar);

            // Only slots 56 to 59, 64 and 65 are written back; a base rate of 0.2 is returned as
            // 17280 per day.
            计算参数[56] = _FlowPar.BaseVolumeFlow * 86400;//标况自然天
            计算参数[57] = _FlowPar.dVFlowf * 3600;//工况小时
            计算参数[58] = _FlowPar.dMFlowb;
            计算参数[59] = _FlowPar.dEFlowb;
            计算参数[64] = GasProp.BaseCompressibility;
            计算参数[65] = GasProp.FlowingCompressibility;

            // Every slot is serialized, so unchanged inputs are echoed back beside the results.
            StringBuilder sb = new StringBuilder();
            sb.Append("[");
            for (int i = 0; i < 计算参数.Length; i++)
            {
                sb.Append(计算参数[i] + ",");
            }
            // The last comma is removed before the bracket closes; with 110 slots one always
            // exists.
            string str = sb.Replace(",", "", sb.Length - 1, 1).Append("]").ToString();

            // Response.End keeps page markup out of the JSON reply.
            Response.Write(str);
            Response.End();
        }
    }
}
