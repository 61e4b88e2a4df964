/*
 * Enums GenType and DataType, with three delegates: the parameterless ComputOver and ComputerBack,
 * and Empty, which takes a bool.
 */
namespace DorreTor.data
{
    public enum GenType
    {
        Love,
        Down,
        Share,
        Puzzle,
        Tag,
        Upload,
        Fouce,
        Fans
    }

    public enum DataType
    {
        Has,
        None,
    }

    public delegate void ComputOver();

    public delegate void ComputerBack();

    public delegate void Empty(bool b);
}
