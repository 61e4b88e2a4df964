/*
 * Wraps a dependency property change so it can travel as an ordinary event argument.
 */
using System;
using System.Windows;

namespace ScrollViewerMonitor
{
    public class BindingChangedEventArgs : EventArgs
    {
        public BindingChangedEventArgs(DependencyPropertyChangedEventArgs e)
        {
            EventArgs = e;
        }

        public DependencyPropertyChangedEventArgs EventArgs { get; private set; }
    }
}
