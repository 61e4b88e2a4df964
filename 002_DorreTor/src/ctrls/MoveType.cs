/*
 * Direction of a move: Left, Right or None, fixed at 0, 1 and 2.
 */
namespace DorreTor.ctrls
{
    public enum MoveType
    {
        Left = 0,
        Right = 1,
        None = 2,
    }
}
