// Stand-in for the phone's vibration motor (Microsoft.Devices on Windows Phone 7), with only the
// members Game1 calls: where the phone would buzz, it writes one line to standard output.
using System;

namespace Microsoft.Devices
{
    public class VibrateController
    {
        private static readonly VibrateController defaultController = new VibrateController();

        public static VibrateController Default
        {
            get { return defaultController; }
        }

        public void Start(TimeSpan duration)
        {
            Console.WriteLine("Vibrate {0} ms", (int)duration.TotalMilliseconds);
        }
    }
}
