/*
 * Base for entrance animations. It holds the target image and parameters and keeps a running flag,
 * which the base start sets and clear resets.
 */
using System.Windows.Controls;
namespace prirelor
{
    public class ImageAnimation
    {
        public Image _Img;
        public Params arg;
        public bool _isRunning=false;
        /// <summary>
        /// Releasing only resets the running flag; ImageHandler calls it before replacing an
        /// animation.
        /// </summary>
        public void release()
        {
            clearAnimation();
        }

        public void setImageBitmap(Image bmp,Params par)
        {
            _Img = bmp;
            arg = par;
        }

        public bool isRunning()
        {
            return _isRunning;
        }

        /// <summary>
        /// The three subclasses here override this without calling the base, so their flag stays
        /// false.
        /// </summary>
        public virtual void startAnimation()
        {
            _isRunning = true;
        }
        public void clearAnimation()
        {
            _isRunning = false;
        }
    }
}
