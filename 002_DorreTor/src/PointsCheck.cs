/*
 * Pairs a System.Windows Point with a boolean flag, both freely settable.
 */
using System.Windows;

namespace DorreTor
{
    public class PointsCheck
    {
        public Point point { get; set; }
        public bool b { get; set; }
    }
}
