/*
 * Declares UILoadAction, a delegate that takes a RoutedEventHandler argument.
 */
using System.Windows;

namespace DorreTor.scroll
{
    public delegate void UILoadAction(RoutedEventHandler loadedEventHandler);

}
