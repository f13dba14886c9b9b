/*
 * Runs gas-property and gas-flow calculations for an ASP.NET HTTP handler and writes the results
 * back as text. ProcessRequest picks one calculation from the "action" query value. Each
 * calculation parses the comma-separated "Par" list into a 110-slot double array, with slot 11
 * holding the gas composition. It fills a GasPropsSTRUCT (plus a FlowParStruct for the meter
 * actions), runs GasCalculator and, for meter actions, FlowCal, then writes chosen results back
 * into fixed slots of that same array. Most actions return the whole array as a bracketed list of
 * numbers, while the two grid actions return a temperature-by-pressure table as JSON. The grid
 * actions also update the static dbPerJd percentage cell by cell, and that value is shared by
 * every handler instance in the application domain.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.SessionState;
using DraneVan;
using DraneVan.Tools;
using System.Text;

namespace DraneVan.ASHX
{
    /// <summary>
    /// FLowCal 的摘要说明
    /// </summary>
    public class FLowCal : IHttpHandler
    {
        /// <summary>
        /// 百分进度
        /// </summary>
        public static double dbPerJd = 0;

        /// <summary>
        /// Dispatches on the "action" query value to one private calculation and writes its string
        /// result unchanged. Each branch reads the same "Par" list, so the meaning of each slot
        /// depends on which action is called.
        /// </summary>
        public void ProcessRequest(HttpContext context)
        {
            // The actions are tested one after another. Response.End ends the request after the
            // first match, so at most one calculation writes output. An unknown or missing action
            // falls through every test and leaves the response body empty.
            if (context.Request.QueryString["action"] == "KBCal")
            {
                // Request["Par"] looks the name up across the query string, form, cookies and
                // server variables. If it is absent, Split is called on null and throws. Every
                // comma starts a new slot, so a single value cannot contain a comma, which
                // includes decimal commas.
                string[] Par = context.Request["Par"].Split(',');
                context.Response.Write(KBFlowcal(Par));
                context.Response.End();
            }

            if (context.Request.QueryString["action"] == "test")
            {
                context.Response.Write(test());
                context.Response.End();
            }

            if (context.Request.QueryString["action"] == "SDCal")
            {
                string[] Par = context.Request["Par"].Split(',');
                context.Response.Write(SDFlowcal(Par));
                context.Response.End();
            }

            if (context.Request.QueryString["action"] == "PZCal")
            {
                string[] Par = context.Request["Par"].Split(',');
                context.Response.Write(PZFlowcal(Par));
                context.Response.End();
            }

            if (context.Request.QueryString["action"] == "PARCal")
            {
                string[] Par = context.Request["Par"].Split(',');
                context.Response.Write(PARCal(Par));
                context.Response.End();
            }

            if (context.Request.QueryString["action"] == "GSCVCal")
            {
                string[] Par = context.Request["Par"].Split(',');
                context.Response.Write(GSCVCal(Par));
                context.Response.End();
            }

            if (context.Request.QueryString["action"] == "ZXCCal")
            {
                string[] Par = context.Request["Par"].Split(',');
                context.Response.Write(ZXCCal(Par));
                context.Response.End();
            }


            if (context.Request.QueryString["action"] == "ZTCal")
            {
                string[] Par = context.Request["Par"].Split(',');
                context.Response.Write(ZTCal(Par));
                context.Response.End();
            }

            if (context.Request.QueryString["action"] == "GSCVTCal")
            {
                string[] Par = context.Request["Par"].Split(',');
                context.Response.Write(GSCVTCal(Par));
                context.Response.End();
            }
        }

        /// <summary>
        /// Returns the fixed text "ok":"1" with no enclosing braces; the calculation code is not
        /// involved.
        /// </summary>
        private string test()
        {
            return "\"ok\":\"1\"";
        }

        /// <summary>
        /// Builds a grid of base-condition volumes. Rows are temperatures and columns are
        /// pressures, and each cell converts the volume in slot 41 from that temperature and
        /// pressure to the chosen reference conditions. The grid is returned as JSON from a
        /// DataTable.
        /// </summary>
        private string GSCVTCal(string[] par)
        {
            double[] adMixture = new double[GasCalculator.NUMBEROFCOMPONENTS];
            double[] Par = new double[110];

            // Copies each posted value into Par by position. Slots beyond the end of the posted
            // list stay 0, and more than 110 posted values throw IndexOutOfRangeException.
            // double.Parse uses the server's current culture, and any value it cannot parse throws
            // FormatException.
            for (int i = 0; i < par.Length; i++)
            {
                if (i != 11)
                {
                    Par[i] = double.Parse(par[i]);
                }
                else
                {
                    for (int j = 0; j < GasCalculator.NUMBEROFCOMPONENTS; j++)
                    {
                        // Slot 11 carries underscore-separated percentages, e.g. "90_6_4_..."
                        // becomes 0.9, 0.06, 0.04. It needs at least NUMBEROFCOMPONENTS entries or
                        // the index throws, and extra entries are ignored. The string is split
                        // again on every pass of j.
                        adMixture[j] = (double.Parse(par[11].Split('_')[j]) / 100);//转换成小数
                    }
                }
            }

            FlowCal flowcal = new FlowCal();

            GasCalculator.GasPropsSTRUCT sGasProps = new GasCalculator.GasPropsSTRUCT();

            sGasProps.adMixture = adMixture;
            UnitConvert uconvert = new UnitConvert();

            // Casting to int truncates, so a posted 1.9 selects code 1.
            sGasProps.ReferenceConditionCode = (int)Par[4];//参比压力温度

            // Codes 2, 1 and 0 pair 101325 with 273.15 K, 288.15 K and 293.15 K, that is 0 °C, 15
            // °C and 20 °C. Any other code leaves BasePressure and BaseTemperature as the new
            // GasPropsSTRUCT holds them, and both are later used in the volume formula, one of
            // them as a divisor.
            switch (sGasProps.ReferenceConditionCode)//参比压力，温度
            {
                case 2:
                    sGasProps.BasePressure = 101325;
                    sGasProps.BaseTemperature = 273.15;
                    break;
                case 1:
                    sGasProps.BasePressure = 101325;
                    sGasProps.BaseTemperature = 288.15;
                    break;
                case 0:
                    sGasProps.BasePressure = 101325;
                    sGasProps.BaseTemperature = 293.15;
                    break;
                default:
                    {
                        break;
                    }
            }

            int dataPfUnit = (int)Par[28];//压力单位，数据单位:MPa:0,KPa:1,Bar:2,PSIa:6,Psia:7

            int dataTpe = (int)Par[31];//温度单位

            // Only code 0 is treated as gauge and gets the atmospheric pressure added inside the
            // loop. Any other code is used as the pressure already stands.
            int dataPfType = (int)Par[29];//压力类型

            int pazhou = (int)Par[10];//atm 单位

            //大气压强,单位:Pa
            double patm = uconvert.Converter("yl", Par[9], pazhou, 0, 4);

            GasCalculator cal = new GasCalculator();
            // Grid limits come from fixed slots. Pressure runs from slot 27 to slot 39 in steps of
            // slot 37, and temperature runs from slot 30 to slot 40 in steps of slot 38.
            double qidingmin = Par[27];
            double qidingmax = Par[30];
            double yaliumin = Par[39];
            double yaliumax = Par[40];
            double yaliupayu = Par[37];
            double wendupayu = Par[38];
            DataTable dt = new DataTable();
            // The point count is the rounded number of steps plus one. E.g. start 0.2, end 1.0,
            // step 0.2 gives (0.8 / 0.2) = 4, so 5 columns: 0.2, 0.4, 0.6, 0.8, 1.0. Rounding
            // absorbs results such as 3.9999999. A zero step gives NaN or infinity, whose text
            // int.Parse rejects. An end more than half a step below the start gives a count of 0
            // or less, and a negative count makes the array allocation below throw.
            int Pshujuday = int.Parse(Math.Round((yaliumin - qidingmin) / yaliupayu).ToString()) + 1;
            int Tshujuhang = int.Parse(Math.Round((yaliumax - qidingmax) / wendupayu).ToString()) + 1;
            double[] pArray = new double[Pshujuday];
            double[] tArray = new double[Tshujuhang];

            // Column 0 holds the row labels, and its name is the caption of the table corner.
            // Pressure columns follow at indexes 1 to Pshujuday.
            dt.Columns.Add("T_P_V", typeof(string));
            for (int i = 0; i < Pshujuday; i++)
            {
                pArray[i] = qidingmin + i * yaliupayu;
                // pArray and the column header are computed from the same expression, so column j
                // + 1 always matches pArray[j]. The header appends " MPa" to the value as entered,
                // before any unit conversion.
                dt.Columns.Add((qidingmin + i * yaliupayu).ToString() + " MPa", typeof(string));
            }

            for (int i = 0; i < Tshujuhang; i++)
            {
                tArray[i] = qidingmax + i * wendupayu;

            }

            //开始进度计算
            int allJd = Pshujuday * Tshujuhang;
            int numJd = 0;
            // Resets the progress percentage for this run. Because dbPerJd is static, any other
            // grid request running at the same time writes to the same value.
            dbPerJd = 0;
            //开始进度计算

            double atm = Par[41];

            // The outer loop walks temperatures, and each one produces one table row. The inner
            // loop fills that row's pressure columns, so cells are computed row by row.
            for (int i = 0; i < Tshujuhang; i++)
            {
                DataRow dr = dt.NewRow();
                dr[0] = tArray[i].ToString() + " ℃";
                for (int j = 0; j < Pshujuday; j++)
                {
                    // Both conversions run for every cell, so the temperature is converted again
                    // for each pressure in the row. Each cell therefore starts from freshly set
                    // flowing conditions rather than from the previous cell's values.
                    sGasProps.FlowingPressure = uconvert.Converter("yl", pArray[j], dataPfUnit, 0, 4);//压力，数据转换成0.4进行计算,单位:MPa,表压
                    sGasProps.FlowingTemperature = uconvert.Converter("wd", tArray[i], dataTpe, 1, 4);//温度，数据转换成1.4进行计算,单位:K

                    if (dataPfType == 0)//表压
                    {
                        // The gauge-to-absolute step comes after the converter, so the atmospheric
                        // pressure and the cell pressure are added in the converter's output unit.
                        sGasProps.FlowingPressure = sGasProps.FlowingPressure + patm;//绝压
                    }

                    // Zcal updates sGasProps through ref. The same struct and calculator serve
                    // every cell, and the flowing pressure and temperature are overwritten before
                    // each call.
                    cal.Zcal(ref sGasProps, 0);
                    // Converts volume atm from flowing to base conditions as atm · (Pf/Pb) ·
                    // (Tb/Tf) · (Zb/Zf). E.g. atm 10, Pf twice Pb, equal temperatures and equal Z
                    // values give 20. The format "0.####" keeps up to four decimals and drops
                    // trailing zeros.
                    dr[j + 1] = (atm * sGasProps.FlowingPressure * sGasProps.BaseTemperature * sGasProps.BaseCompressibility / (sGasProps.FlowingTemperature * sGasProps.FlowingCompressibility * sGasProps.BasePressure)).ToString("0.####");

                    //更新进度
                    numJd++;
                    // This is integer division before the value is stored. With 3 cells, the first
                    // cell gives 1*100/3 = 33 and the second gives 66, so the value moves in whole
                    // percents and reaches 100 only on the last cell.
                    dbPerJd = numJd * 100 / allJd;
                    //更新进度
                }
                // A row is added only after all of its pressure cells are filled, so the table
                // never holds a half-filled row.
                dt.Rows.Add(dr);
            }
            // Appends one extra row after the grid that carries the composition used for the run.
            DataRow dr1 = dt.NewRow();
            dr1[0] = "组分数据：";
            // Stores fractions rather than the posted percentages, joined by "_", at column index
            // Pshujuday - 1, which is the second-to-last pressure column. With a single pressure
            // column that index is 0, and it replaces the label written just above.
            dr1[Pshujuday - 1] = String.Join<double>("_", adMixture);
            dt.Rows.Add(dr1);
            string str = JSONConvert.DataTableToDataGridJson(dt, true);
            return str;
        }

        /// <summary>
        /// Builds the same temperature-by-pressure grid as GSCVTCal. Each cell holds the flowing
        /// compressibility factor instead of a converted volume, so slot 41 is not read here.
        /// </summary>
        private string ZTCal(string[] par)
        {
            double[] adMixture = new double[GasCalculator.NUMBEROFCOMPONENTS];
            double[] Par = new double[110];

            // Parses Par exactly as the other actions do. Slot 11 is skipped in Par and goes only
            // into adMixture.
            for (int i = 0; i < par.Length; i++)
            {
                if (i != 11)
                {
                    Par[i] = double.Parse(par[i]);
                }
                else
                {
                    for (int j = 0; j < GasCalculator.NUMBEROFCOMPONENTS; j++)
                    {
                        adMixture[j] = (double.Parse(par[11].Split('_')[j]) / 100);//转换成小数
                    }
                }
            }

            FlowCal flowcal = new FlowCal();

            GasCalculator.GasPropsSTRUCT sGasProps = new GasCalculator.GasPropsSTRUCT();

            sGasProps.adMixture = adMixture;
            UnitConvert uconvert = new UnitConvert();

            // Only codes 0, 1 and 2 set base conditions. Zcal still runs for other codes, with
            // whatever base values the new struct holds.
            sGasProps.ReferenceConditionCode = (int)Par[4];//参比压力温度

            switch (sGasProps.ReferenceConditionCode)//参比压力，温度
            {
                case 2:
                    sGasProps.BasePressure = 101325;
                    sGasProps.BaseTemperature = 273.15;
                    break;
                case 1:
                    sGasProps.BasePressure = 101325;
                    sGasProps.BaseTemperature = 288.15;
                    break;
                case 0:
                    sGasProps.BasePressure = 101325;
                    sGasProps.BaseTemperature = 293.15;
                    break;
                default:
                    {
                        break;
                    }
            }

            int dataPfUnit = (int)Par[28];//压力单位，数据单位:MPa:0,KPa:1,Bar:2,PSIa:6,Psia:7

            int dataTpe = (int)Par[31];//温度单位

            int dataPfType = (int)Par[29];//压力类型

            int pazhou = (int)Par[10];//atm 单位

            //大气压强,单位:Pa
            double patm = uconvert.Converter("yl", Par[9], pazhou, 0, 4);

            GasCalculator cal = new GasCalculator();
            double qidingmin = Par[27];
            double qidingmax = Par[30];
            double yaliumin = Par[39];
            double yaliumax = Par[40];
            double yaliupayu = Par[37];
            double wendupayu = Par[38];
            DataTable dt = new DataTable();
            // Uses the same slot pairing and counting rule as the volume grid. E.g. temperatures
            // from 0 to 40 in steps of 10 give round(4) + 1 = 5 rows.
            int Pshujuday = int.Parse(Math.Round((yaliumin - qidingmin) / yaliupayu).ToString()) + 1;
            int Tshujuhang = int.Parse(Math.Round((yaliumax - qidingmax) / wendupayu).ToString()) + 1;
            double[] pArray = new double[Pshujuday];
            double[] tArray = new double[Tshujuhang];

            // The corner caption differs from the volume grid so the two results can be told
            // apart.
            dt.Columns.Add("T_P_Z", typeof(string));
            for (int i = 0; i < Pshujuday; i++)
            {
                pArray[i] = qidingmin + i * yaliupayu;
                dt.Columns.Add((qidingmin + i * yaliupayu).ToString() + " MPa", typeof(string));
            }

            for (int i = 0; i < Tshujuhang; i++)
            {
                tArray[i] = qidingmax + i * wendupayu;

            }

            //开始进度计算
            int allJd = Pshujuday * Tshujuhang;
            int numJd = 0;
            // Progress restarts at 0 here and is shared through the static field with every other
            // grid run.
            dbPerJd = 0;
            //开始进度计算

            for (int i = 0; i < Tshujuhang; i++)
            {
                DataRow dr = dt.NewRow();
                dr[0] = tArray[i].ToString() + " ℃";
                for (int j = 0; j < Pshujuday; j++)
                {
                    // Converts the cell's pressure and temperature before each Zcal call. The
                    // struct from the previous cell is reused, so these assignments must stay
                    // ahead of the call.
                    sGasProps.FlowingPressure = uconvert.Converter("yl", pArray[j], dataPfUnit, 0, 4);//压力，数据转换成0.4进行计算,单位:MPa,表压
                    sGasProps.FlowingTemperature = uconvert.Converter("wd", tArray[i], dataTpe, 1, 4);//温度，数据转换成1.4进行计算,单位:K

                    // The gauge case adds the atmospheric pressure once per cell, after
                    // conversion, so the pressure passed to Zcal is absolute.
                    if (dataPfType == 0)//表压
                    {
                        sGasProps.FlowingPressure = sGasProps.FlowingPressure + patm;//绝压
                    }

                    cal.Zcal(ref sGasProps, 0);
                    // Writes the Z value with up to six decimals, e.g. 0.9123456 becomes
                    // "0.912346".
                    dr[j + 1] = (sGasProps.FlowingCompressibility).ToString("0.######");

                    //更新进度
                    numJd++;
                    // Same whole-percent progress as the volume grid. E.g. 4 cells give 25, 50,
                    // 75, 100.
                    dbPerJd = numJd * 100 / allJd;
                    //更新进度
                }
                dt.Rows.Add(dr);
            }
            DataRow dr1 = dt.NewRow();
            dr1[0] = "组分数据：";
            // The composition row goes in column Pshujuday - 1, as in the volume grid, and holds
            // fractions that sum to the posted total divided by 100.
            dr1[Pshujuday - 1] = String.Join<double>("_", adMixture);
            dt.Rows.Add(dr1);
            string str = JSONConvert.DataTableToDataGridJson(dt, true);
            return str;

        }

        /// <summary>
        /// Converts one volume (slot 37) to base conditions at two flowing states and returns the
        /// difference and its mass. The first state comes from slots 27 and 30, and the second from
        /// slots 38 and 39. The answer is the full Par array with slots 63 and 64 filled in.
        /// </summary>
        private string ZXCCal(string[] par)
        {
            double[] adMixture = new double[GasCalculator.NUMBEROFCOMPONENTS];
            double[] Par = new double[110];

            // Same positional parse. Because slot 11 is skipped, the returned list shows 0 there
            // rather than the composition.
            for (int i = 0; i < par.Length; i++)
            {
                if (i != 11)
                {
                    Par[i] = double.Parse(par[i]);
                }
                else
                {
                    for (int j = 0; j < GasCalculator.NUMBEROFCOMPONENTS; j++)
                    {
                        adMixture[j] = (double.Parse(par[11].Split('_')[j]) / 100);//转换成小数
                    }
                }
            }

            FlowCal flowcal = new FlowCal();

            GasCalculator.GasPropsSTRUCT sGasProps = new GasCalculator.GasPropsSTRUCT();

            sGasProps.adMixture = adMixture;
            UnitConvert uconvert = new UnitConvert();

            sGasProps.ReferenceConditionCode = (int)Par[4];//参比压力温度

            int dataPfUnit = (int)Par[28];//压力单位，数据单位:MPa:0,KPa:1,Bar:2,PSIa:6,Psia:7

            int dataPfType = (int)Par[29];//压力类型

            int dataTpe = (int)Par[31];//温度单位
            int pazhou = (int)Par[10];//atm 单位

            //大气压强,单位:Pa
            double patm = uconvert.Converter("yl", Par[9], pazhou, 0, 4);

            // State one is converted with the same pressure and temperature unit codes that state
            // two uses below.
            sGasProps.FlowingPressure = uconvert.Converter("yl", Par[27], dataPfUnit, 0, 4);//压力，数据转换成0.4进行计算,单位:MPa,表压
            sGasProps.FlowingTemperature = uconvert.Converter("wd", Par[30], dataTpe, 1, 4);//温度，数据转换成1.4进行计算,单位:K
            if (dataPfType == 0)//表压
            {
                sGasProps.FlowingPressure = sGasProps.FlowingPressure + patm;//绝压
            }

            // Base conditions are set here after the flowing state. They only need to be in place
            // before Zcal runs.
            switch (sGasProps.ReferenceConditionCode)//参比压力，温度
            {
                case 2:
                    sGasProps.BasePressure = 101325;
                    sGasProps.BaseTemperature = 273.15;
                    break;
                case 1:
                    sGasProps.BasePressure = 101325;
                    sGasProps.BaseTemperature = 288.15;
                    break;
                case 0:
                    sGasProps.BasePressure = 101325;
                    sGasProps.BaseTemperature = 293.15;
                    break;
                default:
                    {
                        break;
                    }
            }

            GasCalculator cal = new GasCalculator();

            // The first Zcal fills the compressibilities for state one, which V1 reads immediately
            // before the second call overwrites them.
            cal.Zcal(ref sGasProps, 0);

            // In this action, slot 37 is the volume being converted, not a step size as in the
            // grid actions.
            double atm = Par[37];

            // V1 = atm · (P1/Pb) · (Tb/T1) · (Zb/Z1). E.g. atm 2, P1 three times Pb and equal
            // temperatures and Z values give 6.
            double V1 = atm * sGasProps.FlowingPressure * sGasProps.BaseTemperature * sGasProps.BaseCompressibility / (sGasProps.FlowingTemperature * sGasProps.FlowingCompressibility * sGasProps.BasePressure);//强制供气状态体积，m3

            // State two reads slots 38 and 39 with the same unit and gauge rules as state one, so
            // both volumes are comparable.
            sGasProps.FlowingPressure = uconvert.Converter("yl", Par[38], dataPfUnit, 0, 4);//压力，数据转换成0.4进行计算,单位:MPa,表压
            sGasProps.FlowingTemperature = uconvert.Converter("wd", Par[39], dataTpe, 1, 4);//温度，数据转换成1.4进行计算,单位:K
            if (dataPfType == 0)//表压
            {
                sGasProps.FlowingPressure = sGasProps.FlowingPressure + patm;//绝压
            }

            // Writes the same base conditions again. ReferenceConditionCode is unchanged between
            // the two states, so Pb and Tb match in V1 and V2.
            switch (sGasProps.ReferenceConditionCode)//参比压力，温度
            {
                case 2:
                    sGasProps.BasePressure = 101325;
                    sGasProps.BaseTemperature = 273.15;
                    break;
                case 1:
                    sGasProps.BasePressure = 101325;
                    sGasProps.BaseTemperature = 288.15;
                    break;
                case 0:
                    sGasProps.BasePressure = 101325;
                    sGasProps.BaseTemperature = 293.15;
                    break;
                default:
                    {
                        break;
                    }
            }

            // The second Zcal overwrites the state-one results in sGasProps. From here on,
            // including the BaseDensity used below, every property belongs to state two.
            cal.Zcal(ref sGasProps, 0);

            double V2 = atm * sGasProps.FlowingPressure * sGasProps.BaseTemperature * sGasProps.BaseCompressibility / (sGasProps.FlowingTemperature * sGasProps.FlowingCompressibility * sGasProps.BasePressure);//强制供气状态体积，m3

            // Positive when state two yields more base volume than state one. E.g. V1 = 6 and V2 =
            // 8 give 2.
            Par[63] = V2 - V1;

            // Mass is the volume difference times the base density from the second Zcal. E.g. a
            // difference of 2 and a density of 0.75 give 1.5.
            Par[64] = (V2 - V1) * sGasProps.BaseDensity;

            StringBuilder sb = new StringBuilder();
            // Writes all 110 slots, inputs included, as "[a,b,...]". The output holds any value
            // the caller posted alongside the two results.
            sb.Append("[");
            for (int i = 0; i < Par.Length; i++)
            {
                sb.Append(Par[i].ToString() + ",");
            }
            // Because every value is followed by a comma, the last character is always a comma.
            // Replace limited to that one position removes it, e.g. "[1,2," becomes "[1,2" and
            // then "[1,2]".
            var str = sb.Replace(",", "", sb.Length - 1, 1)
                .Append("]")
                .ToString();
            return str;
        }

        /// <summary>
        /// Converts the volume in slot 37 from one flowing state (slots 27 and 30) to base
        /// conditions and returns it in slot 63, with its mass in slot 64.
        /// </summary>
        private string GSCVCal(string[] par)  //工况体积计算
        {
            double[] adMixture = new double[GasCalculator.NUMBEROFCOMPONENTS];
            double[] Par = new double[110];

            for (int i = 0; i < par.Length; i++)
            {
                if (i != 11)
                {
                    Par[i] = double.Parse(par[i]);
                }
                else
                {
                    for (int j = 0; j < GasCalculator.NUMBEROFCOMPONENTS; j++)
                    {
                        adMixture[j] = (double.Parse(par[11].Split('_')[j]) / 100);//转换成小数
                    }
                }
            }

            FlowCal flowcal = new FlowCal();

            GasCalculator.GasPropsSTRUCT sGasProps = new GasCalculator.GasPropsSTRUCT();

            sGasProps.adMixture = adMixture;
            UnitConvert uconvert = new UnitConvert();

            sGasProps.ReferenceConditionCode = (int)Par[4];//参比压力温度

            int dataPfUnit = (int)Par[28];//压力单位，数据单位:MPa:0,KPa:1,Bar:2,PSIa:6,Psia:7

            // The pressure is converted before its type code is read, and the gauge adjustment
            // further down needs both that value and patm.
            sGasProps.FlowingPressure = uconvert.Converter("yl", Par[27], dataPfUnit, 0, 4);//压力，数据转换成0.4进行计算,单位:MPa,表压

            int dataPfType = (int)Par[29];//压力类型

            int dataTpe = (int)Par[31];//温度单位

            sGasProps.FlowingTemperature = uconvert.Converter("wd", Par[30], dataTpe, 1, 4);//温度，数据转换成1.4进行计算,单位:K

            int pazhou = (int)Par[10];//atm 单位
            //大气压强,单位:Pa
            double patm = uconvert.Converter("yl", Par[9], pazhou, 0, 4);

            // Adds atmospheric pressure only for code 0, turning the converted gauge value into an
            // absolute one before Zcal.
            if (dataPfType == 0)//表压
            {
                sGasProps.FlowingPressure = sGasProps.FlowingPressure + patm;//绝压
            }

            switch (sGasProps.ReferenceConditionCode)//参比压力，温度
            {
                case 2:
                    sGasProps.BasePressure = 101325;
                    sGasProps.BaseTemperature = 273.15;
                    break;
                case 1:
                    sGasProps.BasePressure = 101325;
                    sGasProps.BaseTemperature = 288.15;
                    break;
                case 0:
                    sGasProps.BasePressure = 101325;
                    sGasProps.BaseTemperature = 293.15;
                    break;
                default:
                    {
                        break;
                    }
            }

            GasCalculator cal = new GasCalculator();

            // Zcal runs only after the flowing state, gauge adjustment and base conditions are all
            // set, since it reads them from the struct passed by ref.
            cal.Zcal(ref sGasProps, 0);

            double atm = Par[37];

            // The same base-volume formula as the grid cells. E.g. atm 100, Pf/Pb = 1.5, Tb/Tf =
            // 0.9 and Zb/Zf = 1 give 135.
            double V = atm * sGasProps.FlowingPressure * sGasProps.BaseTemperature * sGasProps.BaseCompressibility / (sGasProps.FlowingTemperature * sGasProps.FlowingCompressibility * sGasProps.BasePressure);//强制供气状态体积，m3

            Par[63] = V;

            // The mass uses the base density set by the single Zcal call above.
            Par[64] = V * sGasProps.BaseDensity;
            StringBuilder sb = new StringBuilder();
            sb.Append("[");
            for (int i = 0; i < Par.Length; i++)
            {
                sb.Append(Par[i].ToString() + ",");
            }
            var str = sb.Replace(",", "", sb.Length - 1, 1)
                .Append("]")
                .ToString();
            return str;
        }

        /// <summary>
        /// Computes the full set of gas properties at one flowing state with Crit instead of Zcal.
        /// It copies 44 of them into slots 63 to 106 and returns the whole array.
        /// </summary>
        private string PARCal(string[] par)  //流量参数
        {
            double[] adMixture = new double[GasCalculator.NUMBEROFCOMPONENTS];
            double[] Par = new double[110];

            for (int i = 0; i < par.Length; i++)
            {
                if (i != 11)
                {
                    Par[i] = double.Parse(par[i]);
                }
                else
                {
                    for (int j = 0; j < GasCalculator.NUMBEROFCOMPONENTS; j++)
                    {
                        adMixture[j] = (double.Parse(par[11].Split('_')[j]) / 100);//转换成小数
                    }
                }
            }

            FlowCal flowcal = new FlowCal();

            GasCalculator.GasPropsSTRUCT sGasProps = new GasCalculator.GasPropsSTRUCT();

            sGasProps.adMixture = adMixture;
            UnitConvert uconvert = new UnitConvert();

            sGasProps.ReferenceConditionCode = (int)Par[4];//参比压力温度

            int dataPfUnit = (int)Par[28];//压力单位，数据单位:MPa:0,KPa:1,Bar:2,PSIa:6,Psia:7

            // The flowing pressure and temperature are converted as in the volume action, with the
            // gauge adjustment applied after patm is known.
            sGasProps.FlowingPressure = uconvert.Converter("yl", Par[27], dataPfUnit, 0, 4);//压力，数据转换成0.4进行计算,单位:MPa,表压

            int dataPfType = (int)Par[29];//压力类型

            int dataTpe = (int)Par[31];//温度单位

            sGasProps.FlowingTemperature = uconvert.Converter("wd", Par[30], dataTpe, 1, 4);//温度，数据转换成1.4进行计算,单位:K


            int pazhou = (int)Par[10];//atm 单位

            //大气压强,单位:Pa
            double patm = uconvert.Converter("yl", Par[9], pazhou, 0, 4);

            if (dataPfType == 0)//表压
            {
                sGasProps.FlowingPressure = sGasProps.FlowingPressure + patm;//绝压
            }

            switch (sGasProps.ReferenceConditionCode)//参比压力，温度
            {
                case 2:
                    sGasProps.BasePressure = 101325;
                    sGasProps.BaseTemperature = 273.15;
                    break;
                case 1:
                    sGasProps.BasePressure = 101325;
                    sGasProps.BaseTemperature = 288.15;
                    break;
                case 0:
                    sGasProps.BasePressure = 101325;
                    sGasProps.BaseTemperature = 293.15;
                    break;
                default:
                    {
                        break;
                    }
            }

            GasCalculator cal = new GasCalculator();

            // Crit fills sGasProps through ref. Everything copied below is read after this single
            // call, so all 44 values describe the same state.
            cal.Crit(ref sGasProps, 0);

            // The output is positional, so each property's slot is its identity in the returned
            // list. Inserting or reordering a line shifts the meaning of every later slot.
            Par[63] = sGasProps.MolecularWeight;
            Par[64] = sGasProps.BaseCompressibility;
            Par[65] = sGasProps.FlowingCompressibility;
            Par[66] = sGasProps.SupercompressibilityFactor;
            Par[67] = sGasProps.BaseMolarDensity;
            Par[68] = sGasProps.FlowingMolarDensity;
            Par[69] = sGasProps.BaseDensity;
            Par[70] = sGasProps.FlowingDensity;
            Par[71] = sGasProps.dRD_Ideal;
            Par[72] = sGasProps.dRD_Real;
            Par[73] = sGasProps.IdealEnthalpy;
            Par[74] = sGasProps.Enthalpy;
            Par[75] = sGasProps.Entropy;
            Par[76] = sGasProps.IdealHeatCapacityPressure;
            Par[77] = sGasProps.HeatCapacityPressure;
            Par[78] = sGasProps.HeatCapacityVolume;
            Par[79] = sGasProps.HeatCapacityRatio;
            Par[80] = sGasProps.dKappa;
            Par[81] = sGasProps.SpeedOfSoundValue;
            Par[82] = sGasProps.dCstar;
            Par[83] = sGasProps.MolarHigherHeatingValue;
            Par[84] = sGasProps.MolarLowerHeatingValue;
            Par[85] = sGasProps.VolumetricHigherHeatingValue;
            Par[86] = sGasProps.VolumetricLowerHeatingValue;
            Par[87] = sGasProps.MassHigherHeatingValue;
            Par[88] = sGasProps.MassLowerHeatingValue;
            Par[89] = sGasProps.BaseCompressibility11062;
            Par[90] = sGasProps.BaseDensity11062;
            Par[91] = sGasProps.FlowingDensity11062;
            Par[92] = sGasProps.dRD_Ideal11062;
            Par[93] = sGasProps.dRD_Real11062;
            Par[94] = sGasProps.dWobbeIndex;

            // Slots 95 to 106 continue the same positional block. With slots 63 to 94 this makes
            // 44 consecutive outputs.
            Par[95] = sGasProps.CriticalPressure;
            Par[96] = sGasProps.CriticalTemperature;
            Par[97] = sGasProps.BzsxCoefficient;
            Par[98] = sGasProps.BzxxCoefficient;
            Par[99] = sGasProps.TotalC;
            Par[100] = sGasProps.TotalCWithWater;
            Par[101] = sGasProps.C2jFraction;
            Par[102] = sGasProps.C3jFraction;
            Par[103] = sGasProps.C4jFraction;
            Par[104] = sGasProps.C5jFraction;
            Par[105] = sGasProps.C6jFraction;
            Par[106] = sGasProps.C3C4Fraction;

            StringBuilder sb = new StringBuilder();
            sb.Append("[");
            for (int i = 0; i < Par.Length; i++)
            {
                sb.Append(Par[i].ToString() + ",");
            }
            var str = sb.Replace(",", "", sb.Length - 1, 1)
                .Append("]")
                .ToString();
            return str;
        }

        /// <summary>
        /// Runs a nozzle flow calculation. It fills a FlowParStruct from slots 0 to 37 and the gas
        /// composition, computes gas properties with Crit, then passes both structs to
        /// NozellFLowCal and returns flows and a few properties in fixed slots.
        /// </summary>
        private string PZFlowcal(string[] par)
        {
            double[] adMixture = new double[GasCalculator.NUMBEROFCOMPONENTS];
            double[] Par = new double[110];

            for (int i = 0; i < par.Length; i++)
            {
                if (i != 11)
                {
                    Par[i] = double.Parse(par[i]);
                }
                else
                {
                    for (int j = 0; j < GasCalculator.NUMBEROFCOMPONENTS; j++)
                    {
                        adMixture[j] = (double.Parse(par[11].Split('_')[j]) / 100);//转换成小数
                    }
                }
            }

            FlowCal flowcal = new FlowCal();

            GasCalculator.FlowParStruct sFlowParStruct = new GasCalculator.FlowParStruct();

            GasCalculator.GasPropsSTRUCT sGasProps = new GasCalculator.GasPropsSTRUCT();
            sGasProps.adMixture = adMixture;
            UnitConvert uconvert = new UnitConvert();

            // Slots 0 to 8 become integer codes and base-condition values on the flow struct, and
            // codes are truncated by the cast.
            sFlowParStruct.dMeterType = (int)Par[0];
            sFlowParStruct.dCoreType = (int)Par[1];
            sFlowParStruct.dFlowCalbz = (int)Par[2];
            sFlowParStruct.CompressibilityType = (int)Par[3];
            sFlowParStruct.ReferenceCondition = (int)Par[4];
            sFlowParStruct.MeasuredBasePressure = Par[5];
            sFlowParStruct.MeasuredBaseTemperature = Par[6];
            sFlowParStruct.ExpectedBasePressure = Par[7];
            sFlowParStruct.ExpectedBaseTemperature = Par[8];

            sFlowParStruct.dPatmUnit = (int)Par[10];
            // The atmospheric pressure is converted once, stored on the struct and reused for the
            // gauge adjustment below.
            sFlowParStruct.dPatm = uconvert.Converter("yl", Par[9], sFlowParStruct.dPatmUnit, 0, 4);

            // dNG_Compents is given the same array object as sGasProps.adMixture, so both structs
            // see one composition.
            sFlowParStruct.dNG_Compents = sGasProps.adMixture;

            sFlowParStruct.dPtmode = (int)Par[12];
            sFlowParStruct.dPipeType = (int)Par[13];
            // This action divides the diameters in slots 14 and 19 by 1000 before storing them.
            // The pulse and orifice actions store the same slots undivided.
            sFlowParStruct.dPipeD = Par[14] / 1000; ;
            sFlowParStruct.dLenUnit = (int)Par[15];
            sFlowParStruct.dPipeDtemp = Par[16];
            sFlowParStruct.dPileDtempUint = (int)Par[17];
            sFlowParStruct.dPipeMaterial = (int)Par[18];
            sFlowParStruct.dOrificeD = Par[19] / 1000;
            sFlowParStruct.dOrificeUnit = (int)Par[20];
            sFlowParStruct.dOrificeDtemp = Par[21];
            sFlowParStruct.dOrificeDtempUnit = (int)Par[22];
            sFlowParStruct.dOrificeMaterial = (int)Par[23];
            sFlowParStruct.dOrificeSharpness = (int)Par[24];
            sFlowParStruct.dOrificeRk = Par[25];
            sFlowParStruct.dOrificeRkLenUint = (int)Par[26];

            sFlowParStruct.dPfUnit = (int)Par[28];
            sFlowParStruct.FlowPressure = uconvert.Converter("yl", Par[27], sFlowParStruct.dPfUnit, 0, 4);//压力，数据转换成0.4进行计算,单位:MPa

            sFlowParStruct.dPfType = (int)Par[29];
            sFlowParStruct.dTfUnit = (int)Par[31];
            sFlowParStruct.FlowTemperature = uconvert.Converter("wd", Par[30], sFlowParStruct.dTfUnit, 1, 4);//温度，数据转换成1.4进行计算,单位:K

            sFlowParStruct.dDpUnit = (int)Par[33];
            // The differential pressure from slot 32 goes through the same converter, with its own
            // unit code from slot 33, and gets no atmospheric adjustment.
            sFlowParStruct.DifferentialPressure = uconvert.Converter("yl", Par[32], sFlowParStruct.dDpUnit, 0, 4);
            sFlowParStruct.dVFlowUnit = (int)Par[34];
            sFlowParStruct.dMFlowUnit = (int)Par[35];
            sFlowParStruct.dEFlowUnit = (int)Par[36];
            // In this action, slot 37 is read as the discharge coefficient and passed into the
            // flow calculation.
            sFlowParStruct.DischargeCoefficient = Par[37];

            if (sFlowParStruct.dPfType == 0)//表压
            {
                // The gauge adjustment is applied to the flow struct first. The absolute value is
                // then copied into sGasProps, so both structs agree.
                sFlowParStruct.FlowPressure = sFlowParStruct.FlowPressure + sFlowParStruct.dPatm;//绝压
            }


            // The flow struct's reference code and flowing state are mirrored into sGasProps,
            // because Crit reads only sGasProps.
            sGasProps.ReferenceConditionCode = sFlowParStruct.ReferenceCondition;
            sGasProps.FlowingPressure = sFlowParStruct.FlowPressure;
            sGasProps.FlowingTemperature = sFlowParStruct.FlowTemperature;
            switch (sGasProps.ReferenceConditionCode)//参比压力，温度
            {
                case 2:
                    sGasProps.BasePressure = 101325;
                    sGasProps.BaseTemperature = 273.15;
                    break;
                case 1:
                    sGasProps.BasePressure = 101325;
                    sGasProps.BaseTemperature = 288.15;
                    break;
                case 0:
                    sGasProps.BasePressure = 101325;
                    sGasProps.BaseTemperature = 293.15;
                    break;
                default:
                    {
                        break;
                    }
            }

            GasCalculator cal = new GasCalculator();

            // Crit runs before NozellFLowCal, so the gas properties are already in sGasProps when
            // the flow calculation receives it by ref.
            cal.Crit(ref sGasProps, 0);

            flowcal.NozellFLowCal(ref sGasProps, ref sFlowParStruct);

            // Multiplies by 86400 (24 · 3600), e.g. 0.5 becomes 43200. The flowing volume flow in
            // slot 57 is multiplied by 3600.
            Par[56] = sFlowParStruct.BaseVolumeFlow * 24 * 3600;
            Par[57] = sFlowParStruct.dVFlowf * 3600;
            Par[58] = sFlowParStruct.dMFlowb;
            Par[59] = sFlowParStruct.dEFlowb;

            // Only four gas properties are returned here. Other property slots keep whatever the
            // caller posted.
            Par[64] = sGasProps.BaseCompressibility;
            Par[65] = sGasProps.FlowingCompressibility;
            Par[80] = sGasProps.dKappa;
            Par[82] = sGasProps.dCstar;

            StringBuilder sb = new StringBuilder();
            sb.Append("[");
            for (int i = 0; i < Par.Length; i++)
            {
                sb.Append(Par[i].ToString() + ",");
            }
            var str = sb.Replace(",", "", sb.Length - 1, 1)
                .Append("]")
                .ToString();
            return str;
        }

        /// <summary>
        /// Runs the pulse-meter flow calculation. It fills the flow struct from slots 0 to 37,
        /// reads the pulse count and meter factor instead of a differential pressure, calls
        /// SdFlowCal after Crit and returns flows in slots 56 to 59.
        /// </summary>
        private string SDFlowcal(string[] par)
        {
            double[] adMixture = new double[GasCalculator.NUMBEROFCOMPONENTS];
            double[] Par = new double[110];

            for (int i = 0; i < par.Length; i++)
            {
                if (i != 11)
                {
                    Par[i] = double.Parse(par[i]);
                }
                else
                {
                    for (int j = 0; j < GasCalculator.NUMBEROFCOMPONENTS; j++)
                    {
                        adMixture[j] = (double.Parse(par[11].Split('_')[j]) / 100);//转换成小数
                    }
                }
            }

            FlowCal flowcal = new FlowCal();

            GasCalculator.FlowParStruct sFlowParStruct = new GasCalculator.FlowParStruct();

            GasCalculator.GasPropsSTRUCT sGasProps = new GasCalculator.GasPropsSTRUCT();
            sGasProps.adMixture = adMixture;
            UnitConvert uconvert = new UnitConvert();

            sFlowParStruct.dMeterType = (int)Par[0];
            sFlowParStruct.dCoreType = (int)Par[1];
            sFlowParStruct.dFlowCalbz = (int)Par[2];
            sFlowParStruct.CompressibilityType = (int)Par[3];
            sFlowParStruct.ReferenceCondition = (int)Par[4];
            sFlowParStruct.MeasuredBasePressure = Par[5];
            sFlowParStruct.MeasuredBaseTemperature = Par[6];
            sFlowParStruct.ExpectedBasePressure = Par[7];
            sFlowParStruct.ExpectedBaseTemperature = Par[8];

            sFlowParStruct.dPatmUnit = (int)Par[10];
            sFlowParStruct.dPatm = uconvert.Converter("yl", Par[9], sFlowParStruct.dPatmUnit, 0, 4);

            sFlowParStruct.dNG_Compents = sGasProps.adMixture;

            sFlowParStruct.dPtmode = (int)Par[12];
            sFlowParStruct.dPipeType = (int)Par[13];
            // Slots 14 and 19 are stored as posted, without the division by 1000 used in the
            // nozzle action.
            sFlowParStruct.dPipeD = Par[14];
            sFlowParStruct.dLenUnit = (int)Par[15];
            sFlowParStruct.dPipeDtemp = Par[16];
            sFlowParStruct.dPileDtempUint = (int)Par[17];
            sFlowParStruct.dPipeMaterial = (int)Par[18];
            sFlowParStruct.dOrificeD = Par[19];
            sFlowParStruct.dOrificeUnit = (int)Par[20];
            sFlowParStruct.dOrificeDtemp = Par[21];
            sFlowParStruct.dOrificeDtempUnit = (int)Par[22];
            sFlowParStruct.dOrificeMaterial = (int)Par[23];
            sFlowParStruct.dOrificeSharpness = (int)Par[24];
            sFlowParStruct.dOrificeRk = Par[25];
            sFlowParStruct.dOrificeRkLenUint = (int)Par[26];

            sFlowParStruct.dPfUnit = (int)Par[28];
            sFlowParStruct.FlowPressure = uconvert.Converter("yl", Par[27], sFlowParStruct.dPfUnit, 0, 4);//压力，数据转换成0.4进行计算,单位:MPa

            sFlowParStruct.dPfType = (int)Par[29];
            sFlowParStruct.dTfUnit = (int)Par[31];
            sFlowParStruct.FlowTemperature = uconvert.Converter("wd", Par[30], sFlowParStruct.dTfUnit, 1, 4);//温度，数据转换成1.4进行计算,单位:K
            sFlowParStruct.dMeterFactor = Par[37];//流量计系数类型
            sFlowParStruct.dPulseNum = Par[32];//脉冲数

            // The flow unit codes come from the same slots 34 to 36 as in the other meter actions.
            sFlowParStruct.dVFlowUnit = (int)Par[34];
            sFlowParStruct.dMFlowUnit = (int)Par[35];
            sFlowParStruct.dEFlowUnit = (int)Par[36];

            // Code 0 turns the gauge pressure into an absolute one using the atmospheric value
            // converted above.
            if (sFlowParStruct.dPfType == 0)//表压
            {
                sFlowParStruct.FlowPressure = sFlowParStruct.FlowPressure + sFlowParStruct.dPatm;//绝压
            }


            sGasProps.ReferenceConditionCode = sFlowParStruct.ReferenceCondition;
            sGasProps.FlowingPressure = sFlowParStruct.FlowPressure;
            sGasProps.FlowingTemperature = sFlowParStruct.FlowTemperature;
            switch (sGasProps.ReferenceConditionCode)//参比压力，温度
            {
                case 2:
                    sGasProps.BasePressure = 101325;
                    sGasProps.BaseTemperature = 273.15;
                    break;
                case 1:
                    sGasProps.BasePressure = 101325;
                    sGasProps.BaseTemperature = 288.15;
                    break;
                case 0:
                    sGasProps.BasePressure = 101325;
                    sGasProps.BaseTemperature = 293.15;
                    break;
                default:
                    {
                        break;
                    }
            }

            GasCalculator cal = new GasCalculator();

            // Crit must fill sGasProps before SdFlowCal reads it, so the two calls cannot swap
            // order.
            cal.Crit(ref sGasProps, 0);

            flowcal.SdFlowCal(ref sGasProps, ref sFlowParStruct);

            // Same scaling as the nozzle action. E.g. a base flow of 0.01 becomes 864 and a
            // flowing flow of 0.01 becomes 36.
            Par[56] = sFlowParStruct.BaseVolumeFlow * 24 * 3600;
            Par[57] = sFlowParStruct.dVFlowf * 3600;
            Par[58] = sFlowParStruct.dMFlowb;
            Par[59] = sFlowParStruct.dEFlowb;

            // Only the base and flowing compressibility are added. The remaining property slots
            // echo the posted input.
            Par[64] = sGasProps.BaseCompressibility;
            Par[65] = sGasProps.FlowingCompressibility;

            StringBuilder sb = new StringBuilder();
            sb.Append("[");
            for (int i = 0; i < Par.Length; i++)
            {
                sb.Append(Par[i].ToString() + ",");
            }
            var str = sb.Replace(",", "", sb.Length - 1, 1)
                .Append("]")
                .ToString();
            return str;
        }

        /// <summary>
        /// Runs the orifice flow calculation. It fills the flow struct from slots 0 to 36, with the
        /// differential pressure from slot 32, calls OFlowCal after Crit and returns intermediate
        /// factors, flows and the full gas property set in slots 45 to 106.
        /// </summary>
        private string KBFlowcal(string[] par)
        {
            double[] adMixture = new double[GasCalculator.NUMBEROFCOMPONENTS];
            double[] Par = new double[110];

            for (int i = 0; i < par.Length; i++)
            {
                if (i != 11)
                {
                    Par[i] = double.Parse(par[i]);
                }
                else
                {
                    for (int j = 0; j < GasCalculator.NUMBEROFCOMPONENTS; j++)
                    {
                        adMixture[j] = (double.Parse(par[11].Split('_')[j]) / 100);//转换成小数
                    }
                }
            }

            FlowCal flowcal = new FlowCal();

            GasCalculator.FlowParStruct sFlowParStruct = new GasCalculator.FlowParStruct();

            GasCalculator.GasPropsSTRUCT sGasProps = new GasCalculator.GasPropsSTRUCT();
            sGasProps.adMixture = adMixture;
            UnitConvert uconvert = new UnitConvert();

            sFlowParStruct.dMeterType = (int)Par[0];
            sFlowParStruct.dCoreType = (int)Par[1];
            sFlowParStruct.dFlowCalbz = (int)Par[2];
            sFlowParStruct.CompressibilityType = (int)Par[3];
            sFlowParStruct.ReferenceCondition = (int)Par[4];
            sFlowParStruct.MeasuredBasePressure = Par[5];
            sFlowParStruct.MeasuredBaseTemperature = Par[6];
            sFlowParStruct.ExpectedBasePressure = Par[7];
            sFlowParStruct.ExpectedBaseTemperature = Par[8];

            sFlowParStruct.dPatmUnit = (int)Par[10];
            sFlowParStruct.dPatm = uconvert.Converter("yl", Par[9], sFlowParStruct.dPatmUnit, 0, 4);

            sFlowParStruct.dNG_Compents = sGasProps.adMixture;

            sFlowParStruct.dPtmode = (int)Par[12];
            sFlowParStruct.dPipeType = (int)Par[13];
            // Diameters and roughness are stored as posted, and their unit codes travel with them
            // in the following slots.
            sFlowParStruct.dPipeD = Par[14];
            sFlowParStruct.dLenUnit = (int)Par[15];
            sFlowParStruct.dPipeDtemp = Par[16];
            sFlowParStruct.dPileDtempUint = (int)Par[17];
            sFlowParStruct.dPipeMaterial = (int)Par[18];
            sFlowParStruct.dOrificeD = Par[19];
            sFlowParStruct.dOrificeUnit = (int)Par[20];
            sFlowParStruct.dOrificeDtemp = Par[21];
            sFlowParStruct.dOrificeDtempUnit = (int)Par[22];
            sFlowParStruct.dOrificeMaterial = (int)Par[23];
            sFlowParStruct.dOrificeSharpness = (int)Par[24];
            sFlowParStruct.dOrificeRk = Par[25];
            sFlowParStruct.dOrificeRkLenUint = (int)Par[26];

            sFlowParStruct.dPfUnit = (int)Par[28];
            sFlowParStruct.FlowPressure = uconvert.Converter("yl", Par[27], sFlowParStruct.dPfUnit, 0, 4);//压力，数据转换成0.4进行计算,单位:MPa

            sFlowParStruct.dPfType = (int)Par[29];
            sFlowParStruct.dTfUnit = (int)Par[31];
            sFlowParStruct.FlowTemperature = uconvert.Converter("wd", Par[30], sFlowParStruct.dTfUnit, 1, 4);//温度，数据转换成1.4进行计算,单位:K

            sFlowParStruct.dDpUnit = (int)Par[33];
            // The differential pressure is converted with its own unit code from slot 33 and does
            // not receive the atmospheric adjustment.
            sFlowParStruct.DifferentialPressure = uconvert.Converter("yl", Par[32], sFlowParStruct.dDpUnit, 0, 4);
            sFlowParStruct.dVFlowUnit = (int)Par[34];
            sFlowParStruct.dMFlowUnit = (int)Par[35];
            sFlowParStruct.dEFlowUnit = (int)Par[36];

            // The gauge adjustment uses the atmospheric pressure already converted and stored on
            // the struct.
            if (sFlowParStruct.dPfType == 0)//表压
            {
                sFlowParStruct.FlowPressure = sFlowParStruct.FlowPressure + sFlowParStruct.dPatm;//绝压
            }


            sGasProps.ReferenceConditionCode = sFlowParStruct.ReferenceCondition;
            sGasProps.FlowingPressure = sFlowParStruct.FlowPressure;
            sGasProps.FlowingTemperature = sFlowParStruct.FlowTemperature;
            switch (sGasProps.ReferenceConditionCode)//参比压力，温度
            {
                case 2:
                    sGasProps.BasePressure = 101325;
                    sGasProps.BaseTemperature = 273.15;
                    break;
                case 1:
                    sGasProps.BasePressure = 101325;
                    sGasProps.BaseTemperature = 288.15;
                    break;
                case 0:
                    sGasProps.BasePressure = 101325;
                    sGasProps.BaseTemperature = 293.15;
                    break;
                default:
                    {
                        break;
                    }
            }

            GasCalculator cal = new GasCalculator();

            // Crit runs first so that OFlowCal receives gas properties for the same flowing state,
            // through ref.
            cal.Crit(ref sGasProps, 0);

            flowcal.OFlowCal(ref sGasProps, ref sFlowParStruct);

            // Slots 45 to 62 hold factors and results that OFlowCal leaves on the flow struct,
            // read after the call returns.
            Par[45] = sFlowParStruct.DischargeCoefficient;
            Par[46] = sFlowParStruct.VelocityOfApproachFactor;
            Par[47] = sFlowParStruct.GravityFactor;
            Par[48] = sFlowParStruct.TemperatureFactor;
            Par[49] = sFlowParStruct.dDViscosity;
            Par[50] = sFlowParStruct.dDExpCoefficient;
            Par[51] = sFlowParStruct.dRnPipe;
            Par[52] = sFlowParStruct.EdgeSharpnessFactor;
            Par[53] = sFlowParStruct.dRoughNessPipe;
            Par[54] = sFlowParStruct.dCdCorrect;
            // Slot 55 is always returned as 0, whatever the caller posted there.
            Par[55] = 0;
            // Base volume flow is multiplied by 86400 and flowing volume flow by 3600. E.g. 0.002
            // gives 172.8 and 7.2.
            Par[56] = sFlowParStruct.BaseVolumeFlow * 24 * 3600;
            Par[57] = sFlowParStruct.dVFlowf * 3600;
            Par[58] = sFlowParStruct.dMFlowb;
            Par[59] = sFlowParStruct.dEFlowb;
            Par[60] = sFlowParStruct.dVelocityFlow;
            Par[61] = sFlowParStruct.dPressLost;
            Par[62] = sFlowParStruct.dBeta;
            // From here the layout matches PARCal slot for slot, so the same client slots read gas
            // properties from either action.
            Par[63] = sGasProps.MolecularWeight;
            Par[64] = sGasProps.BaseCompressibility;
            Par[65] = sGasProps.FlowingCompressibility;
            Par[66] = sGasProps.SupercompressibilityFactor;
            Par[67] = sGasProps.BaseMolarDensity;
            Par[68] = sGasProps.FlowingMolarDensity;
            Par[69] = sGasProps.BaseDensity;
            Par[70] = sGasProps.FlowingDensity;
            Par[71] = sGasProps.dRD_Ideal;
            Par[72] = sGasProps.dRD_Real;
            Par[73] = sGasProps.IdealEnthalpy;
            Par[74] = sGasProps.Enthalpy;
            Par[75] = sGasProps.Entropy;
            Par[76] = sGasProps.IdealHeatCapacityPressure;
            Par[77] = sGasProps.HeatCapacityPressure;
            Par[78] = sGasProps.HeatCapacityVolume;
            Par[79] = sGasProps.HeatCapacityRatio;
            Par[80] = sGasProps.dKappa;
            Par[81] = sGasProps.SpeedOfSoundValue;
            Par[82] = sGasProps.dCstar;
            Par[83] = sGasProps.MolarHigherHeatingValue;
            Par[84] = sGasProps.MolarLowerHeatingValue;
            Par[85] = sGasProps.VolumetricHigherHeatingValue;
            Par[86] = sGasProps.VolumetricLowerHeatingValue;
            Par[87] = sGasProps.MassHigherHeatingValue;
            Par[88] = sGasProps.MassLowerHeatingValue;
            Par[89] = sGasProps.BaseCompressibility11062;
            Par[90] = sGasProps.BaseDensity11062;
            Par[91] = sGasProps.FlowingDensity11062;
            Par[92] = sGasProps.dRD_Ideal11062;
            Par[93] = sGasProps.dRD_Real11062;
            Par[94] = sGasProps.dWobbeIndex;

            Par[95] = sGasProps.CriticalPressure;
            Par[96] = sGasProps.CriticalTemperature;
            Par[97] = sGasProps.BzsxCoefficient;
            Par[98] = sGasProps.BzxxCoefficient;
            Par[99] = sGasProps.TotalC;
            Par[100] = sGasProps.TotalCWithWater;
            Par[101] = sGasProps.C2jFraction;
            Par[102] = sGasProps.C3jFraction;
            Par[103] = sGasProps.C4jFraction;
            Par[104] = sGasProps.C5jFraction;
            Par[105] = sGasProps.C6jFraction;
            Par[106] = sGasProps.C3C4Fraction;

            // All 110 slots are written, including posted inputs in slots not overwritten above.
            // Slot 11 is always 0, because the composition is never stored in Par.
            StringBuilder sb = new StringBuilder();
            sb.Append("[");
            for (int i = 0; i < Par.Length; i++)
            {
                sb.Append(Par[i].ToString() + ",");
            }
            var str = sb.Replace(",", "", sb.Length - 1, 1)
                .Append("]")
                .ToString();
            return str;
        }

        /// <summary>
        /// Returning false makes ASP.NET create a new handler per request. The static dbPerJd is
        /// still shared across those instances.
        /// </summary>
        public bool IsReusable
        {
            get
            {
                return false;
            }
        }
    }
}
