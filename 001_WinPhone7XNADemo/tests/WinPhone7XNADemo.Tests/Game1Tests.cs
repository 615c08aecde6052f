/*
 * Tests drive the real Game1 through GameRunner, which steps the game one frame at a time and
 * reads, sets or calls its private members by name. Helpers feed tilt readings straight to the
 * accelerometer handler, put the icon against a wall, or park it still so that frames pass without
 * contact. The first test times the splash and instructions screens, and the later ones skip them.
 * Assertions check position, velocity, score, level, the statistics dictionary and the vibration
 * line written to standard output.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Devices.Sensors;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace WinPhone7XNADemo.Tests
{
    public class Game1Tests
    {
        /// <summary>Gives Game1's star placement the given numbers in turn.</summary>
        private sealed class DrawnPositions : Random
        {
            private readonly Queue<int> values;

            public DrawnPositions(params int[] values)
            {
                this.values = new Queue<int>(values);
            }

            /// <summary>
            /// The range is ignored: queued values come back as given until the queue empties, and
            /// only then does Random draw.
            /// </summary>
            public override int Next(int minValue, int maxValue)
            {
                return values.Count > 0 ? values.Dequeue() : base.Next(minValue, maxValue);
            }
        }

        /// <summary>
        /// Calls the private handler directly with a null sender, so the tilt is set without any
        /// key polling.
        /// </summary>
        private static void Tilt(GameRunner run, double x, double y)
        {
            run.Call("accelerometer_ReadingChanged", null, new AccelerometerReadingEventArgs(x, y));
        }

        /// <summary>
        /// Positions are icon centres, so the icon touches the left wall at X equal to this value
        /// and the bottom wall at Y equal to 480 minus it.
        /// </summary>
        private static int IconHalfWidth(GameRunner run)
        {
            return run.Get<Texture2D>("floatingIcon").Width / 2;
        }

        /// <summary>Puts the icon one pixel from the left wall, moving into it.</summary>
        private static void PushIntoLeftWall(GameRunner run)
        {
            // A positive yVelocity moves screen X toward the left wall, so one frame carries the
            // icon from here onto the wall.
            run.Set("floatingIconPosition", new Vector2(IconHalfWidth(run) + 1, 200));
            run.Set("yVelocity", 5.0);
            run.Frames(1);
        }

        /// <summary>
        /// Holds the icon still and away from every wall, so the given frames pass with no contact
        /// on either axis.
        /// </summary>
        private static void RestInMiddle(GameRunner run, int frames)
        {
            run.Set("floatingIconPosition", new Vector2(200, 200));
            run.Set("xVelocity", 0.0);
            run.Set("yVelocity", 0.0);
            run.Frames(frames);
        }

        [Fact]
        public void StartShowsSplashThenInstructionsThenPlay()
        {
            var run = new GameRunner();
            int splashFrames = GameRunner.Constant("SPLASH_SCREEN_FRAMES");
            int instructionsFrames = GameRunner.Constant("INSTRUCTIONS_FRAMES");
            Vector2 start = run.Get<Vector2>("floatingIconPosition");
            // The tilt is set before the splash, so the later asserts show that the icon stays put
            // through both screens and moves only in play.
            Tilt(run, 1, 1);

            // The splash is still up after splashFrames - 1 further frames and is gone after one
            // more.
            run.Frames(splashFrames - 1);
            Assert.True(run.Get<bool>("splashScreenShowing"));
            run.Frames(1);
            Assert.False(run.Get<bool>("splashScreenShowing"));
            Assert.True(run.Get<bool>("instructionsShowing"));

            // Instructions stay up for exactly instructionsFrames frames and clear on the next
            // one, with no movement meanwhile.
            run.Frames(instructionsFrames);
            Assert.True(run.Get<bool>("instructionsShowing"));
            Assert.Equal(start, run.Get<Vector2>("floatingIconPosition"));
            run.Frames(1);
            Assert.False(run.Get<bool>("instructionsShowing"));

            run.Frames(1);
            Assert.NotEqual(start, run.Get<Vector2>("floatingIconPosition"));
        }

        [Fact]
        public void TiltMovesIconAlongSwappedNegatedAxes()
        {
            var run = new GameRunner();
            run.SkipToPlay();
            Vector2 start = run.Get<Vector2>("floatingIconPosition");
            Tilt(run, 1, 0.5);
            run.Frames(1);

            // Level 1 gains tilt x (0.2 + 0.2) a frame: device X moves screen Y up, device Y
            // moves screen X left.
            Vector2 moved = run.Get<Vector2>("floatingIconPosition");
            Assert.Equal(start.Y - 0.4, moved.Y, 4);
            Assert.Equal(start.X - 0.2, moved.X, 4);
            // Distance adds the two axes, 0.4 + 0.2 = 0.6, not the straight-line length of about
            // 0.447.
            Assert.Equal(0.6, run.Get<double>("pixelsTraveled"), 4);
        }

        [Fact]
        public void WallStopsIconBouncesCostsPointsAndVibratesOnce()
        {
            // Vibration is reported as a console line, so output is captured here and restored in
            // finally even when an assert fails.
            TextWriter console = Console.Out;
            var output = new StringWriter();
            Console.SetOut(output);
            try
            {
                var run = new GameRunner();
                run.SkipToPlay();
                PushIntoLeftWall(run);

                Assert.Equal(IconHalfWidth(run), run.Get<Vector2>("floatingIconPosition").X);
                // The bounce reverses yVelocity, keeps 0.8 of it and applies level 1 friction: 5
                // becomes -3.9768.
                Assert.Equal(-0.8 * 5 * 0.9942, run.Get<double>("yVelocity"), 6);
                // Each costly hit takes 25, so 75 here means the round started at 100.
                Assert.Equal(75, run.Get<long>("score"));
                Assert.Equal("1", run.Statistics["Walls Hit"]);
                Assert.Equal("Vibrate 50 ms" + Environment.NewLine, output.ToString());

                // Resting against the wall costs once.
                for (int i = 0; i < 5; i++) PushIntoLeftWall(run);
                Assert.Equal(75, run.Get<long>("score"));
                Assert.Equal("1", run.Statistics["Walls Hit"]);
                Assert.Equal("Vibrate 50 ms" + Environment.NewLine, output.ToString());
            }
            finally
            {
                Console.SetOut(console);
            }
        }

        [Fact]
        public void WallPenaltyReturnsOnlyAfterMoreThanThreeFramesAwayPerAxis()
        {
            var run = new GameRunner();
            run.SkipToPlay();
            PushIntoLeftWall(run);
            // Exactly WALL_HIT_MIN_FRAME_DELTA frames away is not enough, so the next push leaves
            // the score at 75.
            RestInMiddle(run, GameRunner.Constant("WALL_HIT_MIN_FRAME_DELTA"));
            PushIntoLeftWall(run);
            Assert.Equal(75, run.Get<long>("score"));

            // One frame more than the limit, and the hit costs 25 again.
            RestInMiddle(run, GameRunner.Constant("WALL_HIT_MIN_FRAME_DELTA") + 1);
            PushIntoLeftWall(run);
            Assert.Equal(50, run.Get<long>("score"));

            // The bottom wall is on the other axis: it costs at once and reverses xVelocity.
            run.Set("floatingIconPosition", new Vector2(200, 480 - IconHalfWidth(run) - 1));
            run.Set("xVelocity", -5.0);
            run.Frames(1);
            Assert.Equal(480 - IconHalfWidth(run), run.Get<Vector2>("floatingIconPosition").Y);
            // The bottom wall works on screen Y, driven by xVelocity: -5 reverses to +3.9768.
            Assert.Equal(0.8 * 5 * 0.9942, run.Get<double>("xVelocity"), 6);
            Assert.Equal(25, run.Get<long>("score"));
            // There are three counted hits: the first push, the costly second one and the bottom
            // wall; the free hit is not counted.
            Assert.Equal("3", run.Statistics["Walls Hit"]);
        }

        [Fact]
        public void StarScoresMovesAwayAndEveryThirdRaisesLevel()
        {
            var run = new GameRunner();
            run.SkipToPlay();
            Vector2 icon = run.Get<Vector2>("floatingIconPosition");
            // Queued draws: a first star spot 40 px right of and below the icon, then (100, 400).
            run.Set("random", new DrawnPositions((int)icon.X + 40, (int)icon.Y + 40, 100, 400));
            run.Set("starImagePosition", icon);
            run.Frames(1);

            // One star adds 50 to the starting 100.
            Assert.Equal(150, run.Get<long>("score"));
            Assert.Equal("1", run.Statistics["Stars Collected"]);
            Assert.Equal(1, run.Get<int>("level"));
            // The star goes back more than 3 x overlapDistance (3 x 32) away on some axis: a spot
            // 40 pixels off on both axes is drawn again.
            Assert.Equal(new Vector2(100, 400), run.Get<Vector2>("starImagePosition"));

            // With two already collected, this star is the third and raises the level to 2; the
            // queue is now empty, so Random places it.
            run.Set("starsCollected", 2);
            run.Set("starImagePosition", icon);
            run.Frames(1);
            Assert.Equal("3", run.Statistics["Stars Collected"]);
            Assert.Equal(2, run.Get<int>("level"));
        }

        [Fact]
        public void GameOverBelowZeroThenNewRound()
        {
            var run = new GameRunner();
            run.SkipToPlay();
            run.Set("level", 4);
            // At level 4 a hit still costs 25, so the score drops from 25 to exactly 0, and zero
            // is not yet game over.
            run.Set("score", 25);
            PushIntoLeftWall(run);
            Assert.Equal(0, run.Get<long>("score"));
            Assert.False(run.Get<bool>("gameOver"));

            RestInMiddle(run, GameRunner.Constant("WALL_HIT_MIN_FRAME_DELTA") + 1);
            // This costly hit takes the score below zero, which ends the round.
            PushIntoLeftWall(run);
            Assert.True(run.Get<bool>("gameOver"));
            Assert.Equal("Out of Points", run.Statistics["Game Over Reason"]);

            // The game-over screen lasts GAME_OVER_FRAMES frames, and then a new round resets the
            // score and the level.
            run.Frames(GameRunner.Constant("GAME_OVER_FRAMES"));
            Assert.True(run.Get<bool>("gameOver"));
            run.Frames(1);
            Assert.False(run.Get<bool>("gameOver"));
            Assert.Equal(GameRunner.Constant("START_SCORE"), run.Get<long>("score"));
            Assert.Equal(1, run.Get<int>("level"));
        }

        [Fact]
        public void SpeedUpAndFrictionFollowLevelTiers()
        {
            var run = new GameRunner();
            // Levels sit on each side of the tier edges: friction steps from 0.9942 to 0.996
            // between 5 and 6 and to 0.997 between 12 and 13, and speed-up gains 0.6 a level from
            // 6 to 12 (1.6 + 6 × 0.6 = 5.2) but 1.0 at 13.
            var expected = new[] { (5, 1.0, 0.9942), (6, 1.6, 0.996), (12, 5.2, 0.996), (13, 6.2, 0.997) };
            foreach (var (level, speedUp, friction) in expected)
            {
                run.Set("level", level);
                // No frame runs in between, so both are direct calls on the level just set.
                Assert.Equal(speedUp, (double)run.Call("CalculateSpeedUp"), 6);
                Assert.Equal(friction, (double)run.Call("CalculateFriction"), 6);
            }
        }
    }
}
