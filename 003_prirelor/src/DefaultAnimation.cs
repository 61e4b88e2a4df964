/*
 * The default animation overrides start with an empty body, so the image simply appears.
 */
namespace prirelor
{
    public class DefaultAnimation : ImageAnimation
    {
        public override void startAnimation()
        {
        }
    }
}
