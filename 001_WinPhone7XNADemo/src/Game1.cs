/*
 * Runs a tilt-controlled game in which the accelerometer pushes an icon around a walled field to
 * collect stars, and each wall hit costs points. The accelerometer event stores the latest
 * reading. Each update turns that reading into velocity using level-dependent friction and
 * speed-up, then moves and clamps the icon, scores wall hits and star pickups, and raises the
 * level every three stars. Update and Draw share static flags and frame counters that step through
 * a splash screen, instructions, play and a timed game-over screen, after which a new round starts
 * or the game exits. Positions are kept in world units, and a scale matrix maps them onto the
 * viewport.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Devices.Sensors;
using Microsoft.Devices;

namespace WinPhone7XNADemo
{
    public class Game1 : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// Frames that must pass since the last contact on an axis before another contact on that
        /// axis costs points; Draw also uses it to flash the background red after a hit.
        /// </summary>
        private const int WALL_HIT_MIN_FRAME_DELTA = 3;
        /// <summary>
        /// Per-frame velocity multipliers, where higher tiers keep more speed: after 100 frames
        /// with no tilt, tier 1 keeps 0.9942^100 ≈ 0.56 of the speed and tier 3 keeps about 0.74.
        /// </summary>
        private const double TIER_1_FRICTION = 0.9942;
        private const double TIER_2_FRICTION = 0.996;
        private const double TIER_3_FRICTION = 0.997;
        /// <summary>
        /// Gain added to the level speed-up from CalculateSpeedUp, so level 1 already reacts to
        /// tilt with a gain of 0.2 + 0.2 = 0.4.
        /// </summary>
        private const double BASE_SPEEDUP = 0.2;
        private const double TIER_1_TILT_FACTOR = 0.2;
        private const double TIER_2_TILT_FACTOR = 0.6;
        private const double TIER_3_TILT_FACTOR = 1.0;
        /// <summary>
        /// Tier boundaries: levels 1-5, 6-12, and 13 upward.
        /// </summary>
        private const int TIER_1_LAST_LEVEL = 5;
        private const int TIER_2_LAST_LEVEL = 12;
        private const double WALL_BOUNCE_SLOWDOWN_FACTOR = 0.8;
        private const int STARS_PER_LEVEL = 3;
        /// <summary>
        /// The score starts at 100, loses 25 per counted wall hit and gains 50 per star. Four hits
        /// with no stars reach 0, and the fifth goes below zero and ends the round.
        /// </summary>
        private const int WALL_HIT_POINTS = -25;
        private const int STAR_HIT_POINTS = 50;
        private const int START_SCORE = 100;
        private const int WALL_HIT_VIBRATION_DURATION = 50 /* milliseconds */;
        /// <summary>
        /// Frame counts for the timed screens; at the roughly 30 updates per second set in the
        /// constructor, they last about 4, 2 and 5 seconds.
        /// </summary>
        private const int GAME_OVER_FRAMES = 120;
        private const int SPLASH_SCREEN_FRAMES = 60;
        private const int INSTRUCTIONS_FRAMES = 150;

        private readonly GraphicsDeviceManager graphics;
        private SpriteBatch spriteBatch;

        private Rectangle world;
        /// <summary>
        /// Scale applied to every sprite batch so that drawing can use world coordinates.
        /// </summary>
        private Matrix worldToScreen;

        /// <summary>
        /// Per-axis distance under which the icon and the star count as touching; it depends on
        /// texture sizes, so it can only be set after content is loaded.
        /// </summary>
        private int overlapDistance;

        private SpriteFont smallFont;
        private SpriteFont largeFont;
        private SpriteFont hugeFont;
        private Texture2D floatingIcon;
        private Texture2D starImage;
        private SoundEffect wallHitSound;
        private SoundEffect starHitSound;
        private Texture2D splashScreen;
        private Texture2D instructionScreen;
        private Texture2D evilWalls;

        /// <summary>
        /// Running score, which can go negative, and the highest score reached in the round, which
        /// is what the game-over screen shows.
        /// </summary>
        private long score;
        private long bestScoreThisRound;
        private int level;
        private int starsCollected;
        private int wallsHit;
        /// <summary>
        /// Sum of the icon's per-frame horizontal and vertical movement, in world units.
        /// </summary>
        private double pixelsTraveled;

        /// <summary>
        /// Centres of the icon and the star, since both are drawn with their origin at the texture
        /// centre.
        /// </summary>
        private Vector2 floatingIconPosition;
        private Vector2 starImagePosition;

        private double xAccel;
        private double yAccel;

        /// <summary>
        /// xVelocity moves the icon along screen Y and yVelocity along screen X, both with their
        /// sign reversed.
        /// </summary>
        private double xVelocity;
        private double yVelocity;

        /// <summary>
        /// Frames since the icon last touched a left/right or a top/bottom wall; they debounce wall
        /// penalties and drive the red flash in Draw.
        /// </summary>
        private static int framesSinceHitWallX;
        private static int framesSinceHitWallY;

        /// <summary>
        /// Screen-sequence state shared by Update and Draw; as static fields, it is common to every
        /// instance of the class.
        /// </summary>
        private static bool gameOver;
        private static int framesSinceGameOver;
        /// <summary>
        /// Set only by the Back button, so that the game-over countdown ends in Exit instead of a
        /// new round.
        /// </summary>
        private static bool quitOnGameOver;

        private static bool splashScreenShowing;
        private static int framesSinceSplashScreen;

        private static bool instructionsShowing;
        private static int framesSinceInstructionsShowing;

        private Random random;

        private Accelerometer accelerometer;
        private VibrateController vibrate;

        public Game1()
        {
            graphics = new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";
            // 333333 ticks of 100 ns is about 33.3 ms, so Update is aimed at roughly 30 calls a
            // second, and every frame-count constant depends on that rate.
            TargetElapsedTime = TimeSpan.FromTicks(333333);
            graphics.IsFullScreen = true;
            graphics.SupportedOrientations = DisplayOrientation.LandscapeLeft;
        }

        protected override void Initialize()
        {
            world = new Rectangle(0, 0, 480, 800);
            // Screen X spans world.Height and screen Y spans world.Width, so an 800x480 viewport
            // gives both scale factors a value of 1.
            worldToScreen = Matrix.CreateScale(
                (float)GraphicsDevice.Viewport.Width / world.Height,
                (float)GraphicsDevice.Viewport.Height / world.Width, 1.0f);

            // base.Initialize loads content, and SetUpNewGame below needs the loaded texture
            // sizes.
            base.Initialize();

            accelerometer = new Accelerometer();
            accelerometer.Start();
            accelerometer.ReadingChanged += new EventHandler<AccelerometerReadingEventArgs>(accelerometer_ReadingChanged);
            vibrate = VibrateController.Default;

            random = new Random();

            this.Exiting += new EventHandler<EventArgs>(Game1_Exiting);

            // A round is set up behind the splash screen; nothing moves until the splash and
            // instruction screens have run their frame counts.
            SetUpNewGame();
            quitOnGameOver = false;
            splashScreenShowing = true;
            framesSinceSplashScreen = 0;
            instructionsShowing = false;
            framesSinceInstructionsShowing = 0;
        }

        protected override void LoadContent()
        {
            // The icon and star sizes loaded here set the wall limits and the overlap distance.
            spriteBatch = new SpriteBatch(GraphicsDevice);
            floatingIcon = Content.Load<Texture2D>("DotfuscatorIcon");
            starImage = Content.Load<Texture2D>("Star");
            smallFont = Content.Load<SpriteFont>("MyFont");
            largeFont = Content.Load<SpriteFont>("LargerFont");
            hugeFont = Content.Load<SpriteFont>("HugeFont");
            wallHitSound = Content.Load<SoundEffect>("Errr");
            starHitSound = Content.Load<SoundEffect>("Ding");
            splashScreen = Content.Load<Texture2D>("SplashScreen");
            instructionScreen = Content.Load<Texture2D>("Instructions");
            evilWalls = Content.Load<Texture2D>("EvilWalls");
        }

        /// <summary>
        /// Resets all per-round state. It is called at start-up and after each game-over countdown,
        /// and it needs content already loaded.
        /// </summary>
        protected void SetUpNewGame()
        {
            level = 1;
            // The world rectangle is portrait (480 wide, 800 tall) while the screen is landscape,
            // so screen X is measured against world.Height and screen Y against world.Width.
            // With centre (240, 400) the icon starts at (550, 90).
            floatingIconPosition.X = world.Center.Y + 150;
            floatingIconPosition.Y = world.Center.X - 150;
            // The star starts 300 units below the icon, at (550, 390).
            starImagePosition.X = world.Center.Y + 150;
            starImagePosition.Y = world.Center.X + 150;
            xAccel = 0.0;
            yAccel = 0.0;
            xVelocity = 0.0;
            yVelocity = 0.0;
            score = START_SCORE;
            bestScoreThisRound = START_SCORE;
            starsCollected = 0;
            wallsHit = 0;
            pixelsTraveled = 0.0;
            // Starting above WALL_HIT_MIN_FRAME_DELTA makes the first hit on each axis count and
            // keeps the background from flashing red at the start.
            framesSinceHitWallX = WALL_HIT_MIN_FRAME_DELTA + 1;
            framesSinceHitWallY = WALL_HIT_MIN_FRAME_DELTA + 1;
            // Half the icon width plus the full star width, because the star is drawn at twice its
            // texture size.
            overlapDistance = floatingIcon.Width / 2 + starImage.Width;
            gameOver = false;
            framesSinceGameOver = 0;
        }

        /// <summary>
        /// Handles one phase per frame, checked in the order game-over, splash, instructions, play.
        /// Because game-over comes first, Back starts the exit countdown from any phase.
        /// </summary>
        protected override void Update(GameTime gameTime)
        {
            float originalX, originalY;
            GamePadState gamePadState = GamePad.GetState(PlayerIndex.One);
            GamePadButtons buttons = gamePadState.Buttons;

            if (buttons.Back == ButtonState.Pressed)
            {
                gameOver = true;
                quitOnGameOver = true;
            }

            if (gameOver)
            {
                framesSinceGameOver++;
                // After 121 frames the game either exits or begins a new round; the splash and
                // instruction flags are already false, so play resumes at once.
                if (framesSinceGameOver > GAME_OVER_FRAMES)
                {
                    if (quitOnGameOver) Exit();
                    gameOver = false;
                    SetUpNewGame();
                }
            }
            else if (splashScreenShowing)
            {
                framesSinceSplashScreen++;
                if (framesSinceSplashScreen > SPLASH_SCREEN_FRAMES)
                {
                    splashScreenShowing = false;
                    instructionsShowing = true;
                }
            }
            else if (instructionsShowing)
            {
                framesSinceInstructionsShowing++;
                if (framesSinceInstructionsShowing > INSTRUCTIONS_FRAMES) instructionsShowing = false;
            }
            else
            {
                // Position before moving, so travel is measured after wall clamping.
                originalX = floatingIconPosition.X;
                originalY = floatingIconPosition.Y;

                UpdateLocationsAndVelocities();

                pixelsTraveled += Math.Abs(floatingIconPosition.X - originalX);
                pixelsTraveled += Math.Abs(floatingIconPosition.Y - originalY);

                // A pickup scores, may raise the level, and moves the star far enough away that
                // the next frame cannot pick it up again.
                if (AreImagesOverlappingWithinDistance(overlapDistance))
                {
                    UpdateStarCountAndLevel();
                    RelocateStar();
                }

                // Wall penalties and star points both land earlier in this frame, so the best
                // score is checked once, after both.
                if (score > bestScoreThisRound) bestScoreThisRound = score;
                base.Update(gameTime);
            }
        }

        /// <summary>
        /// Draws random star centres until one is more than three overlap distances from the icon
        /// on at least one axis. random.Next excludes its upper bound, so the centre stays at least
        /// one texture size inside the field.
        /// </summary>
        private void RelocateStar()
        {
            bool acceptablePosition = false;

            while (!acceptablePosition)
            {
                starImagePosition.X = random.Next(starImage.Width, world.Height - starImage.Width);
                starImagePosition.Y = random.Next(starImage.Height, world.Width - starImage.Height);
                acceptablePosition = !AreImagesOverlappingWithinDistance(3 * overlapDistance);
            }
        }

        /// <summary>
        /// Every third star raises the level, so stars 3, 6 and 9 give levels 2, 3 and 4.
        /// </summary>
        private void UpdateStarCountAndLevel()
        {
            starsCollected++;
            score += STAR_HIT_POINTS;
            starHitSound.Play();
            if (starsCollected % STARS_PER_LEVEL == 0) level++;
        }

        /// <summary>
        /// Each frame decays the velocity by friction and adds tilt scaled by the combined gain,
        /// then moves the icon and resolves walls. For example, at level 1 with zero velocity and
        /// an X reading of 0.5, xVelocity becomes 0.5 * 0.4 = 0.2 and the icon's Y decreases by
        /// 0.2.
        /// </summary>
        private void UpdateLocationsAndVelocities()
        {
            double speedUp = CalculateSpeedUp();
            double friction = CalculateFriction();

            xVelocity = xVelocity * friction + xAccel * (BASE_SPEEDUP + speedUp);
            yVelocity = yVelocity * friction + yAccel * (BASE_SPEEDUP + speedUp);

            // Sensor X drives screen Y and sensor Y drives screen X, each with a sign flip, to
            // match the landscape orientation.
            floatingIconPosition.Y += (float)-xVelocity;
            floatingIconPosition.X += (float)-yVelocity;

            HandleWallInteractions();
        }

        private double CalculateFriction()
        {
            if (level <= TIER_1_LAST_LEVEL) return TIER_1_FRICTION;
            else if (level <= TIER_2_LAST_LEVEL) return TIER_2_FRICTION;
            else return TIER_3_FRICTION;
        }

        /// <summary>
        /// Piecewise linear and continuous across tiers: level 1 gives 0.2, level 5 gives 1.0,
        /// level 6 gives 1.6, level 12 gives 5.2 and level 13 gives 6.2.
        /// </summary>
        private double CalculateSpeedUp()
        {
            if (level <= TIER_1_LAST_LEVEL)
            {
                return level * TIER_1_TILT_FACTOR;
            }
            else if (level <= TIER_2_LAST_LEVEL)
            {
                return 1.0 + TIER_2_TILT_FACTOR * (level - TIER_1_LAST_LEVEL); 
            }
            else return 1.0 + TIER_2_TILT_FACTOR * (TIER_2_LAST_LEVEL - TIER_1_LAST_LEVEL) + TIER_3_TILT_FACTOR * (level - TIER_2_LAST_LEVEL);
        }

        /// <summary>
        /// Clamps the icon centre to half a texture size inside each wall, reverses and damps the
        /// velocity that drives that axis, and applies hit effects. The effects run before the
        /// timers update, so they read the counts from earlier frames.
        /// </summary>
        private void HandleWallInteractions()
        {
            bool hittingWallX = false;
            bool hittingWallY = false;

            if (floatingIconPosition.X < floatingIcon.Width / 2)
            {
                floatingIconPosition.X = floatingIcon.Width / 2;
                // yVelocity drives screen X, so the left and right walls reverse it.
                yVelocity = -1.0 * yVelocity * WALL_BOUNCE_SLOWDOWN_FACTOR;
                WallHitEffects("X");
                hittingWallX = true;
            }

            if (floatingIconPosition.Y < floatingIcon.Height / 2)
            {
                floatingIconPosition.Y = floatingIcon.Height / 2;
                xVelocity = -1.0 * xVelocity * WALL_BOUNCE_SLOWDOWN_FACTOR;
                WallHitEffects("Y");
                hittingWallY = true;
            }

            if (floatingIconPosition.X > world.Height - floatingIcon.Width / 2)
            {
                floatingIconPosition.X = world.Height - floatingIcon.Width / 2;
                yVelocity = -1.0 * yVelocity * WALL_BOUNCE_SLOWDOWN_FACTOR;
                WallHitEffects("X");
                hittingWallX = true;
            }

            if (floatingIconPosition.Y > world.Width - floatingIcon.Height / 2)
            {
                floatingIconPosition.Y = world.Width - floatingIcon.Height / 2;
                xVelocity = -1.0 * xVelocity * WALL_BOUNCE_SLOWDOWN_FACTOR;
                WallHitEffects("Y");
                hittingWallY = true;
            }

            UpdateWallHitTimers(hittingWallX, hittingWallY);
        }

        /// <summary>
        /// An axis touched this frame resets to 0; otherwise its count grows by one.
        /// </summary>
        private static void UpdateWallHitTimers(bool hittingWallX, bool hittingWallY)
        {
            if (hittingWallX) framesSinceHitWallX = 0;
            else framesSinceHitWallX++;

            if (hittingWallY) framesSinceHitWallY = 0;
            else framesSinceHitWallY++;
        }

        /// <summary>
        /// Tests each axis separately, so the touch area is a square with sides twice the distance.
        /// </summary>
        private bool AreImagesOverlappingWithinDistance(int pixels)
        {
            return Math.Abs(floatingIconPosition.X - starImagePosition.X) <= pixels &&
            Math.Abs(floatingIconPosition.Y - starImagePosition.Y) <= pixels;
        }

        /// <summary>
        /// Penalises a hit only when its axis count exceeds WALL_HIT_MIN_FRAME_DELTA. With a hit at
        /// frame 0, a hit at frame 4 reads 3 and is ignored, while a hit at frame 5 with no contact
        /// in between reads 4 and counts. An icon resting on a wall keeps the count at 0 and is
        /// charged once.
        /// </summary>
        private void WallHitEffects(string whichWall)
        {
            int relevantFrameDelta = (whichWall.Equals("X")) ? framesSinceHitWallX : framesSinceHitWallY;

            if (relevantFrameDelta > WALL_HIT_MIN_FRAME_DELTA)
            {
                score += WALL_HIT_POINTS;
                vibrate.Start(new TimeSpan(0, 0, 0, 0, WALL_HIT_VIBRATION_DURATION));
                wallsHit++;
                wallHitSound.Play();
                // The round ends only once the score drops below zero; a score of exactly 0 keeps
                // playing.
                if (score < 0) GameOver();
            }
        }

        /// <summary>
        /// Restarts the countdown that Update uses to leave the game-over screen.
        /// </summary>
        private void GameOver()
        {
            gameOver = true;
            framesSinceGameOver = 0;
        }

        /// <summary>
        /// Picks a background from the level, replaced by red just after a wall hit and by black on
        /// game over. It then draws the splash, instructions, game-over or play screen, checked in
        /// that order.
        /// </summary>
        protected override void Draw(GameTime gameTime)
        {
            Color backgroundColor = Color.CornflowerBlue;

            // The background cycles every four levels: level 1 is black, 2 slate gray, 3
            // cornflower blue and 4 purple.
            switch (level % 4)
            {
                case 0: backgroundColor = Color.Purple; break;
                case 1: backgroundColor = Color.Black; break;
                case 2: backgroundColor = Color.SlateGray; break;
                case 3: backgroundColor = Color.CornflowerBlue; break;
            }

            // True on the hit frame and the two after it, when the count is 0, 1 or 2.
            if (framesSinceHitWallX < WALL_HIT_MIN_FRAME_DELTA ||
                framesSinceHitWallY < WALL_HIT_MIN_FRAME_DELTA) backgroundColor = Color.Red;

            if (gameOver) backgroundColor = Color.Black;

            GraphicsDevice.Clear(backgroundColor);
            spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied, null, null, null, null, worldToScreen);

            if (splashScreenShowing)
                spriteBatch.Draw(splashScreen, new Vector2(0, 0), Color.White);
            else if (instructionsShowing)
                spriteBatch.Draw(instructionScreen, new Vector2(0, 0), Color.White);
            else if (gameOver)
            {
                spriteBatch.DrawString(hugeFont, String.Format("Game Over!"), new Vector2(175, 30), Color.Red);
                spriteBatch.DrawString(largeFont, String.Format("Round Score: {0}", bestScoreThisRound), new Vector2(100, 150), Color.LightGreen);
                spriteBatch.DrawString(largeFont, String.Format("Level: {0}", level), new Vector2(100, 200), Color.Orange);
                spriteBatch.DrawString(largeFont, String.Format("Stars Collected: {0}", starsCollected), new Vector2(100, 250), Color.Gold);
                spriteBatch.DrawString(largeFont, String.Format("Walls Hit: {0}", wallsHit), new Vector2(100, 300), Color.Red);
            }
            else
            {
                spriteBatch.Draw(evilWalls, new Vector2(0, 0), Color.White);
                spriteBatch.DrawString(largeFont, String.Format("Level: {0}", level), new Vector2(22, 56), Color.Orange);
                spriteBatch.DrawString(smallFont, String.Format("Best Score This Round: {0}", bestScoreThisRound), new Vector2(22, 390), Color.LightGreen);
                spriteBatch.DrawString(smallFont, String.Format("Stars Collected: {0}", starsCollected), new Vector2(22, 415), Color.Gold);
                spriteBatch.DrawString(smallFont, String.Format("Walls Hit: {0}", wallsHit), new Vector2(22, 440), Color.Red);
                spriteBatch.DrawString(smallFont, String.Format("Pixels Traveled: {0}", (long)pixelsTraveled), new Vector2(500, 440), Color.White);

                // The origin at the texture centre makes the stored position the icon's centre,
                // which the wall and overlap tests rely on.
                spriteBatch.Draw(floatingIcon, floatingIconPosition, null, Color.White, 0.0f,
                                 new Vector2(floatingIcon.Width / 2, floatingIcon.Height / 2),
                                 1.0f, SpriteEffects.None, 0.0f);

                spriteBatch.Draw(starImage, starImagePosition, null, Color.White, 0.0f,
                                 new Vector2(starImage.Width / 2, starImage.Height / 2),
                                 2.0f, SpriteEffects.None, 0.0f);

                spriteBatch.DrawString(largeFont, String.Format("SCORE: {0}", score), new Vector2(22, 16), score >= 0 ? Color.LightGreen : Color.Red);
            }
            spriteBatch.End();
            base.Draw(gameTime);
        }

        /// <summary>
        /// Keeps only the latest reading, which takes effect on the next update during play.
        /// </summary>
        private void accelerometer_ReadingChanged(object sender, AccelerometerReadingEventArgs e)
        {
            xAccel = e.X;
            yAccel = e.Y;
        }

        private void Game1_Exiting(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Collects the round's totals as text; the reason is "Out of Points" when the score is
        /// zero or below and "Left the Game" otherwise.
        /// </summary>
        private IDictionary<string, string> GameOverStatistics()
        {
            Dictionary<string,string> gameOverStatistics = new Dictionary<string,string>();
            gameOverStatistics.Add("Score", bestScoreThisRound.ToString());
            gameOverStatistics.Add("Level", level.ToString());
            gameOverStatistics.Add("Walls Hit", wallsHit.ToString());
            gameOverStatistics.Add("Stars Collected", starsCollected.ToString());
            gameOverStatistics.Add("Pixels Traveled", ((long)pixelsTraveled).ToString());
            gameOverStatistics.Add("Game Over Reason", score <= 0 ? "Out of Points" : "Left the Game");
            return gameOverStatistics;
        }
    }
}
