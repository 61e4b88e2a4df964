/*
 * Returns the color string at an index in a six-entry list; a negative or too-large index falls
 * back to a fixed default string.
 */
using System;

namespace DorreTor.module
{
    public class ColorsSelect
    {
        public static string GetColor(int index)
        {
            string colors = string.Empty;
            try
            {
                string s = "#00bbff|#D2C93F|#ECC300|#3B80BA|#69ADE3|#B93726";
                colors = s.Split('|')[index];
            }
            catch { colors = "#ECC300"; }
            return colors;
        }
    }
}
