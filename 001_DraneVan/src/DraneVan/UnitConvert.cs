/*
 * Converts a number between two units of one quantity, picked by a short code string and two unit
 * indices, and then rounds the result to a given number of decimal places. For most codes a factor
 * table is used. Entry 0 is 1.0, and every entry is read against it, so the value is scaled by the
 * new unit's factor over the old one's. The "wd" code uses offset formulas instead. Table results
 * pass through SsWr, which rounds half away from zero.
 */
using System;

namespace DraneVan
{
    /// <summary>
    /// 单位换算
    /// </summary>
    public class UnitConvert
    {
        /// <summary>
        /// 单位换算
        /// </summary>
        public double Converter(string UnitName, double oldValue, int oldunit, int newunit, int Xsdws)
        {
            // result is only filled in by the "wd" branch. Every other code returns through the
            // factor table.
            double result = 0.0;
            // This one-entry array stays in place for "sd" and for any code not listed. In those
            // cases only equal indices can return, unchanged, through the early check; any other
            // index reads past the array.
            double[] ds = new double[1];
            switch (UnitName)
            {
                case "tj":
                    // Each table's length sets the valid index range for its code. Here that is
                    // 0–7, while for "tjll" it is 0–12.
                    ds = new double[] { 1.0, 1000.0, 1000000.0, 35.3147, 61023.7, 219.969, 264.172, 6.28994 };
                    break;
                case "zl":
                    ds = new double[] { 1.0, 1000.0, 1000000.0, 1.0 / 1000, 0.000984207, 0.00110231, 2.20462, 35.27400 };
                    break;
                case "rl":
                    ds = new double[] { 1.0, 0.000000377672, 0.101972, 9.86923E-3, 1E7, 0.000238846, 2.77778E-7, 3.72506E-7, 0.737562, 9.478130E-4 };
                    break;
                case "nlll":
                    ds = new double[] { 1.0, 3600.0, 86400.0, 238.846, 859845.6, 947.813, 3.4121268E06 };
                    break;
                case "zlll":
                    ds = new double[] { 1.0, 60.0, 3600.0, 2.20462, 2.20462 * 60, 2.20462 * 60 * 60, 3.6, 3.543145, 3.968316 };
                    break;
                case "tjll":
                    ds = new double[] { 1.0, 8.64, 3600.0, 60.0, 3.6E06, 60000.0, 1000.0, 127132.92, 0.0245240972222222, 35.3147, 219.969, 264.172, 6.28994 };
                    break;
                case "yl":
                    ds = new double[] { 1.0, 1.0 / 1000, 1.0 / 1000000, 9.86923266716013E-6, 1.0 / 100, 1.0 / 100000, 0.101971621, 1.01972E-5, 7.500638E-3, 1.01972E-1, 1.450380E-4 };
                    break;
                case "wd":
                    // These scales differ by an offset as well as a factor, so each pair of
                    // indices 0–3 gets its own formula built from 273.15, 1.8, 32 and 491.67. For
                    // example, index 0 to 2 with 100 gives 100*1.8+32 = 212. An index outside 0–3
                    // leaves result at 0.0.
                    switch (newunit)
                    {
                        case 0:
                            switch (oldunit)
                            {
                                case 0:
                                    result = oldValue;
                                    break;
                                case 1:
                                    result = oldValue - 273.15;
                                    break;
                                case 2:
                                    result = (oldValue - 32) / 1.8;
                                    break;
                                case 3:
                                    result = oldValue / 1.8 - 273.15;
                                    break;
                            }
                            break;
                        case 1:
                            switch (oldunit)
                            {
                                case 0:
                                    result = oldValue + 273.15;
                                    break;
                                case 1:
                                    result = oldValue;
                                    break;
                                case 2:
                                    result = (oldValue - 32) / 1.8 + 273.15;
                                    break;
                                case 3:
                                    result = oldValue / 1.8;
                                    break;
                            }
                            break;
                        case 2:
                            switch (oldunit)
                            {
                                case 0:
                                    result = oldValue * 1.8 + 32;
                                    break;
                                case 1:

                                    result = (oldValue - 273.15) * 1.8 + 32;
                                    break;
                                case 2:
                                    result = oldValue;
                                    break;
                                case 3:

                                    result = oldValue - 491.67 + 32;
                                    break;
                            }
                            break;
                        case 3:
                            switch (oldunit)
                            {
                                case 0:
                                    result = (oldValue + 273.15) * 1.8;
                                    break;
                                case 1:

                                    result = oldValue * 1.8;
                                    break;
                                case 2:

                                    result = oldValue - 32 + 491.67;
                                    break;
                                case 3:
                                    result = oldValue;


                                    break;
                            }
                            break;
                    }


                    // This branch returns unrounded and before the equal-index check, so Xsdws has
                    // no effect on it.
                    return result;
                case "cd":
                    ds = new double[] { 1.0, 10.0, 100.0, 1000.0, 3.280839895013123, 39.37007874015748, 1E-3, 1.0 / 1609, 0.546746856205577, .000539956803455, 1E10, 1.093613, 39370.0787401575, 1.0 / 5.02921 };
                    break;
                case "mj":
                    ds = new double[] { 1.0, 100.0, 1E4, 1E6, 10.763910416709722, 1550.00310, 1E-6, 1E-4, 1E-2, 0.0002471, 3.86102158E-7, 1.19599 };
                    break;
                case "sj":
                    ds = new double[] { 1.0, 1.0 * 60.0, 1.0 / 24, 3600.0 };
                    break;
                case "sd":
                    break;
            }


            // Equal indices return the input exactly, with no table lookup and no rounding.
            // Otherwise, for example, "sj" from index 0 to 1 gives value*60/1.0, which is then
            // rounded to Xsdws places.
            if (newunit == oldunit)
            {
                return oldValue;
            }
            else
                return SsWr(oldValue * ds[newunit] / ds[oldunit], Xsdws);
        }
        /// <summary>
        /// 四舍五入
        /// </summary>
        private double SsWr(double value, int weishu)
        {
            // answer is the value scaled by 10^weishu and truncated toward zero by the cast to
            // long. A negative weishu rounds to tens, hundreds and so on.
            long answer = 0;
            double d = 0;
            try
            {
                answer = (long)(value * Math.Pow(10, weishu));
                // Multiplies the leftover fraction by 10 and truncates it to get the next digit
                // (after rounding off the binary noise at 9 places, so 4.9999999999997 counts as
                // 5), so 0.5 gives a 5 and 234 becomes 235, giving 2.35; a negative value rounds
                // away from zero the same way.
                d = Convert.ToInt32(Math.Truncate(Math.Round(((value * Math.Pow(10, weishu)) - answer) * 10, 9)));
                if (Math.Abs(d) >= 5)
                {
                    // When the value is zero, Math.Sign returns 0 and answer is left as it is.
                    answer = answer + Math.Sign(value);
                }
                // Dividing by the same power undoes the scaling, so 235 / 100 gives 2.35.
                return answer / Math.Pow(10, weishu);
            }
            catch
            {
                // If any step throws, the value comes back unrounded. One such case is a NaN
                // value, whose digit cannot be converted to Int32.
                return value;
            }
        }



    }
}
