using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;

namespace WinPhone7SilverlightDemo
{
    /// <summary>
    /// Plain data item; the constructor stores both strings as given, without null checks.
    /// </summary>
    public class Chair
    {
        public string ChairName { get; set; }
        public string Picture { get; set; }

        public Chair(string chairName, string picture)
        {
            ChairName = chairName;
            Picture = picture;
        }
    }
}
