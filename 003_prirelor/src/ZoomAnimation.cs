/*
 * The zoom animation is chosen by load_type 1; its start has an empty body, so nothing moves.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace prirelor
{
    public class ZoomAnimation : ImageAnimation
    {
        public override void startAnimation()
        {
        }
    }

}
