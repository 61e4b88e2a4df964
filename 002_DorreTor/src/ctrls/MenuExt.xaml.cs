using System;

namespace DorreTor.ctrls
{
    public delegate void SelChange(String tag);

    public delegate void Sel(string str);
}
