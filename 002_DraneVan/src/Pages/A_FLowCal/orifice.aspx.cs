/*
 * Answers a request with action=Cal by turning a comma-separated parameter list into orifice flow
 * and gas inputs, computing the results and writing them back as one JSON array of numbers.
 * Page_Load only routes the request. Flowcal parses the list into a fixed 110-slot array and fills
 * a FlowParStruct and a GasPropsSTRUCT from numbered slots, converting pressures and temperatures
 * with UnitConvert. It runs Crit before OFlowCal, then copies the outputs into slots 45 to 106 of
 * the same array. The client and this method must agree on every slot index.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using DraneVan;
using System.Text;

namespace DraneVan.Pages.A_FLowCal
{
    public class orifice : System.Web.UI.Page
    {

        protected void Page_Load(object sender, EventArgs e)
        {
            // Any other request, including one with no action, falls through and renders the page
            // markup normally.
            if (Request.QueryString["action"] == "Cal")
            {
                // Par is read through Request, which searches the query string, form, cookies and
                // server variables, not only the query string.
                string[] Par = Request["Par"].Split(',');
                Flowcal(Par);
            }
        }
        /// <summary>
        /// Slot 11 carries the gas composition as underscore-separated percentages, and every other
        /// supplied slot is a number. Slots beyond the supplied list stay 0, and text that is not a
        /// number makes Double.Parse throw FormatException.
        /// </summary>
        private void Flowcal(string[] par)
        {
            double[] dblComp = new double[GasCalculator.NUMBEROFCOMPONENTS];
            // One array holds both inputs and outputs. A list longer than 110 entries throws
            // IndexOutOfRangeException, and slot 11 stays 0 because the composition goes to
            // dblComp instead.
            double[] par_n = new double[110];
            for (int i = 0; i < par.Length; i++)
            {
                if (i != 11)
                {
                    par_n[i] = Double.Parse(par[i]);
                }
                else
                {
                    for (int j = 0; j < GasCalculator.NUMBEROFCOMPONENTS; j++)
                    {
                        // Each percentage is divided by 100, so a part of "12.5" becomes 0.125.
                        // Slot 11 is split again for each component, and fewer parts than
                        // NUMBEROFCOMPONENTS throws IndexOutOfRangeException.
                        dblComp[j] = Double.Parse(par[11].Split('_')[j]) / 100;
                    }
                }
            }
            FlowCal f = new FlowCal();
            GasCalculator.FlowParStruct fp = new GasCalculator.FlowParStruct();
            GasCalculator.GasPropsSTRUCT gp = new GasCalculator.GasPropsSTRUCT();
            gp.adMixture = dblComp;
            UnitConvert uc = new UnitConvert();
            // The (int) casts truncate toward zero, so a code sent as 2.9 becomes 2.
            fp.dMeterType = (int)par_n[0];
            fp.dCoreType = (int)par_n[1];
            fp.dFlowCalbz = (int)par_n[2];
            fp.CompressibilityType = (int)par_n[3];
            fp.ReferenceCondition = (int)par_n[4];
            fp.MeasuredBasePressure = par_n[5];
            fp.MeasuredBaseTemperature = par_n[6];
            fp.ExpectedBasePressure = par_n[7];
            fp.ExpectedBaseTemperature = par_n[8];
            // The unit is stored before the conversion on the next line because Converter is given
            // fp.dPatmUnit.
            fp.dPatmUnit = (int)par_n[10];
            fp.dPatm = uc.Converter("yl", par_n[9], fp.dPatmUnit, 0, 4);
            // Arrays are references, so the flow structure and the gas structure share the same
            // composition array.
            fp.dNG_Compents = gp.adMixture;
            fp.dPtmode = (int)par_n[12];
            fp.dPipeType = (int)par_n[13];
            fp.dPipeD = par_n[14];
            fp.dLenUnit = (int)par_n[15];
            fp.dPipeDtemp = par_n[16];
            fp.dPileDtempUint = (int)par_n[17];
            fp.dPipeMaterial = (int)par_n[18];
            fp.dOrificeD = par_n[19];
            fp.dOrificeUnit = (int)par_n[20];
            fp.dOrificeDtemp = par_n[21];
            fp.dOrificeDtempUnit = (int)par_n[22];
            fp.dOrificeMaterial = (int)par_n[23];
            fp.dOrificeSharpness = (int)par_n[24];
            fp.dOrificeRk = par_n[25];
            fp.dOrificeRkLenUint = (int)par_n[26];
            // Set before FlowPressure is converted, for the same reason as the atmospheric unit
            // above.
            fp.dPfUnit = (int)par_n[28];                //工程压力的单位
            fp.FlowPressure = uc.Converter("yl", par_n[27], fp.dPfUnit, 0, 4);
            fp.dPfType = (int)par_n[29];                //工程压力的方法
            fp.dTfUnit = (int)par_n[31];                //工程温度的单位
            fp.FlowTemperature = uc.Converter("wd", par_n[30], fp.dTfUnit, 1, 4);
            fp.dDpUnit = (int)par_n[33];
            fp.DifferentialPressure = uc.Converter("yl", par_n[32], fp.dDpUnit, 0, 4);
            fp.dVFlowUnit = (int)par_n[34];             //体积流量的单位
            fp.dMFlowUnit = (int)par_n[35];             //质量流量的单位
            fp.dEFlowUnit = (int)par_n[36];
            // With method code 0, the converted atmospheric pressure is added to the converted
            // flowing pressure, for example 500000 + 101325 = 601325. This must happen before
            // gp.FlowingPressure is copied from fp below.
            if (fp.dPfType == 0)
            {
                fp.FlowPressure = fp.FlowPressure + fp.dPatm;
            }

            gp.ReferenceConditionCode = fp.ReferenceCondition;
            gp.FlowingPressure = fp.FlowPressure;
            gp.FlowingTemperature = fp.FlowTemperature;
            // Codes 2, 1 and 0 give base pressure 101325 with base temperatures of 273.15, 288.15
            // and 293.15 K (0, 15 and 20 °C). Any other code leaves gp's base values untouched.
            // The measured and expected base values read into fp are not copied into gp here.
            switch (gp.ReferenceConditionCode)
            {
                case 2:
                    gp.BasePressure = 101325;
                    gp.BaseTemperature = 273.15;
                    break;
                case 1:
                    gp.BasePressure = 101325;
                    gp.BaseTemperature = 288.15;
                    break;
                case 0:
                    gp.BasePressure = 101325;
                    gp.BaseTemperature = 293.15;
                    break;
            }
            GasCalculator ng = new GasCalculator();
            // Runs before OFlowCal, so the gas structure passed to it by reference already holds
            // the properties computed here.
            ng.Crit(ref gp, 0);                                 //求气体的物性  流速为零 粘度，膨胀系数，喇叭口雷诺数，估算摩擦因数使用
            f.OFlowCal(ref gp, ref fp);

            par_n[45] = fp.DischargeCoefficient;
            par_n[46] = fp.VelocityOfApproachFactor;
            par_n[47] = fp.GravityFactor;
            par_n[48] = fp.TemperatureFactor;
            par_n[49] = fp.dDViscosity;
            par_n[50] = fp.dDExpCoefficient;
            par_n[51] = fp.dRnPipe;
            par_n[52] = fp.EdgeSharpnessFactor;
            par_n[53] = fp.dRoughNessPipe;
            par_n[54] = fp.dCdCorrect;
            
            // Slot 55 is always sent as 0.
            par_n[55] = 0;
            // The base volume flow is scaled by 3600*24 = 86400, and the next line scales by 3600:
            // the factors that turn a per-second rate into per-day and per-hour.
            par_n[56] = fp.BaseVolumeFlow * 3600 * 24;
            par_n[57] = fp.dVFlowf * 3600;
            par_n[58] = fp.dMFlowb;
            par_n[59] = fp.dEFlowb;
            par_n[60] = fp.dVelocityFlow;
            par_n[61] = fp.dPressLost;
            par_n[62] = fp.dBeta;
            par_n[63] = gp.MolecularWeight;
            par_n[64] = gp.BaseCompressibility;
            par_n[65] = gp.FlowingCompressibility;
            par_n[66] = gp.SupercompressibilityFactor;
            par_n[67] = gp.BaseMolarDensity;
            par_n[68] = gp.FlowingMolarDensity;
            par_n[69] = gp.BaseDensity;
            par_n[70] = gp.FlowingDensity;
            par_n[71] = gp.dRD_Ideal;
            par_n[72] = gp.dRD_Real;
            par_n[73] = gp.IdealEnthalpy;
            par_n[74] = gp.Enthalpy;
            par_n[75] = gp.Entropy;
            par_n[76] = gp.IdealHeatCapacityPressure;
            par_n[77] = gp.HeatCapacityPressure;
            par_n[78] = gp.HeatCapacityVolume;
            par_n[79] = gp.HeatCapacityRatio;
            par_n[80] = gp.dKappa;
            par_n[81] = gp.SpeedOfSoundValue;
            par_n[82] = gp.dCstar;
            par_n[83] = gp.MolarHigherHeatingValue;
            par_n[84] = gp.MolarLowerHeatingValue;
            par_n[85] = gp.VolumetricHigherHeatingValue;
            par_n[86] = gp.VolumetricLowerHeatingValue;
            par_n[87] = gp.MassHigherHeatingValue;
            par_n[88] = gp.MassLowerHeatingValue;
            par_n[89] = gp.BaseCompressibility11062;
            par_n[90] = gp.BaseDensity11062;
            par_n[91] = gp.FlowingDensity11062;
            par_n[92] = gp.dRD_Ideal11062;
            par_n[93] = gp.dRD_Real11062;
            par_n[94] = gp.dWobbeIndex;
            par_n[95] = gp.CriticalPressure;
            par_n[96] = gp.CriticalTemperature;
            par_n[97] = gp.BzsxCoefficient;
            par_n[98] = gp.BzxxCoefficient;
            par_n[99] = gp.TotalC;
            par_n[100] = gp.TotalCWithWater;
            par_n[101] = gp.C2jFraction;
            par_n[102] = gp.C3jFraction;
            par_n[103] = gp.C4jFraction;
            par_n[104] = gp.C5jFraction;
            par_n[105] = gp.C6jFraction;
            par_n[106] = gp.C3C4Fraction;

            // All 110 slots are written, so the reply always holds 110 numbers. double.ToString
            // uses the server's current culture, which decides the decimal separator.
            StringBuilder jsonBuilder = new StringBuilder();
            jsonBuilder.Append("[");
            for (int i = 0; i < par_n.Length; i++)
            {
                jsonBuilder.Append(par_n[i].ToString() + ",");
            }
            // Removes the trailing comma and closes the bracket, so "[1,2," becomes "[1,2]".
            string restr = jsonBuilder.Replace(",", "", jsonBuilder.Length - 1, 1).Append("]").ToString();
            Response.Write(restr);
            // Response.End stops page processing, so no page markup follows the array.
            Response.End();
        }
    }
}
