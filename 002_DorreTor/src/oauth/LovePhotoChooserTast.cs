/*
 * Declares ShareSuccess, a delegate taking a bool, and the seven-value ChooseType enum.
 */
namespace DorreTor.oauth
{
    public delegate void ShareSuccess(bool b);

    public enum ChooseType
    {
        Ignore,
        SharePageBack,
        ShareLoginBack,
        LoveLoginBack,
        UserPageExit,
        ExitAndLogin,
        UserPageChange
    }
}
