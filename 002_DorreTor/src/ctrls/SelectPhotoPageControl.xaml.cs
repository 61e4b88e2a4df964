/*
 * Three callback delegates: Close takes a nullable bool, GetBack2 nothing, Over a bool and
 * AouthData.
 */
namespace DorreTor.ctrls
{
    public delegate void Close(bool? b);

    public delegate void GetBack2();


    public delegate void Over(bool b, AouthData aData);
}
