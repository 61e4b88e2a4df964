/*
 * Loads a thumbnail and a full-size picture side by side. It exposes whichever one should be on
 * screen through Image and reports each load stage to ImageEvent subscribers. Set raises Start,
 * marks Busy and points both bitmaps at their URIs. The thumbnail fills Image only until the full
 * picture opens; after that the full picture stays and Busy is cleared. Derived classes may
 * override Source, which Gallery calls whenever a zoom ends above scale 1.
 */
using System;
using System.Windows;
using System.Windows.Media.Imaging;
using DorreTor.data;
using System.IO.IsolatedStorage;
using System.Windows.Resources;
namespace DorreTor.ctrls
{
    public abstract class Face : NotifyBaseClass, IFace
    {
        public Face()
        {
            thumb = new BitmapImage();
            thumb.CreateOptions = BitmapCreateOptions.BackgroundCreation;
            thumb.ImageOpened += new EventHandler<RoutedEventArgs>(thumb_ImageOpened);

            original = new BitmapImage();
            original.CreateOptions = BitmapCreateOptions.BackgroundCreation;
            original.ImageOpened += new EventHandler<RoutedEventArgs>(original_ImageOpened);
        }
        #region image事件
        /// <summary>
        /// Both arguments must be absolute URI strings, because new Uri(string) throws on null or
        /// on a relative path. Start is raised before either UriSource changes, so subscribers see
        /// Start ahead of Thumb or Opened for that load.
        /// </summary>
        public void Set(string thumb, string original)
        {

            if (ImageEvent != null)
            {
                ImageEvent(State.Start);
            }
            Busy = true;
            this.showimage = false;
            this.thumb.UriSource = new Uri(thumb);
            this.original.UriSource = new Uri(original);
        }
        /// <summary>
        /// Once the full image opens it keeps Image. A thumbnail that opens later is ignored,
        /// because showimage is now true.
        /// </summary>
        private void original_ImageOpened(object sender, RoutedEventArgs e)
        {
            if (ImageEvent != null)
            {
                ImageEvent(State.Opened);
            }
            this.showimage = true;
            this.Image = sender as BitmapImage;
            this.Busy = false;
        }

        private void thumb_ImageOpened(object sender, RoutedEventArgs e)
        {
            if (ImageEvent != null)
            {
                ImageEvent(State.Thumb);
            }
            if (!showimage)
            {
                this.Image = sender as BitmapImage;
            }
        }
        /// <summary>
        /// True from the full image's ImageOpened until the next Set call. It decides whether a
        /// thumbnail may still replace Image.
        /// </summary>
        private bool showimage
        {
            get;
            set;
        }
        #endregion

        private BitmapImage thumb;
        public BitmapImage Thumb
        {
            get
            {
                return thumb;
            }
        }

        private BitmapImage original;
        public BitmapImage Original
        {
            get
            {
                return original;
            }
        }

        private BitmapImage image;
        public BitmapImage Image
        {
            get
            {
                return image;
            }
            set
            {
                this.image = value;
                this.NotifyPropertyChanged(p => p.Image);
            }
        }

        private string nextImage = string.Empty;
        public string NextImage
        {
            set
            {
                nextImage = value;
                this.NotifyPropertyChanged(p => p.NextImage);
            }
            get
            {
                return nextImage;
            }
        }

        private string prevImage = string.Empty;
        public string PrevImage
        {
            set
            {
                prevImage = value;
                this.NotifyPropertyChanged(p => p.PrevImage);
            }
            get
            {
                return prevImage;
            }
        }

        #region 事件
        public delegate void ImageEventDelegate(State state);
        public event ImageEventDelegate ImageEvent;

        public enum State
        {
            Start,
            Thumb,
            Opened,
            NP
        }
        /// <summary>
        /// 如果为空  就调用自己检测。
        /// </summary>
        public void SetNP()
        {
            if (ImageEvent != null)
            {
                ImageEvent(State.NP);
            }
        }
        #endregion

        /// <summary>
        /// Does nothing unless a derived class overrides it. Gallery calls it through IFace when a
        /// double tap or pinch leaves the scale above 1.
        /// </summary>
        public virtual void Source()
        {
        }
    }
}
