/*
 * Declares GetBack, a callback delegate taking a stream and a bool.
 */
namespace DorreTor.ctrls
{
    public delegate void GetBack(System.IO.Stream s, bool a);
}
