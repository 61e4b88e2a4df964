/*
 * Owns the Image control a page is drawn into. It sets the bitmap source and, on each anim call,
 * releases any previous animation, creates the one matching the requested type, binds it to the
 * control and starts it.
 */
using System.Windows.Controls;
using System.Windows.Media.Imaging;
namespace prirelor
{
    public class ImageHandler
    {
        public Image _View;

        private ImageAnimation _Anim;
        public ImageHandler(Image view)
        {
            _View = view;
        }

        /// <summary>
        /// Both setters assign the same Source; they differ only in which display path calls them.
        /// </summary>
        public void setImageBitmap(BitmapImage bmp)
        {
            _View.Source = bmp;
        }

        public void setDefaultImageBitmap(BitmapImage bmp)
        {
            _View.Source = bmp;
        }
        /// <summary>
        /// Any type other than Zoom or Pinterest, including Default, gets a DefaultAnimation, so
        /// _Anim is never null after the switch.
        /// </summary>
        public void anim(AnimType type,Params par)
        {
            if (_Anim != null)
            {
                _Anim.release();
            }
            _Anim = null;
            switch (type)
            {
                case AnimType.Zoom:
                    _Anim = new ZoomAnimation();
                    break;
                case AnimType.Pinterest:
                    _Anim = new PinterestAnimation();
                    break;
                default:
                    _Anim = new DefaultAnimation();
                    break;
            }
            _Anim.setImageBitmap(_View, par);
            _Anim.startAnimation();
        }
    }
}
