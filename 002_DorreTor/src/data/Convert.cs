/*
 * Turns a '-' or '/' separated year-month-day string into Chinese-numeral text with 年, 月 and 日
 * suffixes, through one shared instance created on first use.
 */
using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace DorreTor.data
{
    public class Convert
    {

        private static Convert instance;
        public static Convert Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new Convert();
                }
                return instance;

            }
        }
        /// <summary>
        /// Indexed by digit value: 1 to 9 map to their numerals, index 10 is 十 and index 0 holds
        /// the character '0'.
        /// </summary>
        public char[] chinese = new char[] { '0', '一', '二', '三', '四', '五', '六', '七', '八', '九', '十' };

        private Convert() { }

        public string ConvertMethod(string date)
        {
            StringBuilder rep = new StringBuilder();
            Regex reg = new Regex(@"(d{2}|d{4})(-|/)(d{1}|d{2})(-|/)(d{1}|d{2})");
            // Only input the pattern does not match is converted; a match returns an empty string.
            if (!reg.IsMatch(date))
            {
                string[] sArray = null;
                int i;
                // The input must contain '-' or '/'; '-' is used when both appear.
                if (date.Contains("-"))
                {
                    sArray = date.Split('-');
                }
                else if (date.Contains("/"))
                {
                    sArray = date.Split('/');
                }

                // Year digits are converted one by one, e.g. "2013" gives 二0一三.
                for (i = 0; i < sArray[0].Length; i++)
                {
                    rep = rep.Append(chinese[int.Parse(sArray[0][i].ToString())]);
                }
                rep.Append("年");

                int month = int.Parse(sArray[1]);
                int month_z = month / 10;   //10位
                int month_x = month % 10;   //个位
                // Months: 5 gives 五, 10 gives 十 (the zero units digit is dropped), 12 gives 十二.
                if (month_z > 0)
                {
                    rep.Append(chinese[10]);    //十
                }
                if (month_x != 0)
                {
                    rep.Append(chinese[month_x]);
                }
                rep.Append("月");

                int day = int.Parse(sArray[2]);
                int day_z = day / 10;
                int day_x = day % 10;
                // Days: 7 gives 七, 15 gives 十五, 21 gives 二十一, 30 gives 三十; a tens numeral is
                // written only from 20 up.
                if (day_z > 1)
                {
                    rep.Append(chinese[day_z]);
                }
                if (day_z > 0)
                {
                    rep.Append(chinese[10]);
                }
                if (day_x > 0)
                {
                    rep.Append(chinese[day_x]);
                }
                rep.Append("日");
            }
            return rep.ToString();
        }
    }
}
