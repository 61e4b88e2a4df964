/*
 * Exposes the shared MyStatic.strcolor value through Col, read-only, for binding.
 */
using System.Windows;
using DorreTor.scroll;

namespace DorreTor
{
    public class BinClore
    {
        public string Col
        {
            get
            {
                return MyStatic.strcolor;
            }
        }
    }
}
