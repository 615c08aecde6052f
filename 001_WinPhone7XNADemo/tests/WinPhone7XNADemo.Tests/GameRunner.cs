using System;
using System.Collections.Generic;
using System.Reflection;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WinPhone7XNADemo.Tests
{
    /// <summary>
    /// Runs the real Game1, with its built content and the device stand-ins, one frame at a time,
    /// and reads and sets its private members by reflection. A game is never disposed: MonoGame
    /// 3.8.1 then shuts its audio down for the whole process, and the next game could load no
    /// sound, so each game is left idle once its test ends.
    /// </summary>
    public sealed class GameRunner
    {
        private const BindingFlags Members = BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic;

        public readonly Game1 Game = new Game1();

        public GameRunner()
        {
            // One Update and one Draw for each RunOneFrame, however long a frame takes here.
            Game.IsFixedTimeStep = false;
            Game.RunOneFrame();
        }

        private static FieldInfo Field(string name)
        {
            return typeof(Game1).GetField(name, Members);
        }

        public static int Constant(string name)
        {
            return (int)Field(name).GetValue(null);
        }

        public T Get<T>(string name)
        {
            return (T)Convert.ChangeType(Field(name).GetValue(Game), typeof(T));
        }

        public void Set(string name, object value)
        {
            var field = Field(name);
            field.SetValue(Game, field.FieldType.IsInstanceOfType(value) ? value : Convert.ChangeType(value, field.FieldType));
        }

        public object Call(string name, params object[] arguments)
        {
            return typeof(Game1).GetMethod(name, Members).Invoke(Game, arguments);
        }

        public IDictionary<string, string> Statistics
        {
            get { return (IDictionary<string, string>)Call("GameOverStatistics"); }
        }

        /// <summary>Leaves the splash and instructions screens, so the next frame is played.</summary>
        public void SkipToPlay()
        {
            Set("splashScreenShowing", false);
            Set("instructionsShowing", false);
        }

        public void Frames(int count)
        {
            for (int i = 0; i < count; i++) Game.RunOneFrame();
        }
    }
}
