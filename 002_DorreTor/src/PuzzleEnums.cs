/*
 * Two three-value enums, PlayerWay and PlazzerEnum, with no behaviour of their own.
 */
namespace DorreTor
{
    public enum PlayerWay
    {
        Swap,
        HuaRongDao,
        MoFang
    }

    public enum PlazzerEnum
    {
        Repeat,
        BeginGame,
        Exchange
    }
}
