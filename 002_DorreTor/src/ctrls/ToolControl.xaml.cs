/*
 * Declares MenuBack, taking a string tag, and Tap, a parameterless callback delegate.
 */
using System;

namespace DorreTor.ctrls
{
    public delegate void MenuBack(String tag);

    public delegate void Tap();
}
