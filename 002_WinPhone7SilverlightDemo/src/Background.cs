/*
 * Holds a background's display name and relative image path; MainPage fills its background list
 * with these and reads both values for previews and the full-size link.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Resources;

namespace WinPhone7SilverlightDemo
{
    public class Background
    {
        string backgroundName;
        string imagePath;

        public string BackgroundName
        {
            get { return backgroundName; }
            set { backgroundName = value; }
        }

        public string ImageSource
        {
            get { return imagePath; }
            set { imagePath = value; }
        }

        /// <summary>
        /// picturePath is stored unchanged and later used as a relative image URI.
        /// </summary>
        public Background(string backgroundName, string picturePath)
        {
            BackgroundName = backgroundName;
            ImageSource = picturePath;
        }
    }
}
