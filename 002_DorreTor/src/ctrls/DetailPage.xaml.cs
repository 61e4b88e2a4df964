/*
 * Declares Select, a void callback delegate that takes one string.
 */
using System;

namespace DorreTor.ctrls
{
    public delegate void Select(String str);

}
