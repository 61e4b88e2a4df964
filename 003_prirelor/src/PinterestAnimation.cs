/*
 * The Pinterest animation is chosen by load_type 2; its start has an empty body, so the image
 * simply appears.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;

namespace prirelor
{
    public class PinterestAnimation : ImageAnimation
    {
        public override void startAnimation()
        {
        }
    }
}
