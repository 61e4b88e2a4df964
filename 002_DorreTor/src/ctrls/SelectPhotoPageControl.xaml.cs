namespace DorreTor.ctrls
{
    public delegate void Close(bool? b);

    public delegate void GetBack2();

    public delegate void Computer(string number);

    public delegate void Over(bool b, AouthData aData);
}
