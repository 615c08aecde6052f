// Stand-in for the phone's accelerometer (Microsoft.Devices.Sensors on Windows Phone 7), with
// only the members Game1 calls. The tilt comes from the arrow keys held: Up gives X = 1, Down
// X = -1, Left Y = 1 and Right Y = -1, which move the icon the way of the arrow; no key gives 0.
using System;
using System.Threading;
using Microsoft.Xna.Framework.Input;

namespace Microsoft.Devices.Sensors
{
    public class AccelerometerReadingEventArgs : EventArgs
    {
        public AccelerometerReadingEventArgs(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X { get; private set; }
        public double Y { get; private set; }
    }

    public class Accelerometer
    {
        // About 50 readings a second, as the phone's sensor gives.
        private const int READING_INTERVAL_MS = 20;

        private Timer timer;
        private double x;
        private double y;

        public event EventHandler<AccelerometerReadingEventArgs> ReadingChanged;

        public void Start()
        {
            timer = new Timer(ReadKeys, null, 0, READING_INTERVAL_MS);
        }

        private void ReadKeys(object state)
        {
            KeyboardState keys;
            try
            {
                keys = Keyboard.GetState();
            }
            catch (InvalidOperationException)
            {
                // The game thread changed the key list while it was read; the next tick reads again.
                return;
            }

            double newX = (keys.IsKeyDown(Keys.Up) ? 1 : 0) - (keys.IsKeyDown(Keys.Down) ? 1 : 0);
            double newY = (keys.IsKeyDown(Keys.Left) ? 1 : 0) - (keys.IsKeyDown(Keys.Right) ? 1 : 0);
            if (newX == x && newY == y) return;

            x = newX;
            y = newY;
            var handler = ReadingChanged;
            if (handler != null) handler(this, new AccelerometerReadingEventArgs(x, y));
        }
    }
}
