/*
 * Drives the countdown display of the junction-box mini-game. It owns two junction switches and a
 * line image, and adds them to the parent control. Nothing moves until Start is called. After
 * that, each Update advances a clock, pulses the timer switch, grows the line from the timer
 * junction toward the reset junction, and reports time-out through the two properties. Once the
 * clock reaches the limit, Update also blinks the reset switch and plays a beep on each bright
 * peak. The constructor stores every argument before calling Initialize, because Initialize reads
 * them.
 */
using System;
using FreedomQuest.Common.Services;
using SyroZo.UI.Forms;
using SyroZo.GraphicalUI;
using Microsoft.Xna.Framework;

namespace FreedomQuest.Episode101.MiniGames
{
    internal class JunctionBoxTimeLine
    {
        #region Fields (14)

        private GameServices gameServices;
        private CollectionControl parent;
        private Vector2 timerJunctionPosition;
        private Vector2 resetJunctionPosition;

        private bool started;
        private float time;

        private float startBlinkTime;
        private float resetBlinkTime;

        private JunctionSwitch timerSwitch;
        private JunctionSwitch resetSwitch;
        private GraphicalPictureBox lineImage;

        private MultiInstanceSoundCue resetBeepSound;
        /// <summary>
        /// Starts above the 0.3 s gap, so the first bright peak after the limit beeps at once.
        /// </summary>
        private float timeFromLastBeep = 1f;

        /// <summary>
        /// The constructor always overwrites this 60 with its maxTime argument.
        /// </summary>
        private readonly float maxTime = 60f;


        #endregion Fields

        #region Constructors (1)

        public JunctionBoxTimeLine(GameServices gameServices, CollectionControl parent,
            Vector2 timerJunctionPosition, Vector2 resetJunctionPosition, float maxTime)
        {
            this.gameServices = gameServices;
            this.parent = parent;
            this.timerJunctionPosition = timerJunctionPosition;
            this.resetJunctionPosition = resetJunctionPosition;
            this.maxTime = maxTime;

            Initialize();
        }

        #endregion Constructors

        #region Properties (3)

        public bool FastModeEnabled { get; set; }

        public bool IsTimeOut
        {
            get
            {
                // Uses a strict comparison, so at exactly maxTime the game has not yet timed out.
                return time > maxTime;
            }
        }

        public bool IsTimeOutExit
        {
            get
            {
                // Turns true two clock seconds after IsTimeOut, which leaves room after the
                // time-out before the exit. In fast mode those two seconds pass in 0.5 real
                // seconds.
                return time > maxTime + 2f;
            }
        }

        #endregion Properties

        #region Methods (6)

        public void Start()
        {
            started = true;
        }

        public void Update(float elapsedTime)
        {
            // Before Start, the switches keep the 0.5 brightness set in Initialize and the line
            // keeps its zero width.
            if (!started)
                return;

            // Fast mode only speeds up the countdown, by 4x, so a 60 s limit runs out in 15 real
            // seconds. The blink clocks below still get the raw elapsedTime.
            if (FastModeEnabled)
            {
                time += elapsedTime*4f;
            }
            else
            {
                time += elapsedTime;
            }

            UpdateStartButton(elapsedTime);
            UpdateResetButton(elapsedTime);
            UpdateTimeLine(MathHelper.Clamp(time / maxTime, 0f, 1f));
        }

        private void UpdateStartButton(float elapsedTime)
        {
            startBlinkTime += elapsedTime;
            // |sin(2πt)| peaks every 0.5 s, so the base brightness swings between 1/3 and 1. The
            // bonus is 0 for the first 2 s after Start, then ramps to 2 by t = 3. For example, at
            // t = 2.5 the sine is 0, so brightness = 0.333 + 1 = 1.333.
            float bonusFactor = (float)MathHelper.Clamp(startBlinkTime - 2f, 0f, 1f) * 2f;
            float factor = (float)Math.Abs(Math.Sin(startBlinkTime * Math.PI * 2d));
            timerSwitch.Brightness = ((factor + 0.5f) / 1.5f) + bonusFactor;
        }

        private void UpdateResetButton(float elapsedTime)
        {
            // The test is >= here but > in IsTimeOut, so blinking starts one frame before
            // IsTimeOut can report true. |sin| stays above 0.9 for about 0.14 s of each 0.5 s
            // peak, which is shorter than the 0.3 s gap, so each peak gives at most one beep.
            if (time >= maxTime)
            {
                resetBlinkTime += elapsedTime;
                float factor = (float)Math.Abs(Math.Sin(resetBlinkTime * Math.PI * 2d));
                resetSwitch.Brightness = (factor + 0.5f) / 1.5f;

                timeFromLastBeep += elapsedTime;
                if (factor > 0.9 && timeFromLastBeep > 0.3)
                {
                    resetBeepSound.PlayNewInstance();
                    timeFromLastBeep = 0f;
                }
            }
        }

        private void UpdateTimeLine(float factor)
        {
            // The line starts 35 px right of the timer junction (see Initialize) and stops 35 px
            // short of the reset junction. For example, with junctions at x=100 and x=600 and a
            // 430 px wide image, the length is 430 and the scale equals the elapsed fraction, so
            // the line is 215 px wide at half time.
            float lineLength = resetJunctionPosition.X - timerJunctionPosition.X - 70;
            float lineImageWidth = lineImage.Image.Value.Size.Width;
            float imageScale = (lineLength / lineImageWidth) * factor;
            lineImage.Scale = new Vector2(imageScale, 1f);
        }

        private void Initialize()
        {
            resetBeepSound = new MultiInstanceSoundCue("Effects - JunctionBox Reset", null, gameServices.AudioServices);
            resetBeepSound.Volume = 1f;

            timerSwitch = new JunctionSwitch(gameServices, parent);
            timerSwitch.Type = JunctionSwitch.JunctionTypes.Timer;
            timerSwitch.Location = timerJunctionPosition;
            timerSwitch.Brightness = 0.5f;

            resetSwitch = new JunctionSwitch(gameServices, parent);
            resetSwitch.Type = JunctionSwitch.JunctionTypes.Reset;
            resetSwitch.Location = resetJunctionPosition;
            resetSwitch.Brightness = 0.5f;

            lineImage = new GraphicalPictureBox(gameServices.GraphicsServices.SceneManager);
            lineImage.Image = gameServices.UIServices.ContentProvider.GetImage("Mini-Games/Junction Box/Line");
            // The anchor sits at the image's left edge, halfway down, so scaling X stretches the
            // line rightward only and keeps it centred on the junctions' height.
            lineImage.Center = new Vector2(0f, (float)(lineImage.Image.Value.Size.Height / 2));
            lineImage.Location = timerJunctionPosition + new Vector2(35f, 0f);
            lineImage.ZOrder.RelativeValue = 2;
            lineImage.Scale = new Vector2(0f, 1f);
            parent.Children.Add(lineImage);
        }

        #endregion Methods
    }
}
