/*
 * Enums RegisType and SilderDirection, with ThisTagEmpty, a delegate taking one bool.
 */
namespace DorreTor
{
    public enum RegisType
    {
        left,
        Right,
        None
    }

    public enum SilderDirection
    {
        Up,
        Down,
        Left,
        Right
    }

    public delegate void ThisTagEmpty(bool b);
}
