/*
 * Declares Sel, a void callback delegate that takes one string argument.
 */
using System;

namespace DorreTor.ctrls
{
    public delegate void Sel(string str);
}
